// Stand-in for Unity's UnityEngine.Sprite: a named image region of a texture (placeholders carry only their name and size).
namespace UnityEngine
{
	public class Sprite : Object
	{
		/// <summary>The region of its texture, in pixels (empty for a blank placeholder).</summary>
		public Rect rect { get; private set; }

		public Sprite() { }

		/// <summary>A sprite showing rect of texture; the pivot and scale only matter when drawing, which does not happen here.</summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			return new Sprite { rect = rect };
		}
	}
}
