// Stand-in for the Unity engine: coroutines and yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float _eSeconds;
		public WaitForSeconds(float seconds) { _eSeconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	/// <summary>A running coroutine; yielding it waits until it ends.</summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour _eOwner;
		internal readonly Stack<IEnumerator> _eStack = new Stack<IEnumerator>();
		internal object _eWait;
		internal float _eResumeAt;
		internal int _eYieldFrame;
		internal bool _eDone;
	}

	/// <summary>The coroutine scheduler.</summary>
	internal static class Coroutines
	{
		internal enum Phase { Update, EndOfFrame }

		private static readonly List<Coroutine> s_running = new List<Coroutine>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine co = new Coroutine { _eOwner = owner };
			if (routine == null) { co._eDone = true; return co; }
			if (owner._eGameObject == null || !owner._eGameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				co._eDone = true;
				return co;
			}
			co._eStack.Push(routine);
			s_running.Add(co);
			Advance(co);
			return co;
		}

		private static void Advance(Coroutine co)
		{
			while (!co._eDone)
			{
				if (Object.IsNull(co._eOwner)) { Finish(co); return; }
				IEnumerator top = co._eStack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { EngineHost.ReportException(e); Finish(co); return; }
				if (co._eDone) return;
				if (!more)
				{
					co._eStack.Pop();
					if (co._eStack.Count == 0) { Finish(co); return; }
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested) { co._eStack.Push(nested); continue; }
				co._eWait = y;
				co._eYieldFrame = Time.frameCount;
				if (y is WaitForSeconds w) co._eResumeAt = Time.time + w._eSeconds;
				return;
			}
		}

		private static void Finish(Coroutine co)
		{
			co._eDone = true;
			co._eStack.Clear();
			s_running.Remove(co);
		}

		private static bool Ready(Coroutine co, Phase phase)
		{
			object w = co._eWait;
			if (w is WaitForEndOfFrame) return phase == Phase.EndOfFrame;
			if (phase != Phase.Update || co._eYieldFrame >= Time.frameCount) return false;
			if (w is WaitForSeconds) return Time.time >= co._eResumeAt;
			if (w is Coroutine other) return other._eDone;
			if (w is WWW www) return www.isDone;
			if (w is AsyncOperation op) return op.isDone;
			return true;
		}

		internal static void Resume(Phase phase)
		{
			foreach (Coroutine co in s_running.ToArray())
				if (!co._eDone && s_running.Contains(co) && Ready(co, phase)) Advance(co);
		}

		internal static void StopAll(MonoBehaviour owner)
		{
			foreach (Coroutine co in s_running.Where(c => c._eOwner == (object)owner).ToArray()) Finish(co);
		}

		internal static void Clear()
		{
			s_running.Clear();
		}
	}
}
