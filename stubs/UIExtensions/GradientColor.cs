// Stand-in for the UI effect GradientColor (a two-colour mesh effect, called unqualified by src in GachaView): shades the element from firstColor to m_SecondColor (the colours are kept; nothing is drawn).
using UnityEngine;
using UnityEngine.EventSystems;

public class GradientColor : UIBehaviour
{
	public Color firstColor = Color.white;
	public Color m_SecondColor = Color.white;
}
