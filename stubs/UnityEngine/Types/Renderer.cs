// Stand-in for Unity's UnityEngine.Renderer and SpriteRenderer: drawing order settings and the sprite, kept as set.
namespace UnityEngine
{
	public class Renderer : Component
	{
		public string sortingLayerName { get; set; } = "Default";
		public int sortingOrder { get; set; }
	}

	public class SpriteRenderer : Renderer
	{
		Sprite current;
		bool assigned;

		/// <summary>
		/// The sprite drawn. A renderer on a prefab made from a view has no art assigned; it shows a
		/// placeholder named after its object (the sprite's name, as the prefabs under "Sprite/" are named).
		/// </summary>
		public Sprite sprite
		{
			get
			{
				if (!assigned)
				{
					current = new Sprite { name = gameObject.name };
					assigned = true;
				}
				return current;
			}
			set
			{
				current = value;
				assigned = true;
			}
		}
	}
}
