// Stand-in part of DOTween: the value blending its plugins do (unclamped, as Back and Elastic
// eases overshoot), with optional snapping to whole numbers.
using System;
using UnityEngine;

namespace DG.Tweening
{
	internal static class Lerp
	{
		internal static float Of(float a, float b, float t, bool snap = false)
		{
			float v = a + (b - a) * t;
			return snap ? (float)Math.Round(v) : v;
		}

		internal static Vector2 Of(Vector2 a, Vector2 b, float t, bool snap = false)
		{
			return new Vector2(Of(a.x, b.x, t, snap), Of(a.y, b.y, t, snap));
		}

		internal static Vector3 Of(Vector3 a, Vector3 b, float t, bool snap = false)
		{
			return new Vector3(Of(a.x, b.x, t, snap), Of(a.y, b.y, t, snap), Of(a.z, b.z, t, snap));
		}

		internal static Vector3 Round(Vector3 v)
		{
			return Of(v, v, 0f, true);
		}

		internal static Color Of(Color a, Color b, float t)
		{
			return new Color(Of(a.r, b.r, t), Of(a.g, b.g, t), Of(a.b, b.b, t), Of(a.a, b.a, t));
		}
	}
}
