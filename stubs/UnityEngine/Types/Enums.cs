// Stand-in for Unity's UnityEngine enums that the scripts name: KeyCode, TextAnchor, FontStyle, PlayMode, AudioDataLoadState, TextureFormat.
namespace UnityEngine
{
	public enum KeyCode
	{
		Escape = 27,
		F1 = 282,
	}

	public enum TextAnchor
	{
		UpperLeft = 0,
		MiddleCenter = 4,
		MiddleRight = 5,
	}

	public enum FontStyle
	{
		Normal = 0,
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
