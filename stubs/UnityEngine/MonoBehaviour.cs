// Stand-in for the Unity engine (UnityEngine): MonoBehaviour and coroutines (Coroutine, YieldInstruction,
// WaitForSeconds, WaitForEndOfFrame, AsyncOperation), resumed by the frame loop in Engine.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal ScriptInfo m_Info;
		internal bool m_Awoken;
		internal bool m_EnabledState;   // OnEnable has run and OnDisable not since
		internal bool m_Started;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null)
			{
				Debug.LogErrorInternal("StartCoroutine: routine is null");
				return null;
			}
			if (m_Destroyed || (object)m_GameObject == null || !m_GameObject.IsActive)
			{
				Debug.LogErrorInternal("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			return Coroutine.Start(this, routine);
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null && ReferenceEquals(routine.m_Owner, this))
				routine.Stop();
		}
	}

	public class YieldInstruction
	{
		internal YieldInstruction() { }
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;

		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
		public WaitForEndOfFrame() { }
	}

	public class AsyncOperation : YieldInstruction
	{
		volatile bool m_Done;

		internal AsyncOperation(bool done) { m_Done = done; }

		internal bool isDone { get { return m_Done; } }

		internal void Complete() { m_Done = true; }

		/// <summary>
		/// Progress jumps straight from 0 to 1 on completion, whereas Unity's AsyncOperation
		/// reports intermediate values while it runs.
		/// </summary>
		public float progress { get { return m_Done ? 1f : 0f; } }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal static readonly List<Coroutine> s_All = new List<Coroutine>();

		internal readonly MonoBehaviour m_Owner;
		readonly IEnumerator m_Routine;
		internal bool m_Done;
		object m_Wait;
		double m_Until;
		int m_Frame;
		Coroutine m_Nested;   // started for a yielded IEnumerator, stops with this one

		Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			m_Owner = owner;
			m_Routine = routine;
		}

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			var c = new Coroutine(owner, routine);
			s_All.Add(c);
			c.Step();
			return c;
		}

		void Step()
		{
			object current;
			try
			{
				if (!m_Routine.MoveNext())
				{
					m_Done = true;
					return;
				}
				current = m_Routine.Current;
			}
			catch (Exception ex)
			{
				m_Done = true;
				Engine.LogException(ex);
				return;
			}
			m_Frame = Engine.s_FrameCount;
			m_Wait = current;
			m_Nested = null;
			if (current is WaitForSeconds w)
				m_Until = Time.s_Time + w.m_Seconds;
			else if (current is IEnumerator e)
				m_Wait = m_Nested = Start(m_Owner, e);
		}

		bool Ready(bool endOfFrame)
		{
			if (m_Wait is WaitForEndOfFrame)
				return endOfFrame;
			if (endOfFrame || Engine.s_FrameCount <= m_Frame)
				return false;
			if (m_Wait is WaitForSeconds)
				return Time.s_Time >= m_Until;
			if (m_Wait is WWW www)
				return www.isDone;
			if (m_Wait is AsyncOperation op)
				return op.isDone;
			if (m_Wait is Coroutine c)
				return c.m_Done;
			return true;
		}

		// Resumes every coroutine whose wait is over: after Update (endOfFrame false) or at the end of
		// the frame (WaitForEndOfFrame).
		internal static void RunPass(bool endOfFrame)
		{
			foreach (Coroutine c in s_All.ToArray())
				if (!c.m_Done && c.Ready(endOfFrame))
					c.Step();
			s_All.RemoveAll(c => c.m_Done);
		}

		internal void Stop()
		{
			m_Done = true;
			if (m_Nested != null)
				m_Nested.Stop();
		}

		internal static void StopAll(MonoBehaviour owner)
		{
			foreach (Coroutine c in s_All)
				if (ReferenceEquals(c.m_Owner, owner))
					c.m_Done = true;
		}
	}
}
