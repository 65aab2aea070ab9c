// Stand-in for Unity's UnityEngine.UI.Text: the string a label shows, with its font size and alignment.
namespace UnityEngine.UI
{
	public class Text : MaskableGraphic
	{
		[SerializeField] string m_Text = "";
		[SerializeField] int m_FontSize = 14;
		[SerializeField] TextAnchor m_Alignment = TextAnchor.UpperLeft;

		public string text
		{
			get { return m_Text; }
			set { m_Text = value ?? ""; }
		}

		public int fontSize
		{
			get { return m_FontSize; }
			set { m_FontSize = value; }
		}

		public TextAnchor alignment
		{
			get { return m_Alignment; }
			set { m_Alignment = value; }
		}
	}
}
