/*
 * Particle effect for the MenuEffect pool: it finds its ParticleSystem if none is assigned, stops
 * it on Reset, and moves it to the target and plays it; the message and start location are unused.
 */
using UnityEngine;

public class MenuParticles : MenuEffect {
	public ParticleSystem particles;
	
	public override void Init() {
		if (particles == null) {
			particles = GetComponent<ParticleSystem>();
		}
	}
	
	public override void Reset() {
		if (particles != null) {
			particles.Stop();
		}
	}
	
	public override void PlayEffectNow(Vector3 target, string msg, Vector3 startLocation) {
		if (particles != null) {
			particles.gameObject.transform.position = target;
			
			//Over time
			particles.Play();
		}
	}
}
