// Stand-in for the Unity engine: MonoBehaviour with coroutines and Invoke, and the yield instructions
// (WaitForSeconds, WaitForEndOfFrame, AsyncOperation, WWW). The frame loop in Engine runs them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;
		internal bool started;
		internal readonly List<Coroutine> coroutines = new List<Coroutine>();

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine c = new Coroutine(this, routine);
			coroutines.Add(c);
			c.Step(CoroutinePhase.Start);
			return c;
		}

		public Coroutine StartCoroutine(string methodName)
		{
			MethodInfo m = Messages.Find(GetType(), methodName);
			return StartCoroutine((IEnumerator)m.Invoke(this, null));
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null) routine.Stop();
		}

		public void StopCoroutine(IEnumerator routine)
		{
			foreach (Coroutine c in coroutines.ToArray()) if (c.Routine == routine) c.Stop();
		}

		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in coroutines.ToArray()) if (c.MethodName == methodName) c.Stop();
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine c in coroutines.ToArray()) c.Stop();
		}

		public void Invoke(string methodName, float time)
		{
			StartCoroutine(InvokeLater(methodName, time));
		}

		private IEnumerator InvokeLater(string methodName, float time)
		{
			yield return new WaitForSeconds(time);
			Messages.Send(this, methodName);
		}

		public static void print(object message) { Debug.Log(message); }
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public void Reset() { }
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		public float progress { get { return isDone ? 1f : 0f; } }
	}

	internal enum CoroutinePhase { Start, Update, EndOfFrame }

	// One running coroutine: a stack of enumerators (nested routines) and what the top one waits for.
	public sealed class Coroutine : YieldInstruction
	{
		private readonly MonoBehaviour owner;
		private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		private object waitingFor;
		private float resumeTime;
		private int yieldFrame;
		internal IEnumerator Routine { get; private set; }
		internal string MethodName { get; private set; }
		internal bool Finished { get; private set; }

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			Routine = routine;
			MethodName = routine == null ? null : Messages.IteratorName(routine);
			stack.Push(routine);
		}

		internal void Stop()
		{
			Finished = true;
			owner.coroutines.Remove(this);
		}

		private bool Waiting(CoroutinePhase phase)
		{
			object w = waitingFor;
			if (phase == CoroutinePhase.Start) return false;
			if (w == null) return Time.frameCount <= yieldFrame;
			if (w is WaitForSeconds) return Time.time < resumeTime;
			if (w is WaitForEndOfFrame) return phase != CoroutinePhase.EndOfFrame;
			if (phase == CoroutinePhase.EndOfFrame) return true;
			if (w is Coroutine c) return !c.Finished;
			if (w is AsyncOperation a) return !a.isDone;
			if (w is CustomYieldInstruction y) return y.keepWaiting;
			return false;
		}

		internal void Step(CoroutinePhase phase)
		{
			if (Finished || Waiting(phase)) return;
			waitingFor = null;
			while (stack.Count > 0)
			{
				IEnumerator top = stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					Stop();
					return;
				}
				if (!more)
				{
					stack.Pop();
					continue;
				}
				object current = top.Current;
				if (current is IEnumerator nested && !(current is CustomYieldInstruction))
				{
					stack.Push(nested);
					continue;
				}
				waitingFor = current;
				if (current is WaitForSeconds s) resumeTime = Time.time + s.seconds;
				yieldFrame = Time.frameCount;
				return;
			}
			Stop();
		}
	}

	// Finds and sends the engine's messages (Awake, Start, Update, ...) by name, as the engine does.
	internal static class Messages
	{
		private static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

		internal static MethodInfo Find(Type type, string name)
		{
			if (cache.TryGetValue((type, name), out MethodInfo found)) return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1 && !m.IsAbstract)
					{
						found = m;
						break;
					}
				}
				if (found != null) break;
			}
			cache[(type, name)] = found;
			return found;
		}

		internal static bool Has(MonoBehaviour b, string name) { return Find(b.GetType(), name) != null; }

		internal static void Send(MonoBehaviour b, string name, params object[] args)
		{
			MethodInfo m = Find(b.GetType(), name);
			if (m == null) return;
			object[] actual = m.GetParameters().Length == 0 ? null : (args.Length > 0 ? args : new object[] { null });
			try
			{
				object result = m.Invoke(b, actual);
				if (result is IEnumerator routine) b.StartCoroutine(routine);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
		}

		internal static string IteratorName(IEnumerator routine)
		{
			string n = routine.GetType().Name;
			int a = n.IndexOf('<'), b = n.IndexOf('>');
			return a >= 0 && b > a ? n.Substring(a + 1, b - a - 1) : n;
		}
	}
}
