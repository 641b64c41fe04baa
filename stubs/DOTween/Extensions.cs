// Working replacement for the DOTween tween library (no registry serves it), written from its callers.
using System;
using UnityEngine;

namespace DG.Tweening
{
	/// <summary>Chainable settings; each returns the tween with its own static type.</summary>
	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.m_ease = ease; return t; }
		public static T SetId<T>(this T t, object id) where T : Tween { t.m_id = id; return t; }
		public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween { t.m_relative = isRelative; return t; }
		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.m_onComplete = action; return t; }

		/// <summary>loops: times to play, -1 forever.</summary>
		public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
		{
			t.m_loops = loops < 0 ? -1 : Math.Max(loops, 1);
			t.m_loopType = loopType;
			return t;
		}
	}

	/// <summary>Tween shortcuts on engine objects.</summary>
	public static class ShortcutExtensions
	{
		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
		{
			return V3(target, () => target.localScale, v => target.localScale = v, endValue, duration, -1, false, null);
		}

		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{
			return V3(target, () => target.position, v => target.position = v, endValue, duration, -1, snapping, null);
		}

		public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return V3(target, () => target.position, v => target.position = v, new Vector3(endValue, 0f, 0f), duration, 0, snapping, null);
		}

		public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return V3(target, () => target.position, v => target.position = v, new Vector3(0f, endValue, 0f), duration, 1, snapping, null);
		}

		public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{
			return V3(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, -1, snapping, null);
		}

		public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return V3(target, () => target.localPosition, v => target.localPosition = v, new Vector3(endValue, 0f, 0f), duration, 0, snapping, null);
		}

		public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return V3(target, () => target.localPosition, v => target.localPosition = v, new Vector3(0f, endValue, 0f), duration, 1, snapping, null);
		}

		/// <summary>Tweens the local Euler angles. Fast: the short way per axis;
		/// WorldAxisAdd (or relative): start + endValue, so z -720 spins twice.</summary>
		public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
		{
			return V3(target, () => target.localEulerAngles, v => target.localRotation = Quaternion.Euler(v), endValue, duration, -1, false, mode);
		}

		/// <summary>Moves along the waypoints in local space, starting from where the transform is, at constant speed.</summary>
		public static Tweener DOLocalPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D, int resolution = 10)
		{
			// pathMode is never read, so every path runs the same way. DOTween uses the mode for
			// look-at orientation along the path.
			Tweener t = new Tweener(target, duration);
			Vector3[] way = (Vector3[])path.Clone();
			bool curve = pathType == PathType.CatmullRom;
			Vector3[] pts = null;
			float[] len = null, par = null;  // arc length at sampled spline parameters
			t.m_startup = () =>
			{
				Vector3 s = target.localPosition;
				pts = new Vector3[way.Length + 1];
				pts[0] = s;
				for (int i = 0; i < way.Length; i++) pts[i + 1] = t.m_relative ? s + way[i] : way[i];
				int res = curve ? Math.Max(resolution, 1) : 1, n = way.Length * res;
				len = new float[n + 1];
				par = new float[n + 1];
				Vector3 prev = s;
				for (int i = 1; i <= n; i++)
				{
					par[i] = (float)i / res;
					Vector3 q = PathPoint(pts, par[i], curve);
					len[i] = len[i - 1] + (q - prev).magnitude;
					prev = q;
				}
			};
			t.m_apply = f =>
			{
				int last = len.Length - 1;
				if (last == 0) { target.localPosition = pts[0]; return; }
				float l = Mathf.Clamp01(f) * len[last];
				int i = 1;
				while (i < last && len[i] < l) i++;
				float seg = len[i] - len[i - 1];
				float g = seg > 0f ? par[i - 1] + (par[i] - par[i - 1]) * ((l - len[i - 1]) / seg) : par[i];
				target.localPosition = f >= 1f ? pts[pts.Length - 1] : PathPoint(pts, g, curve);
			};
			return t;
		}

		public static Tweener DOColor(this Material target, Color endValue, float duration)
		{
			Tweener t = new Tweener(target, duration);
			Color s = default(Color), e = default(Color);
			t.m_startup = () => { s = target.color; e = t.m_relative ? s + endValue : endValue; };
			t.m_apply = f => target.color = f == 1f ? e : s + (e - s) * f;
			return t;
		}

		// Vector3 tween; axis >= 0 tweens only that component and leaves the others as they are now.
		static Tweener V3(UnityEngine.Object target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration, int axis, bool snap, RotateMode? rotate)
		{
			Tweener t = new Tweener(target, duration);
			Vector3 s = default(Vector3), e = default(Vector3);
			t.m_startup = () =>
			{
				s = get();
				// WorldAxisAdd, like SetRelative, just adds endValue to the local Euler angles,
				// with no world-axis conversion. DOTween's WorldAxisAdd rotates about world axes.
				e = t.m_relative || rotate >= RotateMode.WorldAxisAdd ? s + end : end;
				if (rotate == RotateMode.Fast && !t.m_relative)
					e = s + new Vector3(ShortAngle(s.x, end.x), ShortAngle(s.y, end.y), ShortAngle(s.z, end.z));
				if (axis >= 0) e = With(s, axis, Get(e, axis));
			};
			t.m_apply = f =>
			{
				Vector3 v = f == 1f ? e : s + (e - s) * f;
				if (snap) v = new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z));
				set(axis >= 0 ? With(get(), axis, Get(v, axis)) : v);
			};
			return t;
		}

		static float ShortAngle(float from, float to)
		{
			float d = (to - from) % 360f;
			return d > 180f ? d - 360f : d < -180f ? d + 360f : d;
		}

		static float Get(Vector3 v, int axis)
		{
			return axis == 0 ? v.x : axis == 1 ? v.y : v.z;
		}

		static Vector3 With(Vector3 v, int axis, float value)
		{
			if (axis == 0) v.x = value; else if (axis == 1) v.y = value; else v.z = value;
			return v;
		}

		// Point at parameter g (segment index + fraction) of the polyline or the Catmull-Rom spline through pts.
		static Vector3 PathPoint(Vector3[] pts, float g, bool curve)
		{
			int last = pts.Length - 1, i = Math.Min((int)g, last - 1);
			float u = g - i;
			Vector3 b = pts[i], c = pts[i + 1];
			if (!curve) return b + (c - b) * u;
			Vector3 a = pts[Math.Max(i - 1, 0)], d = pts[Math.Min(i + 2, last)];
			return 0.5f * (2f * b + (c - a) * u + (2f * a - 5f * b + 4f * c - d) * (u * u) + (3f * b - a - 3f * c + d) * (u * u * u));
		}
	}
}
