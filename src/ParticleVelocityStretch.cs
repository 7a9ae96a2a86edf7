using UnityEngine;

public class ParticleVelocityStretch : MonoBehaviour {
    //All particle systems with velocity stretch must have start velocity of -1.2
    //Defines a new reference distance (most common value?) which gives a velocity of 0
    public const float distanceRef = 1.38f;
    private const float divConstant = 1.5f; //used to adjust positive velocity
    private float targetAdjustment = 0; //used for specific calculations

    void Start ()
    {
    }

    //Used to add additional velocity to specific effects to ensure a burst of flame
    public void AdjustTarget(EffectTarget target)
    {
        switch(target)
        {
            case EffectTarget.Wall:
                targetAdjustment = -0.13f;
                break;
            case EffectTarget.Tower:
                targetAdjustment = 0.1f;
                break;
            case EffectTarget.Magic:
                targetAdjustment = 0.34f;
                break;
            case EffectTarget.Gems:
                targetAdjustment = 0.30f;
                break;
            case EffectTarget.None:
                targetAdjustment = 0;
                break;
        }
    }

    void LateUpdate ()
    {
        ParticleSystem.Particle[] particles = new ParticleSystem.Particle[(GetComponent<ParticleSystem>().particleCount + 1)];

        int partRet = GetComponent<ParticleSystem>().GetParticles(particles);
        float currentDistance = Mathf.Abs(NewVisualsCoordinator.instance.LeftCastleParticlePosition.position.x - NewVisualsCoordinator.instance.RightCastleParticlePosition.position.x);

        for(int i = 0; i < partRet; i++)
        {
            particles[i].velocity = new Vector3(targetAdjustment + (currentDistance - distanceRef)/divConstant , particles[i].velocity.y, particles[i].velocity.z);
        }

        GetComponent<ParticleSystem>().SetParticles(particles, partRet);
    }
}
