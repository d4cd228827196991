// Stand-in for the Unity engine (UnityEngine): coroutines and what they can yield. Not Unity's code.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
		internal virtual bool Ready() { return true; }
	}

	public class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	/// <summary>
	/// Resumes on the next frame here, as Ready gives true and Advance keeps no wait for it, not
	/// after the next fixed-timestep update as in Unity.
	/// </summary>
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public void Reset() { }
	}

	public sealed class Coroutine : YieldInstruction
	{
		readonly MonoBehaviour owner;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal readonly string methodName;
		internal bool done, endOfFrame;
		object waitingOn;
		float resumeAt;
		int resumeFrame;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			this.owner = owner;
			this.methodName = methodName;
			stack.Push(routine);
		}

		internal bool Holds(IEnumerator routine) { return stack.Contains(routine); }

		internal void Stop()
		{
			done = true;
			owner.coroutines.Remove(this);
			PlayerLoop.Forget(this);
		}

		internal override bool Ready()
		{
			if (done) return false;
			object w = waitingOn;
			if (w == null) return Time.frameCount >= resumeFrame && Time.time + 1e-5f >= resumeAt;
			if (w is Coroutine c) return c.done;
			if (w is WWW www) return www.isDone;
			if (w is AsyncOperation op) return op.isDone;
			if (w is YieldInstruction y) return y.Ready();
			return true;
		}

		/// <summary>Runs the routine up to its next yield and notes what it waits for.</summary>
		internal void Advance()
		{
			waitingOn = null;
			resumeAt = 0f;
			resumeFrame = Time.frameCount + 1;
			while (!done && stack.Count > 0)
			{
				IEnumerator top = stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (System.Exception e)
				{
					PlayerLoop.Report(e);
					Stop();
					return;
				}
				if (done) return;
				if (!more) { stack.Pop(); continue; }
				object current = top.Current;
				if (current is IEnumerator nested) { stack.Push(nested); continue; }
				if (current is Coroutine c && c.done) continue;
				if (current is WaitForSeconds wait) { resumeAt = Time.time + wait.seconds; return; }
				if (current is WaitForEndOfFrame) { endOfFrame = true; return; }
				if (current is Coroutine || current is WWW || current is AsyncOperation) { waitingOn = current; return; }
				return;
			}
			if (!done) Stop();
		}
	}
}
