// Stand-in for UnityEngine.ParticleSystem and the legacy ParticleEmitter: play state and emitted particles with their lifetimes, aged in game time; nothing moves or is drawn (the legacy emitter keeps only its emit flag).
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Playing never emits on its own here, and particles appear only through Emit or SetParticles;
	/// Unity's system also spawns them at its emission rate while it plays. The legacy emitter's
	/// Emit and ClearParticles do nothing, where Unity's add and remove particles.
	/// </summary>
	public class ParticleSystem : Component
	{
		public struct Particle
		{
			public Vector3 position;
			public Vector3 velocity;
			public float lifetime;
			public float startLifetime;
			public float size;
			public Color32 color;
		}

		readonly List<Particle> alive = new List<Particle>();
		bool playing, paused;
		float playStart, aged;

		public bool loop = true;
		public float duration = 5f;
		public float startDelay;
		public bool enableEmission = true;
		public float startLifetime = 5f;
		public float startSpeed = 5f;
		public float startSize = 1f;
		public Color startColor = Color.white;

		void Age()
		{
			float now = Time.time;
			float dt = paused ? 0f : now - aged;
			aged = now;
			if (dt <= 0f) return;
			for (int i = alive.Count - 1; i >= 0; i--)
			{
				Particle p = alive[i];
				p.lifetime -= dt;
				if (p.lifetime <= 0f) alive.RemoveAt(i); else alive[i] = p;
			}
		}

		public bool isPlaying { get { return playing && !paused && (loop || Time.time - playStart < duration); } }
		public int particleCount { get { Age(); return alive.Count; } }

		public void Play() { Play(true); }
		public void Play(bool withChildren)
		{
			Age();
			if (!paused || !playing) playStart = Time.time;
			playing = true;
			paused = false;
			if (withChildren) foreach (ParticleSystem c in Children()) c.Play(false);
		}
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren)
		{
			Age();
			playing = false;
			paused = false;
			if (withChildren) foreach (ParticleSystem c in Children()) c.Stop(false);
		}
		public void Pause(bool withChildren)
		{
			Age();
			if (playing) paused = true;
			if (withChildren) foreach (ParticleSystem c in Children()) c.Pause(false);
		}
		public void Clear() { Clear(true); }
		public void Clear(bool withChildren)
		{
			alive.Clear();
			if (withChildren) foreach (ParticleSystem c in Children()) c.Clear(false);
		}
		public bool IsAlive() { return IsAlive(true); }
		public bool IsAlive(bool withChildren)
		{
			if (isPlaying || particleCount > 0) return true;
			if (withChildren) foreach (ParticleSystem c in Children()) if (c.IsAlive(false)) return true;
			return false;
		}

		public void Emit(int count)
		{
			Age();
			Vector3 at = transform != null ? transform.position : Vector3.zero;
			for (int i = 0; i < count; i++)
			{
				alive.Add(new Particle { position = at, velocity = Random.onUnitSphere * startSpeed, lifetime = startLifetime, startLifetime = startLifetime, size = startSize, color = startColor });
			}
		}

		public int GetParticles(Particle[] particles)
		{
			Age();
			int n = Mathf.Min(particles.Length, alive.Count);
			alive.CopyTo(0, particles, 0, n);
			return n;
		}
		public void SetParticles(Particle[] particles, int size)
		{
			alive.Clear();
			for (int i = 0; i < size && i < particles.Length; i++) if (particles[i].lifetime > 0f) alive.Add(particles[i]);
		}

		IEnumerable<ParticleSystem> Children()
		{
			if (gameObject == null) yield break;
			foreach (ParticleSystem c in gameObject.GetComponentsInChildren<ParticleSystem>(true)) if (c != this) yield return c;
		}
	}

	public class ParticleEmitter : Component
	{
		public bool emit = true;

		public void Emit(Vector3 pos, Vector3 velocity, float size, float energy, Color color) { }
		public void ClearParticles() { }
	}
}
