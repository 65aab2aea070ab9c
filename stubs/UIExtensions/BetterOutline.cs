// Stand-in for the UI effect BetterOutline (an outline mesh effect for text, called unqualified by src): draws an outline of effectColor (the colour is kept; nothing is drawn).
using UnityEngine;
using UnityEngine.EventSystems;

public class BetterOutline : UIBehaviour
{
	public Color effectColor = new Color(0f, 0f, 0f, 0.5f);
}
