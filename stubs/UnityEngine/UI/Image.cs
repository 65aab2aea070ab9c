// Stand-in for Unity's UnityEngine.UI.Image and RawImage: the sprite or texture an element shows, and an Image's fill.
namespace UnityEngine.UI
{
	public class Image : MaskableGraphic
	{
		Sprite m_Sprite;
		[SerializeField] float m_FillAmount = 1f;

		public Sprite sprite
		{
			get { return m_Sprite; }
			set { m_Sprite = value; }
		}

		/// <summary>0..1, as Unity clamps it.</summary>
		public float fillAmount
		{
			get { return m_FillAmount; }
			set { m_FillAmount = Mathf.Clamp01(value); }
		}

		public override void SetNativeSize()
		{
			if (m_Sprite != null) SetSize(m_Sprite.rect.width, m_Sprite.rect.height);
		}
	}

	public class RawImage : MaskableGraphic
	{
		Texture m_Texture;

		public Texture texture
		{
			get { return m_Texture; }
			set { m_Texture = value; }
		}

		public override void SetNativeSize()
		{
			if (m_Texture != null) SetSize(m_Texture.width, m_Texture.height);
		}
	}
}
