// Stand-in for Unity's UnityEngine enums that the scripts name: KeyCode, TextAnchor, FontStyle, PlayMode, AudioDataLoadState, TextureFormat.
namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0,
		Escape = 27,
		F1 = 282,
	}

	public enum TextAnchor
	{
		UpperLeft = 0,
		UpperCenter = 1,
		UpperRight = 2,
		MiddleLeft = 3,
		MiddleCenter = 4,
		MiddleRight = 5,
		LowerLeft = 6,
		LowerCenter = 7,
		LowerRight = 8,
	}

	public enum FontStyle
	{
		Normal = 0,
		Bold = 1,
		Italic = 2,
		BoldAndItalic = 3,
	}

	public enum PlayMode
	{
		StopSameLayer = 0,
		StopAll = 4,
	}

	public enum AudioDataLoadState
	{
		Unloaded = 0,
		Loading = 1,
		Loaded = 2,
	}

	public enum TextureFormat
	{
		RGBA32 = 4,
		DXT1 = 10,
	}
}
