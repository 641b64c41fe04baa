// Working replacement for the DOTween tween library (no registry serves it), written from its callers.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
	/// <summary>Base of tweeners and sequences. Positions are seconds on the full timeline (all loops).</summary>
	public abstract class Tween
	{
		internal object m_id;
		internal Ease m_ease = Ease.OutQuad;
		internal int m_loops = 1;
		internal LoopType m_loopType;
		internal bool m_relative, m_started, m_killed, m_nested;
		internal TweenCallback m_onComplete;
		internal float m_pos, m_seqStart;

		internal Tween()
		{
			DOTween.Add(this);
		}

		internal abstract float Duration { get; }
		internal abstract bool TargetDestroyed { get; }
		internal abstract void Goto(float pos);

		internal float FullDuration
		{
			get { return m_loops < 0 ? float.PositiveInfinity : Duration * m_loops; }
		}

		// Loop index for a full-timeline position, and the position inside that loop (mirrored on backward Yoyo loops).
		internal int Loop(float pos, out float local)
		{
			float d = Duration;
			int k = d > 0f && !float.IsInfinity(d) ? (int)Math.Floor(pos / d) : 0;
			if (m_loops > 0 && k >= m_loops) k = m_loops - 1;
			local = d > 0f ? Math.Clamp(k == 0 ? pos : pos - k * d, 0f, d) : 0f;  // (0 * infinity would be NaN)
			if (m_loopType == LoopType.Yoyo && (k & 1) == 1) local = d - local;
			return k;
		}

		internal static float Evaluate(Ease ease, float t)
		{
			const float c1 = 1.70158f, c3 = c1 + 1f;
			float u = t - 1f;
			switch (ease)
			{
				case Ease.OutSine: return MathF.Sin(t * MathF.PI / 2f);
				case Ease.OutQuad: return 1f - u * u;
				case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : 1f - 2f * u * u;
				case Ease.InCubic: return t * t * t;
				case Ease.OutCubic: return 1f + u * u * u;
				case Ease.OutBack: return 1f + u * u * (c3 * u + c1);
				default: return t;
			}
		}
	}

	/// <summary>Tweens one value of one target; the shortcut that made it supplies the capture and apply steps.</summary>
	public sealed class Tweener : Tween
	{
		readonly UnityEngine.Object m_target;
		readonly float m_duration;
		internal Action m_startup;       // captures the start value (first update, or when its sequence reaches it)
		internal Action<float> m_apply;  // eased fraction

		internal Tweener(UnityEngine.Object target, float duration)
		{
			m_target = target;
			m_duration = duration;
		}

		internal override float Duration { get { return m_duration; } }
		internal override bool TargetDestroyed { get { return m_target == null; } }

		internal override void Goto(float pos)
		{
			if (!m_started) { m_started = true; m_startup(); }
			m_pos = pos;
			float local;
			Loop(pos, out local);
			float f = Evaluate(m_ease, m_duration > 0f ? local / m_duration : 1f);
			m_apply(f);
		}
	}

	/// <summary>A timeline of nested tweens; it alone drives them.</summary>
	public sealed class Sequence : Tween
	{
		readonly List<Tween> m_children = new List<Tween>();  // ordered by start time, ties in insertion order
		float m_intervals;

		internal Sequence()
		{
			m_ease = Ease.Linear;
		}

		internal override float Duration
		{
			get
			{
				float d = m_intervals;
				foreach (Tween c in m_children) d = Math.Max(d, c.m_seqStart + c.FullDuration);
				return d;
			}
		}

		internal override bool TargetDestroyed
		{
			get { return m_children.Exists(c => c.TargetDestroyed); }
		}

		public Sequence Append(Tween t)
		{
			return Insert(Duration, t);
		}

		public Sequence Insert(float atPosition, Tween t)
		{
			DOTween.Detach(t);
			t.m_seqStart = atPosition;
			int i = m_children.Count;
			while (i > 0 && m_children[i - 1].m_seqStart > atPosition) i--;
			m_children.Insert(i, t);
			return this;
		}

		public Sequence PrependInterval(float interval)
		{
			foreach (Tween c in m_children) c.m_seqStart += interval;
			m_intervals += interval;
			return this;
		}

		internal override void Goto(float pos)
		{
			m_started = true;
			float d = Duration, from, to;
			int k0 = Loop(m_pos, out from), k1 = Loop(pos, out to);
			for (int k = k0; k < k1; k++)
			{
				bool back = m_loopType == LoopType.Yoyo && (k & 1) == 1;
				Span(from, back ? 0f : d);
				if (m_loopType == LoopType.Yoyo) from = back ? 0f : d;
				else { Span(d, 0f); from = 0f; }  // restart: rewind the children to their start values
			}
			Span(from, to);
			m_pos = pos;
		}

		// Moves the timeline from one point to another, touching only the children whose span it crosses.
		void Span(float from, float to)
		{
			if (to >= from)
			{
				for (int i = 0; i < m_children.Count; i++)
				{
					Tween c = m_children[i];
					float full = c.FullDuration;
					if (c.m_seqStart <= to && (c.m_seqStart + full > from || !c.m_started))
						c.Goto(Math.Min(to - c.m_seqStart, full));
				}
			}
			else
			{
				for (int i = m_children.Count - 1; i >= 0; i--)
				{
					Tween c = m_children[i];
					if (c.m_seqStart < from && c.m_seqStart + c.FullDuration >= to)
						c.Goto(Math.Max(to - c.m_seqStart, 0f));
				}
			}
		}
	}
}
