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
			return ShortcutExtensions.Vector3Tween(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration, snapping);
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
			return ShortcutExtensions.Vector3Tween(target, () => target.sizeDelta, v => target.sizeDelta = v, endValue, duration, snapping);
		}

		public static Tweener DOJumpAnchorPos(this RectTransform target, Vector2 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
		{
			// Unlike DOTween, where DOJumpAnchorPos returns a Sequence, this stub returns one
			// Tweener that adds parabolic hops to a straight move.
			return ShortcutExtensions.JumpTween(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, jumpPower, numJumps, duration, snapping);
		}

		public static Tweener DOShakeAnchorPos(this RectTransform target, float duration, float strength = 100f, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
		{
			return target.DOShakeAnchorPos(duration, new Vector2(strength, strength), vibrato, randomness, snapping, fadeOut);
		}

		// Shakes the anchored position around where it is and comes back there.
		public static Tweener DOShakeAnchorPos(this RectTransform target, float duration, Vector2 strength, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
		{
			return ShortcutExtensions.ShakeTween(target, () => target.anchoredPosition, v => target.anchoredPosition = v, duration, strength, vibrato, randomness, snapping, fadeOut);
		}

		public static Tweener DOColor(this Graphic target, Color endValue, float duration)
		{
			Color start = default(Color);
			return new Tweener(target, duration, () => start = target.color, e => target.color = Lerp.Of(start, endValue, e));
		}
	}
}
