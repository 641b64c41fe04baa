// Working replacement for the DOTween tween library (no registry serves it), written from its callers.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public delegate void TweenCallback();

	public enum LogBehaviour { ErrorsOnly }
	public enum Ease { Linear, OutSine, OutQuad, InOutQuad, InCubic, OutCubic, OutBack }
	public enum LoopType { Restart, Yoyo }
	public enum RotateMode { Fast, WorldAxisAdd }
	public enum PathType { Linear, CatmullRom }
	public enum PathMode { Full3D }

	public interface IDOTweenInit
	{
		IDOTweenInit SetCapacity(int tweenersCapacity, int sequencesCapacity);
	}

	/// <summary>Global entry point: owns the playing (top-level) tweens and the hidden object that ticks them.</summary>
	public static class DOTween
	{
		static readonly List<Tween> s_tweens = new List<Tween>();
		static DOTweenRunner s_runner;

		sealed class InitResult : IDOTweenInit
		{
			public IDOTweenInit SetCapacity(int tweenersCapacity, int sequencesCapacity)
			{
				s_tweens.Capacity = Math.Max(s_tweens.Capacity, tweenersCapacity + sequencesCapacity);
				return this;
			}
		}

		public static IDOTweenInit Init(bool? recycleAllByDefault = null, bool? useSafeMode = null, LogBehaviour? logBehaviour = null)
		{
			EnsureRunner();
			return new InitResult();
		}

		public static Sequence Sequence()
		{
			return new Sequence();
		}

		/// <summary>Kills every playing tween or sequence whose id equals <paramref name="id"/>, without OnComplete.</summary>
		public static int Kill(object id)
		{
			int count = 0;
			if (id == null) return 0;
			foreach (Tween t in s_tweens.ToArray())
				if (id.Equals(t.m_id)) { Remove(t); count++; }
			return count;
		}

		// The runner dies with Host.Reset; its tweens belonged to the old world, so they go too.
		static void EnsureRunner()
		{
			if (s_runner) return;
			s_tweens.Clear();
			GameObject go = new GameObject("[DOTween]");
			UnityEngine.Object.DontDestroyOnLoad(go);
			s_runner = go.AddComponent<DOTweenRunner>();
		}

		internal static void Add(Tween t)
		{
			EnsureRunner();
			s_tweens.Add(t);
		}

		internal static void Remove(Tween t)
		{
			t.m_killed = true;
			s_tweens.Remove(t);
		}

		// A nested tween is driven by its sequence only.
		internal static void Detach(Tween t)
		{
			t.m_nested = true;
			s_tweens.Remove(t);
		}

		internal static void Tick(float dt)
		{
			// Tweens created by callbacks during this tick start on the next one.
			foreach (Tween t in s_tweens.ToArray())
			{
				if (t.m_killed || t.m_nested) continue;
				try
				{
					if (t.TargetDestroyed) { Remove(t); continue; }
					float full = t.FullDuration, pos = t.m_pos + dt;
					bool done = pos >= full - 1e-4f;  // forgives float drift of summed frame times
					t.Goto(done ? full : pos);
					if (!done || t.m_killed) continue;
					Remove(t);
					if (t.m_onComplete != null) t.m_onComplete();
				}
				catch (Exception e)
				{
					Remove(t);
					Debug.LogError("DOTween: " + e);
				}
			}
		}
	}

	sealed class DOTweenRunner : MonoBehaviour
	{
		void Update()
		{
			DOTween.Tick(Time.deltaTime);
		}
	}
}
