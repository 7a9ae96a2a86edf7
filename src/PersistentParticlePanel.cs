/*
 * Singleton panel that shows one of three particle objects according to density. Awake records the
 * instance and hides all three. Show hides them again, enables only the one matching density (MED
 * by default), then calls the base panel's Show with false.
 */
using UnityEngine;

public class PersistentParticlePanel : NewPanelParent
{
    
    public static PersistentParticlePanel instance;

    public GameObject defaultParticles;
    public GameObject fewerParticles;
    public GameObject lotsOfParticles;

    #region Singleton Methods
    private void Awake() {
        instance = this;
        fewerParticles.SetActive(false);
        defaultParticles.SetActive(false);
        lotsOfParticles.SetActive(false);
    }

    public void Show(ParticleDensity density = ParticleDensity.MED)
    {
        fewerParticles.SetActive(false);
        defaultParticles.SetActive(false);
        lotsOfParticles.SetActive(false);

        switch(density)
        {
            case ParticleDensity.LOW:
                fewerParticles.SetActive(true);
            break;
            case ParticleDensity.MED:
                defaultParticles.SetActive(true);
            break;
            case ParticleDensity.HIGH:
                lotsOfParticles.SetActive(true);
            break;
        }

        base.Show(false);
    }

    public void Hide() {
    }

    public enum ParticleDensity
    {
        LOW, MED, HIGH
    }
    #endregion
}
