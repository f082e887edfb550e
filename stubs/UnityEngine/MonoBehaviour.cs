// Stand-in for the Unity 4 engine's MonoBehaviour with its coroutines, Invoke and the yield instructions.
using System.Collections;

namespace UnityEngine
{
	/// <summary>
	/// Coroutines and Invoke calls are records kept in Engine's lists, and stopping or cancelling
	/// only flags them rather than removing them.
	/// </summary>
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public class AsyncOperation : YieldInstruction
	{
		internal int readyFrame = int.MaxValue;
		public bool isDone { get { return Time.frameCount >= readyFrame; } }
		/// <summary>
		/// Jumps from 0 to 1 when isDone, unlike Unity, which reports fractional progress while
		/// loading.
		/// </summary>
		public float progress { get { return isDone ? 1f : 0f; } }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string name;
		internal bool done, atEnd;
		internal object wait;
		internal int frame;
		internal float until;
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, Engine.None); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			var routine = Engine.Invoke(this, Engine.Method(GetType(), methodName, value), value) as IEnumerator;
			if (routine != null) return Engine.StartCoroutine(this, routine, methodName);
			Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
			return null;
		}
		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in Engine.coroutines) if (c.owner == this && c.name == methodName) c.done = true;
		}
		public void StopAllCoroutines()
		{
			foreach (Coroutine c in Engine.coroutines) if (c.owner == this) c.done = true;
		}

		public void Invoke(string methodName, float time) { InvokeRepeating(methodName, time, 0f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			Engine.invokes.Add(new Engine.Pending { owner = this, name = methodName, at = Time.time + time, repeat = repeatRate });
		}
		public void CancelInvoke() { CancelInvoke(null); }
		public void CancelInvoke(string methodName)
		{
			foreach (Engine.Pending p in Engine.invokes) if (p.owner == this && (methodName == null || p.name == methodName)) p.cancelled = true;
		}
		public bool IsInvoking() { return IsInvoking(null); }
		public bool IsInvoking(string methodName)
		{
			return Engine.invokes.Exists(p => !p.cancelled && p.owner == this && (methodName == null || p.name == methodName));
		}
	}
}
