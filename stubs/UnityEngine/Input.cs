// Stand-in for UnityEngine.Input, Touch, TouchPhase and KeyCode: no touches and no mouse; keys only as the host sends them.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public Vector2 position;
		public TouchPhase phase;
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow,
		Menu = 319, Mouse0 = 323, Mouse1, Mouse2
	}

	public static class Input
	{
		static readonly Dictionary<KeyCode, int> pressed = new Dictionary<KeyCode, int>();
		static readonly Touch[] noTouches = new Touch[0];

		public static bool multiTouchEnabled = true;
		public static Vector3 mousePosition { get { return Vector3.zero; } }
		public static Vector3 acceleration { get { return new Vector3(0f, 0f, -1f); } }
		public static int touchCount { get { return 0; } }
		public static Touch[] touches { get { return noTouches; } }

		public static bool GetMouseButton(int button) { return false; }
		public static bool GetMouseButtonUp(int button) { return false; }

		// The host presses a key: it is held, and down, during the next frame the player loop runs.
		public static void HostKey(KeyCode key) { pressed[key] = Time.frameCount + 1; }

		public static bool GetKey(KeyCode key) { return GetKeyDown(key); }
		public static bool GetKeyDown(KeyCode key)
		{
			int frame;
			return pressed.TryGetValue(key, out frame) && frame == Time.frameCount;
		}
		public static bool GetKeyUp(KeyCode key)
		{
			int frame;
			return pressed.TryGetValue(key, out frame) && frame + 1 == Time.frameCount;
		}
	}
}
