// Stand-in for Unity's UnityEngine.Sprite: a named image region of a texture (placeholders carry only their name and size).
namespace UnityEngine
{
	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; } = 100f;

		public Sprite() { }

		/// <summary>pivot is given as a fraction of the rect (0.5, 0.5 = centre) and stored in pixels, as Unity does.</summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			return new Sprite
			{
				texture = texture,
				rect = rect,
				pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
				pixelsPerUnit = pixelsPerUnit,
			};
		}
	}
}
