// Stand-in for the Unity engine's UI: UnityEvent and its generic forms keep a list of listeners
// and Invoke calls each of them in the order they were added.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public abstract class UnityEventBase
	{
		protected readonly List<Delegate> _listeners = new List<Delegate>();

		protected void Add(Delegate call)
		{
			if (call != null) { _listeners.Add(call); }
		}

		protected void Remove(Delegate call)
		{
			_listeners.RemoveAll(d => d.Equals(call));
		}

		public void RemoveAllListeners()
		{
			_listeners.Clear();
		}

		// A copy, so a listener may add or remove listeners while the event runs.
		protected Delegate[] Snapshot()
		{
			return _listeners.ToArray();
		}
	}

	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { Add(call); }
		public void RemoveListener(UnityAction call) { Remove(call); }

		public void Invoke()
		{
			foreach (var d in Snapshot()) { ((UnityAction)d)(); }
		}
	}

	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { Add(call); }
		public void RemoveListener(UnityAction<T0> call) { Remove(call); }

		public void Invoke(T0 arg0)
		{
			foreach (var d in Snapshot()) { ((UnityAction<T0>)d)(arg0); }
		}
	}

	public class UnityEvent<T0, T1> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1> call) { Add(call); }
		public void RemoveListener(UnityAction<T0, T1> call) { Remove(call); }

		public void Invoke(T0 arg0, T1 arg1)
		{
			foreach (var d in Snapshot()) { ((UnityAction<T0, T1>)d)(arg0, arg1); }
		}
	}

	public class UnityEvent<T0, T1, T2> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1, T2> call) { Add(call); }
		public void RemoveListener(UnityAction<T0, T1, T2> call) { Remove(call); }

		public void Invoke(T0 arg0, T1 arg1, T2 arg2)
		{
			foreach (var d in Snapshot()) { ((UnityAction<T0, T1, T2>)d)(arg0, arg1, arg2); }
		}
	}
}
