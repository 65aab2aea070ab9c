/*
 * Copies self_Color to every Image, RawImage or Text on all descendants of this object whenever
 * the field changes. Because of ExecuteInEditMode, this also runs in the editor. m_Color remembers
 * the last applied color, so LateUpdate does nothing while the two match. It starts as a fully
 * transparent black, which means the first frame applies any other color.
 */
using ElneRo;
using UnityEngine;

[ExecuteInEditMode]
public class ColorAnimation: MonoBehaviour
{
	public Color self_Color;
	private Color m_Color;

	private void LateUpdate ()
	{
		if (m_Color != self_Color)
		{
			SetColor (transform);
		}
	}

	/// <summary>
	/// Only children are recolored, never the root's own components. Each child gets at most one of
	/// the three components set, checked in the order Image, RawImage, Text, and then the method
	/// recurses into that child.
	/// </summary>
	private void SetColor (Transform parent)
	{
		for (int i = 0; i < parent.childCount; i++)
		{
			Transform child = parent.GetChild (i);
			if (child.GetComponent<UnityEngine.UI.Image> () != null)
			{
				child.GetComponent<UnityEngine.UI.Image> ().color = self_Color;
			}
			else if (child.GetComponent<UnityEngine.UI.RawImage> () != null)
			{
				child.GetComponent<UnityEngine.UI.RawImage> ().color = self_Color;
			}
			else if (child.GetComponent<UnityEngine.UI.Text> () != null)
			{
				child.GetComponent<UnityEngine.UI.Text> ().color = self_Color;
			}
			SetColor (child);
		}
		// This runs at every recursion level, and each level writes the same value.
		m_Color = self_Color;
	}
}
