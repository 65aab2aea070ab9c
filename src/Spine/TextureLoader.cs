/*
 * Loads a texture for an atlas page from a path, and unloads a texture that is passed back
 * untyped.
 */
using System;
using UnityEngine;

namespace Spine {
	public interface TextureLoader {
		void Load (AtlasPage page, String path);
		void Unload (System.Object texture);
	}
}
