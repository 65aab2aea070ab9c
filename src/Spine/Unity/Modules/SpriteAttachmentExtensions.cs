/*
 * Keeps obsolete helpers that turn a Unity Sprite into a Spine RegionAttachment. The overloads
 * taking a shader name resolve it with Shader.Find and forward to the overloads taking a Shader.
 * Those build the attachment either as a premultiplied-alpha clone in RGBA32 or from a new
 * Material using the shader, applying the given rotation. AttachUnitySprite sets the result on a
 * named slot of a live Skeleton. AddUnitySprite stores it under the slot's index in a skin of the
 * SkeletonData.
 */
using System;
using UnityEngine;
using Spine.Unity.Modules.AttachmentTools;

namespace Spine.Unity.Modules {
	/// <summary>
	/// Sprite attachment extensions.
	/// </summary>
	public static class SpriteAttachmentExtensions {
		#region Obsolete
		[Obsolete]
		public static RegionAttachment AttachUnitySprite (this Skeleton skeleton, string slotName, Sprite sprite, string shaderName = "Spine/Skeleton", bool applyPMA = true, float rotation = 0.0f) {
			return skeleton.AttachUnitySprite(slotName, sprite, Shader.Find(shaderName), applyPMA, rotation);
		}

		[Obsolete]
		public static RegionAttachment AddUnitySprite (this SkeletonData skeletonData, string slotName, Sprite sprite, string skinName = "", string shaderName = "Spine/Skeleton", bool applyPMA = true, float rotation = 0.0f) {
			return skeletonData.AddUnitySprite(slotName, sprite, skinName, Shader.Find(shaderName), applyPMA, rotation);
		}

		[Obsolete]
		public static RegionAttachment AttachUnitySprite (this Skeleton skeleton, string slotName, Sprite sprite, Shader shader, bool applyPMA, float rotation = 0.0f) {
			RegionAttachment attachment;
			// applyPMA picks the premultiplied-alpha clone path; otherwise each call creates a
			// fresh Material from shader.
			if (applyPMA) {
				attachment = sprite.ToRegionAttachmentPMAClone(shader, TextureFormat.RGBA32, false, null, rotation);
			} else {
				attachment = sprite.ToRegionAttachment(new Material(shader), rotation);
			}
			skeleton.FindSlot(slotName).Attachment = attachment;
			return attachment;
		}

		[Obsolete]
		public static RegionAttachment AddUnitySprite (this SkeletonData skeletonData, string slotName, Sprite sprite, string skinName, Shader shader, bool applyPMA, float rotation = 0.0f) {
			RegionAttachment attachment;
			if (applyPMA) {
				attachment = sprite.ToRegionAttachmentPMAClone(shader, TextureFormat.RGBA32, false, null, rotation);
			} else {
				attachment = sprite.ToRegionAttachment(new Material(shader), rotation);
			}
			int slotIndex = skeletonData.FindSlotIndex(slotName);
			// The default empty skinName keeps the default skin; any other name selects that skin
			// through FindSkin.
			Skin skin = skeletonData.defaultSkin;
			if (skinName != string.Empty)
				skin = skeletonData.FindSkin(skinName);
			// The attachment is stored under the slot's index and its own Name.
			skin.AddAttachment(slotIndex, attachment.Name, attachment);
			return attachment;
		}
		#endregion Obsolete
	}
}
