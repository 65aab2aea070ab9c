// Stand-in for DOTween's UI module (DG.Tweening.DOTweenModuleUI): the DO* shortcuts the game calls on
// RectTransform (anchored position, size, jump, shake) and on UI Graphic (Image, RawImage, Text) colour.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	public static class DOTweenModuleUI
	{
		public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
		{
			return Vector2Tween(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration, snapping);
		}

		public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
		{
			return ShortcutExtensions.FloatTween(target, () => target.anchoredPosition.x, x => { Vector2 p = target.anchoredPosition; p.x = x; target.anchoredPosition = p; }, endValue, duration, snapping);
		}

		public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
		{
			return ShortcutExtensions.FloatTween(target, () => target.anchoredPosition.y, y => { Vector2 p = target.anchoredPosition; p.y = y; target.anchoredPosition = p; }, endValue, duration, snapping);
		}

		public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
		{
			return Vector2Tween(target, () => target.sizeDelta, v => target.sizeDelta = v, endValue, duration, snapping);
		}

		public static Tweener DOJumpAnchorPos(this RectTransform target, Vector2 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
		{
			Vector2 start = default(Vector2);
			return new Tweener(target, duration, () => start = target.anchoredPosition, e =>
			{
				Vector2 v = Lerp.Of(start, endValue, e);
				v.y += ShortcutExtensions.Hop(e, jumpPower, numJumps);
				target.anchoredPosition = snapping ? Lerp.Round(v) : v;
			});
		}

		public static Tweener DOShakeAnchorPos(this RectTransform target, float duration, float strength = 100f, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
		{
			return target.DOShakeAnchorPos(duration, new Vector2(strength, strength), vibrato, randomness, snapping, fadeOut);
		}

		// Shakes the anchored position around where it is and comes back there.
		public static Tweener DOShakeAnchorPos(this RectTransform target, float duration, Vector2 strength, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
		{
			Vector2 start = default(Vector2);
			Vector2[] offsets = null;
			return new Tweener(target, duration,
				() => { start = target.anchoredPosition; offsets = Shake.Offsets(duration, strength, vibrato, randomness, fadeOut); },
				e =>
				{
					Vector2 o = Shake.At(offsets, e);
					Vector2 v = new Vector2(start.x + o.x, start.y + o.y);
					target.anchoredPosition = snapping ? Lerp.Round(v) : v;
				});
		}

		public static Tweener DOColor(this Graphic target, Color endValue, float duration)
		{
			Color start = default(Color);
			return new Tweener(target, duration, () => start = target.color, e => target.color = Lerp.Of(start, endValue, e));
		}

		static Tweener Vector2Tween(object target, System.Func<Vector2> get, System.Action<Vector2> set, Vector2 endValue, float duration, bool snapping)
		{
			Vector2 start = default(Vector2);
			return new Tweener(target, duration, () => start = get(), e => set(Lerp.Of(start, endValue, e, snapping)));
		}
	}
}
