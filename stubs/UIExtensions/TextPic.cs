// Stand-in for Unity UI Extensions' UnityEngine.UI.Extensions.TextPic: a Text that shows inline icons for sprite names in its text (here it is a plain Text).
namespace UnityEngine.UI.Extensions
{
	public class TextPic : Text
	{
	}
}
