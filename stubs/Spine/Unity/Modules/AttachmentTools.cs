// Stand-in for spine-unity's Spine.Unity.Modules.AttachmentTools: turns a Unity Sprite into a RegionAttachment named after the sprite (the image itself is not copied).
using UnityEngine;

namespace Spine.Unity.Modules.AttachmentTools {
	public static class AttachmentRegionExtensions {
		public static RegionAttachment ToRegionAttachment (this Sprite sprite, Material material, float rotation = 0f) {
			return new RegionAttachment(sprite.name);
		}

		/// <summary>The real one first copies the sprite into a premultiplied-alpha texture of textureFormat.</summary>
		public static RegionAttachment ToRegionAttachmentPMAClone (this Sprite sprite, Shader shader, TextureFormat textureFormat = TextureFormat.RGBA32, bool mipmaps = false, Material materialPropertySource = null, float rotation = 0f) {
			return new RegionAttachment(sprite.name);
		}
	}
}
