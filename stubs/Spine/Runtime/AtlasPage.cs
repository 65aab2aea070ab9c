// Stand-in for the Spine runtime's Spine.AtlasPage: one texture page of a Spine atlas, as named by src/Spine/TextureLoader.cs (no atlas is read here).
namespace Spine {
	public class AtlasPage {
	}
}
