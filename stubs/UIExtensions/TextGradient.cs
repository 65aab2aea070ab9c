// Stand-in for the UI effect TextGradient (a text/graphic mesh effect, called unqualified by src): shades the element from topColor to bottomColor (the colours are kept; nothing is drawn).
using UnityEngine;
using UnityEngine.EventSystems;

public class TextGradient : UIBehaviour
{
	public Color topColor = Color.white;
	public Color bottomColor = Color.black;
}
