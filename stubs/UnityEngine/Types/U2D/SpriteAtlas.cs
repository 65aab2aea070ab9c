// Stand-in for Unity's UnityEngine.U2D.SpriteAtlas: a packed set of sprites, looked up by name.
using System.Collections.Generic;

namespace UnityEngine.U2D
{
	public class SpriteAtlas : Object
	{
		readonly Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();

		/// <summary>
		/// No packed art exists here, so every name answers with a placeholder sprite of that name,
		/// the same object each time (Unity returns a fresh clone, which code cannot tell apart).
		/// </summary>
		public Sprite GetSprite(string name)
		{
			Sprite s;
			if (!sprites.TryGetValue(name, out s) || s == null)
			{
				s = new Sprite { name = name };
				sprites[name] = s;
			}
			return s;
		}
	}
}
