/*
 * Draws the assigned texture into rect each GUI pass, and nothing while none is set.
 */
using UnityEngine;

public class SampleTexture: MonoBehaviour {
	public Texture2D texture;
	public Rect rect;

	void OnGUI() {
		if (texture == null) {
			return;
		}
		
		GUI.DrawTexture(rect, texture);
	}
}
