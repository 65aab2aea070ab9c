// Stand-in for Unity's UnityEngine.U2D.SpriteAtlas: a packed set of sprites, an asset the bundles hold (no sprite is looked up in it here).
namespace UnityEngine.U2D
{
	public class SpriteAtlas : Object
	{
	}
}
