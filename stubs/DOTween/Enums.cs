// Stand-in for DOTween's enums (DG.Tweening.Ease, LoopType, RotateMode, PathType, PathMode): the members the game names.
namespace DG.Tweening
{
	// Easing curves; Tweener starts with OutQuad, Sequence with Linear (as in DOTween).
	public enum Ease
	{
		Linear,
		OutSine,
		InQuad, OutQuad,
		OutCubic, InOutCubic,
		InQuart, OutQuart, InOutQuart,
		OutQuint, InOutQuint,
		InExpo, OutExpo, InOutExpo,
		InCirc, InOutCirc,
		InElastic, OutElastic,
		InBack, OutBack,
		OutBounce
	}

	public enum LoopType
	{
		Restart,	// every loop starts again from the start values
		Yoyo		// every other loop plays backwards
	}

	public enum RotateMode
	{
		Fast,			// shortest way to the end angles
		FastBeyond360,	// the full way from the current angles to the end angles (may turn past 360)
		LocalAxisAdd	// adds the given angles to the current local angles
	}

	public enum PathType
	{
		CatmullRom		// a smooth curve through the waypoints
	}

	public enum PathMode
	{
		Sidescroller2D
	}
}
