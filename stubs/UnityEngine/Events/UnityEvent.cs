// Stand-in for UnityEngine.Events (UnityEvent, UnityEvent<T0>, UnityAction): listeners added at run time, called in order by Invoke.
// Instantiate gives each copy its own event holding the same listeners (their targets, and what a lambda listener captured,
// inside the copied hierarchy pointed at the copies), which stands in for the calls a prefab has wired in the editor.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public delegate void UnityAction<T0>(T0 arg0);

	[Serializable]
	public class UnityEvent
	{
		private List<UnityAction> listeners;

		public void AddListener(UnityAction call)
		{
			if (listeners == null) listeners = new List<UnityAction>();
			listeners.Add(call);
		}

		public void RemoveListener(UnityAction call)
		{
			if (listeners != null) listeners.Remove(call);
		}

		public void RemoveAllListeners()
		{
			if (listeners != null) listeners.Clear();
		}

		public void Invoke()
		{
			if (listeners == null) return;
			// A listener may add or remove listeners while the event runs: call the ones present at the start.
			foreach (UnityAction call in listeners.ToArray()) call();
		}
	}

	[Serializable]
	public abstract class UnityEvent<T0>
	{
		private List<UnityAction<T0>> listeners;

		public void AddListener(UnityAction<T0> call)
		{
			if (listeners == null) listeners = new List<UnityAction<T0>>();
			listeners.Add(call);
		}

		public void RemoveListener(UnityAction<T0> call)
		{
			if (listeners != null) listeners.Remove(call);
		}

		public void RemoveAllListeners()
		{
			if (listeners != null) listeners.Clear();
		}

		public void Invoke(T0 arg0)
		{
			if (listeners == null) return;
			foreach (UnityAction<T0> call in listeners.ToArray()) call(arg0);
		}
	}
}
