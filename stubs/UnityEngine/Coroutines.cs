// Stand-in for Unity's yield instructions: Coroutine, WaitForSeconds (scaled time), WaitForEndOfFrame, WaitForFixedUpdate and AsyncOperation.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal string method;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object wait;
		internal float resumeAt;
		internal int steppedFrame;
		internal bool done;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	/// <summary>
	/// Only isDone exists in this stub; Unity's AsyncOperation also has progress and
	/// allowSceneActivation.
	/// </summary>
	public class AsyncOperation : YieldInstruction
	{
		internal bool done;

		public bool isDone { get { return done; } }
	}
}
