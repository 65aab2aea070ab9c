// Stand-in for DOTween's DG.Tweening.ShortcutExtensions: the DO* shortcuts the game calls on
// Transform (move, scale, rotate, jump, shake, path) and DOKill.
using System;
using UnityEngine;

namespace DG.Tweening
{
	public static class ShortcutExtensions
	{
		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{
			return Vector3Tween(target, () => target.position, v => target.position = v, endValue, duration, snapping);
		}

		public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return FloatTween(target, () => target.position.x, x => { Vector3 p = target.position; p.x = x; target.position = p; }, endValue, duration, snapping);
		}

		public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{
			return Vector3Tween(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, snapping);
		}

		public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return FloatTween(target, () => target.localPosition.x, x => { Vector3 p = target.localPosition; p.x = x; target.localPosition = p; }, endValue, duration, snapping);
		}

		public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return FloatTween(target, () => target.localPosition.y, y => { Vector3 p = target.localPosition; p.y = y; target.localPosition = p; }, endValue, duration, snapping);
		}

		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
		{
			return Vector3Tween(target, () => target.localScale, v => target.localScale = v, endValue, duration, false);
		}

		public static Tweener DOScale(this Transform target, float endValue, float duration)
		{
			return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
		}

		public static Tweener DOScaleY(this Transform target, float endValue, float duration)
		{
			return FloatTween(target, () => target.localScale.y, y => { Vector3 s = target.localScale; s.y = y; target.localScale = s; }, endValue, duration, false);
		}

		// Turns to the given euler angles (world).
		public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
		{
			return RotateTween(target, () => target.eulerAngles, v => target.eulerAngles = v, endValue, duration, mode);
		}

		public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
		{
			return RotateTween(target, () => target.localEulerAngles, v => target.localEulerAngles = v, endValue, duration, mode);
		}

		// Moves to endValue (world) in numJumps hops that rise jumpPower above the straight way.
		public static Tweener DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
		{
			// DOTween's DOJump returns a Sequence; this stub returns a single Tweener whose hops
			// are parabolas on y over a straight move.
			return JumpTween(target, () => target.position, v => target.position = v, endValue, jumpPower, numJumps, duration, snapping);
		}

		public static Tweener DOLocalJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
		{
			// As with DOJump, this returns a Tweener, where DOTween returns a Sequence.
			return JumpTween(target, () => target.localPosition, v => target.localPosition = v, endValue, jumpPower, numJumps, duration, snapping);
		}

		// Shakes the local position around where it is and comes back there; vibrato is shakes per
		// second, randomness (0..180 degrees) how far each shake turns from straight back.
		public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
		{
			// Only x and y shake and z stays put, while DOTween's DOShakePosition with a float
			// strength shakes all three axes.
			return ShakeTween(target, () => target.localPosition, v => target.localPosition = v, duration, new Vector2(strength, strength), vibrato, randomness, snapping, fadeOut);
		}

		// Moves the local position along a smooth curve from where it is through the waypoints,
		// at an even speed.
		public static Tweener DOLocalPath(this Transform target, Vector3[] path, float duration, PathType pathType, PathMode pathMode)
		{
			// Neither pathType nor pathMode is read, so the path is always Catmull-Rom. The result
			// is a plain Tweener rather than DOTween's path TweenerCore.
			Vector3[] points = null;
			float[] lengths = null;
			return new Tweener(target, duration,
				() =>
				{
					points = new Vector3[(path == null ? 0 : path.Length) + 1];
					points[0] = target.localPosition;
					if (path != null) Array.Copy(path, 0, points, 1, path.Length);
					lengths = new float[points.Length];
					for (int i = 1; i < points.Length; i++)
					{
						float dx = points[i].x - points[i - 1].x, dy = points[i].y - points[i - 1].y, dz = points[i].z - points[i - 1].z;
						// Lengths are straight chords between waypoints, not the lengths along the
						// curve that DOTween measures, so the even speed is only approximate.
						lengths[i] = lengths[i - 1] + (float)Math.Sqrt(dx * dx + dy * dy + dz * dz);
					}
				},
				e => target.localPosition = CatmullRom(points, lengths, e));
		}

		// Kills the tweens whose target is this component; returns how many.
		public static int DOKill(this Component target, bool complete = false)
		{
			return DOTween.Kill(target, complete);
		}

		internal static Tweener FloatTween(object target, Func<float> get, Action<float> set, float endValue, float duration, bool snapping)
		{
			float start = 0f;
			return new Tweener(target, duration, () => start = get(), e => set(Lerp.Of(start, endValue, e, snapping)));
		}

		internal static Tweener Vector3Tween(object target, Func<Vector3> get, Action<Vector3> set, Vector3 endValue, float duration, bool snapping)
		{
			Vector3 start = default(Vector3);
			return new Tweener(target, duration, () => start = get(), e => set(Lerp.Of(start, endValue, e, snapping)));
		}

		static Tweener RotateTween(object target, Func<Vector3> get, Action<Vector3> set, Vector3 endValue, float duration, RotateMode mode)
		{
			Vector3 start = default(Vector3), change = default(Vector3);
			return new Tweener(target, duration,
				() =>
				{
					start = get();
					if (mode == RotateMode.LocalAxisAdd) change = endValue;
					else if (mode == RotateMode.FastBeyond360) change = new Vector3(endValue.x - start.x, endValue.y - start.y, endValue.z - start.z);
					else change = new Vector3(Turn(start.x, endValue.x), Turn(start.y, endValue.y), Turn(start.z, endValue.z));
				},
				e => set(new Vector3(start.x + change.x * e, start.y + change.y * e, start.z + change.z * e)));
		}

		// The shortest turn from one angle to another, in -180..180.
		static float Turn(float from, float to)
		{
			float d = ((to - from) % 360f + 540f) % 360f - 180f;
			return d;
		}

		internal static Tweener JumpTween(object target, Func<Vector3> get, Action<Vector3> set, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping)
		{
			Vector3 start = default(Vector3);
			return new Tweener(target, duration, () => start = get(), e =>
			{
				Vector3 v = Lerp.Of(start, endValue, e);
				v.y += Hop(e, jumpPower, numJumps);
				set(snapping ? Lerp.Round(v) : v);
			});
		}

		// Shakes the value (x and y) around where it is and comes back there.
		internal static Tweener ShakeTween(object target, Func<Vector3> get, Action<Vector3> set, float duration, Vector2 strength, int vibrato, float randomness, bool snapping, bool fadeOut)
		{
			Vector3 start = default(Vector3);
			Vector2[] offsets = null;
			return new Tweener(target, duration,
				() => { start = get(); offsets = Shake.Offsets(duration, strength, vibrato, randomness, fadeOut); },
				e =>
				{
					Vector2 o = Shake.At(offsets, e);
					Vector3 v = new Vector3(start.x + o.x, start.y + o.y, start.z);
					set(snapping ? Lerp.Round(v) : v);
				});
		}

		// Height above the straight way at progress e: numJumps arcs of height jumpPower.
		static float Hop(float e, float jumpPower, int numJumps)
		{
			if (numJumps < 1) numJumps = 1;
			if (e <= 0f || e >= 1f) return 0f;
			float f = e * numJumps;
			f -= (float)Math.Floor(f);
			return jumpPower * 4f * f * (1f - f);
		}

		static Vector3 CatmullRom(Vector3[] p, float[] lengths, float e)
		{
			int last = p.Length - 1;
			if (last == 0 || lengths[last] <= 0f) return p[last];
			float d = Math.Min(1f, Math.Max(0f, e)) * lengths[last];
			int i = 0;
			while (i < last - 1 && lengths[i + 1] < d) i++;
			float seg = lengths[i + 1] - lengths[i];
			float u = seg > 0f ? (d - lengths[i]) / seg : 1f;
			Vector3 p0 = p[i > 0 ? i - 1 : i], p1 = p[i], p2 = p[i + 1], p3 = p[i + 2 <= last ? i + 2 : i + 1];
			return new Vector3(CatmullRom(p0.x, p1.x, p2.x, p3.x, u), CatmullRom(p0.y, p1.y, p2.y, p3.y, u), CatmullRom(p0.z, p1.z, p2.z, p3.z, u));
		}

		static float CatmullRom(float a, float b, float c, float d, float u)
		{
			return 0.5f * (2f * b + (c - a) * u + (2f * a - 5f * b + 4f * c - d) * u * u + (3f * b - a - 3f * c + d) * u * u * u);
		}
	}

	// Shake offsets: a fixed series of points (one per shake) the value moves between and back to zero.
	internal static class Shake
	{
		// Same seed every run, so runs repeat.
		static readonly System.Random random = new System.Random(7);

		internal static Vector2[] Offsets(float duration, Vector2 strength, int vibrato, float randomness, bool fadeOut)
		{
			int n = Math.Max(2, (int)Math.Round(vibrato * duration));
			Vector2[] points = new Vector2[n + 1];
			points[0] = new Vector2(0f, 0f);
			points[n] = new Vector2(0f, 0f);
			double angle = random.NextDouble() * 360.0;
			for (int i = 1; i < n; i++)
			{
				float k = fadeOut ? 1f - (float)(i - 1) / n : 1f;
				angle += 180.0 + (random.NextDouble() * 2.0 - 1.0) * randomness;
				double rad = angle * Math.PI / 180.0;
				points[i] = new Vector2((float)(Math.Cos(rad) * strength.x * k), (float)(Math.Sin(rad) * strength.y * k));
			}
			return points;
		}

		internal static Vector2 At(Vector2[] points, float e)
		{
			int n = points.Length - 1;
			float s = Math.Min(1f, Math.Max(0f, e)) * n;
			int i = Math.Min(n - 1, (int)s);
			return Lerp.Of(points[i], points[i + 1], s - i);
		}
	}
}
