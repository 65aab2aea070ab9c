// Stand-in for DOTween's easing: the standard curves for the DG.Tweening.Ease members the game names.
using System;

namespace DG.Tweening
{
	internal static class EaseCurves
	{
		/// <summary>
		/// This is DOTween's default overshoot for the Back eases, but it is fixed here, while
		/// DOTween lets SetEase change it.
		/// </summary>
		const float Back = 1.70158f;

		// t runs 0..1; the result is 0 at 0 and 1 at 1 (Back and Elastic overshoot between).
		internal static float Evaluate(Ease ease, float t)
		{
			if (t <= 0f) return 0f;
			if (t >= 1f) return 1f;
			switch (ease)
			{
				case Ease.Linear: return t;
				case Ease.OutSine: return (float)Math.Sin(t * Math.PI / 2);
				case Ease.InQuad: return t * t;
				case Ease.OutQuad: return 1f - (1f - t) * (1f - t);
				case Ease.OutCubic: return 1f - Pow(1f - t, 3);
				case Ease.InOutCubic: return t < 0.5f ? 4f * t * t * t : 1f - Pow(2f - 2f * t, 3) / 2f;
				case Ease.InQuart: return Pow(t, 4);
				case Ease.OutQuart: return 1f - Pow(1f - t, 4);
				case Ease.InOutQuart: return t < 0.5f ? 8f * Pow(t, 4) : 1f - Pow(2f - 2f * t, 4) / 2f;
				case Ease.OutQuint: return 1f - Pow(1f - t, 5);
				case Ease.InOutQuint: return t < 0.5f ? 16f * Pow(t, 5) : 1f - Pow(2f - 2f * t, 5) / 2f;
				case Ease.InExpo: return (float)Math.Pow(2, 10 * t - 10);
				case Ease.OutExpo: return 1f - (float)Math.Pow(2, -10 * t);
				case Ease.InOutExpo:
					return t < 0.5f ? (float)Math.Pow(2, 20 * t - 10) / 2f : (2f - (float)Math.Pow(2, -20 * t + 10)) / 2f;
				case Ease.InCirc: return 1f - (float)Math.Sqrt(1 - t * t);
				case Ease.InOutCirc:
					return t < 0.5f
						? (1f - (float)Math.Sqrt(1 - 4 * t * t)) / 2f
						: ((float)Math.Sqrt(1 - Pow(2f - 2f * t, 2)) + 1f) / 2f;
				// The elastic curves use a fixed amplitude of 1 and a period of 0.3 of the tween
				// (2π/3 per 10t). DOTween takes both from SetEase instead.
				case Ease.InElastic:
					return -(float)(Math.Pow(2, 10 * t - 10) * Math.Sin((10 * t - 10.75) * (2 * Math.PI / 3)));
				case Ease.OutElastic:
					return (float)(Math.Pow(2, -10 * t) * Math.Sin((10 * t - 0.75) * (2 * Math.PI / 3))) + 1f;
				case Ease.InBack: return (Back + 1f) * t * t * t - Back * t * t;
				case Ease.OutBack: return 1f + (Back + 1f) * Pow(t - 1f, 3) + Back * Pow(t - 1f, 2);
				case Ease.OutBounce: return OutBounce(t);
				default: return t;
			}
		}

		static float Pow(float x, int n)
		{
			float r = 1f;
			for (int i = 0; i < n; i++) r *= x;
			return r;
		}

		static float OutBounce(float t)
		{
			const float n = 7.5625f, d = 2.75f;
			if (t < 1f / d) return n * t * t;
			if (t < 2f / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
			if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
			t -= 2.625f / d;
			return n * t * t + 0.984375f;
		}
	}
}
