/*
 * Plays a particle effect when the player collides, then deactivates it once it finishes playing.
 */
using UnityEngine;
using System.Collections;

public class OnCollisionPlayParticle : MonoBehaviour 
{
    public ParticleSystem particles;
    /// <summary>
    /// Set on a hit and cleared by KillParticles, so new hits are ignored until the effect has
    /// ended.
    /// </summary>
    bool triggered;

    void Awake()
    {
    }

    void OnCollisionEnter(Collision hit)
    {
        if (hit.gameObject.CompareTag("Player"))
        {
            if (particles != null && !particles.isPlaying && !triggered)
            {
                triggered = true;
                particles.gameObject.SetActiveRecursively(true);
                particles.Play();
                StartCoroutine(KillParticles());
            }
        }
    }

    IEnumerator KillParticles()
    {
        while (particles != null && particles.isPlaying)
        {
            yield return new WaitForSeconds(0.1f);
        }
        particles.gameObject.SetActiveRecursively(false);
        triggered = false;
    }
	
}
