// Stand-in for Unity's coroutine types (YieldInstruction, Coroutine, AsyncOperation) (engine not available here).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_owner;
		internal readonly Stack<IEnumerator> m_stack = new();
		internal bool m_done;
		object m_wait;
		int m_resumeFrame;

		internal bool Ready()
		{
			if (Time.frameCount < m_resumeFrame) return false;
			return m_wait switch
			{
				AsyncOperation op => op.isDone,
				Coroutine c => c.m_done,
				_ => true,
			};
		}

		// Runs the routine until its next yield; a yielded IEnumerator runs inline as a sub-routine.
		internal void Step()
		{
			while (!m_done)
			{
				if (m_stack.Count == 0) { m_done = true; return; }
				IEnumerator top = m_stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); m_done = true; return; }
				if (!moved) { m_stack.Pop(); continue; }
				if (top.Current is IEnumerator sub) { m_stack.Push(sub); continue; }
				m_wait = top.Current;
				m_resumeFrame = Time.frameCount + 1;
				return;
			}
		}
	}

	public class AsyncOperation : YieldInstruction
	{
		internal Action m_action;
		internal bool m_started;
		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
		public bool allowSceneActivation { get; set; } = true;
		public int priority { get; set; }

		internal static AsyncOperation Completed() => new AsyncOperation { isDone = true, progress = 1 };

		// Called once per frame by the scene manager: 0 -> 0.9 on the first frame, then done once activation is allowed.
		internal void Advance()
		{
			if (!m_started) { m_started = true; progress = 0.9f; return; }
			if (!allowSceneActivation) return;
			m_action?.Invoke();
			progress = 1; isDone = true;
		}
	}
}
