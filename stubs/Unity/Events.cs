// Stand-in for Unity's UnityEngine.Events (UnityEvent, UnityAction) (engine not available here).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	[Serializable]
	public abstract class UnityEventBase
	{
		// Calls set in the inspector (the view data): a method without parameters on a target object.
		[Serializable] internal class PersistentCall { public Object m_Target; public string m_MethodName; [NonSerialized] internal MethodInfo m_method; }
		/// <summary>
		/// Persistent calls here name only a parameterless method; Unity's also store a call mode,
		/// an argument and a call state.
		/// </summary>
		[SerializeField] internal List<PersistentCall> m_PersistentCalls = new();
		[NonSerialized] internal List<Delegate> m_calls = new();
		public void RemoveAllListeners() => m_calls.Clear();
		internal void Add(Delegate d) => m_calls.Add(d);
		protected void InvokePersistent()
		{
			foreach (PersistentCall c in m_PersistentCalls)
				if (c.m_Target)
					(c.m_method ??= c.m_Target.GetType().GetMethod(c.m_MethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null)
						?? throw new MissingMethodException(c.m_Target.GetType().Name, c.m_MethodName)).Invoke(c.m_Target, BindingFlags.DoNotWrapExceptions, null, null, null);
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) => Add(call);
		public void Invoke() { InvokePersistent(); foreach (UnityAction a in m_calls.ToArray()) a(); }
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) => Add(call);
		public void Invoke(T0 arg0) { InvokePersistent(); foreach (UnityAction<T0> a in m_calls.ToArray()) a(arg0); }
	}
}
