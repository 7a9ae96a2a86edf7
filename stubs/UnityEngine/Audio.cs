// Stand-in for UnityEngine.AudioSource, AudioClip and AudioListener: a source keeps its clip, volume, pitch and loop and tracks its play position in game time; no sound is made.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get; internal set; }
	}

	public class AudioListener : Behaviour
	{
		public static float volume = 1f;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public float panStereo;
		public bool loop;
		public bool playOnAwake = true;

		bool playing, paused;
		float position, since;

		void Advance()
		{
			float now = Time.time;
			if (playing && !paused)
			{
				position += (now - since) * Mathf.Abs(pitch);
				float len = clip != null ? clip.length : 0f;
				if (position >= len)
				{
					if (!loop) playing = false;
					position = loop && len > 0f ? position % len : 0f;
				}
			}
			since = now;
		}

		public bool isPlaying { get { Advance(); return playing && !paused; } }

		public void Play()
		{
			Advance();
			if (!paused) position = 0f;
			playing = clip != null;
			paused = false;
		}
		public void Stop() { Advance(); playing = false; paused = false; position = 0f; }
		public void Pause() { Advance(); if (playing) paused = true; }
		public void UnPause() { Advance(); paused = false; }
		public void PlayOneShot(AudioClip shot, float volumeScale) { }
	}
}
