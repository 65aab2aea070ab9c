// Stand-in for the Facebook SDK example scenes' Facebook.Unity.Example.MenuBase: base of the example menus (src/Facebook/Unity/Example/Pay.cs); a menu draws its controls in GetGui and logs each result.
using UnityEngine;

namespace Facebook.Unity.Example
{
	internal abstract class MenuBase : MonoBehaviour
	{
		protected abstract void GetGui();

		/// <summary>A label and a text box editing text (no immediate-mode GUI here: text is left as it is).</summary>
		protected void LabelAndTextField(string label, ref string text)
		{
		}

		/// <summary>A button; true when pressed this frame (never, with no immediate-mode GUI here).</summary>
		protected bool Button(string label)
		{
			return false;
		}

		protected void HandleResult(IResult result)
		{
			if (result == null)
				Debug.Log("[Facebook] Null Response");
			else if (!string.IsNullOrEmpty(result.Error))
				Debug.Log("[Facebook] Error Response: " + result.Error);
			else if (result.Cancelled)
				Debug.Log("[Facebook] Cancelled Response: " + result.RawResult);
			else
				Debug.Log("[Facebook] Success Response: " + result.RawResult);
		}
	}
}
