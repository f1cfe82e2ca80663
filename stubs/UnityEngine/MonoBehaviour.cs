// Stand-in for Unity's engine: MonoBehaviour (Invoke timers, coroutines), Coroutine and WaitForSeconds.
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		public void Invoke(string methodName, float time) { InvokeRepeating(methodName, time, 0); }

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			Engine.timers.Add(new Engine.Timer { owner = this, method = methodName, due = Engine.now + time, rate = repeatRate });
		}

		public void CancelInvoke() { Engine.timers.RemoveAll(t => t.owner == this); }

		// Runs the routine at once up to its first yield; a coroutine stops when its object is deactivated or destroyed.
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!gameObject.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = this, routine = routine };
			Engine.coroutines.Add(c);
			c.Advance();
			return c;
		}
	}

	public sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal bool done;
		object wait;
		int frame;
		double resumeAt;

		internal void Advance()
		{
			bool more = false;
			try { more = routine.MoveNext(); }
			catch (System.Exception e) { Debug.LogError(e.ToString()); }
			if (!more) {
				done = true;
				foreach (Coroutine c in Engine.coroutines.ToArray()) if (!c.done && c.wait == this && c.owner != null) c.Advance();
				return;
			}
			wait = routine.Current;
			frame = Engine.frame;
			if (wait is WaitForSeconds w) resumeAt = Engine.now + w.seconds;
			else if (wait is IEnumerator e) wait = owner.StartCoroutine(e);
		}

		// Not in the frame it yielded; then after its seconds, its nested coroutine, or at once (null, WWW).
		internal bool Ready()
		{
			if (Engine.frame <= frame) return false;
			if (wait is WaitForSeconds) return Engine.now + 1e-6 >= resumeAt;
			if (wait is Coroutine c) return c.done;
			return true;
		}
	}

	public sealed class WaitForSeconds
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
}
