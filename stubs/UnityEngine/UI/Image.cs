// Stand-in for Unity's UnityEngine.UI.Image and RawImage: the sprite or texture an element shows, its fill and uv rect.
namespace UnityEngine.UI
{
	public class Image : MaskableGraphic
	{
		public enum Type { Simple, Sliced, Tiled, Filled }

		Sprite m_Sprite;
		[SerializeField] Type m_Type = Type.Simple;
		[SerializeField] float m_FillAmount = 1f;

		public Sprite sprite
		{
			get { return m_Sprite; }
			set { m_Sprite = value; }
		}

		public Type type
		{
			get { return m_Type; }
			set { m_Type = value; }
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
		[SerializeField] Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

		public Texture texture
		{
			get { return m_Texture; }
			set { m_Texture = value; }
		}

		public Rect uvRect
		{
			get { return m_UVRect; }
			set { m_UVRect = value; }
		}

		public override void SetNativeSize()
		{
			if (m_Texture != null) SetSize(m_Texture.width * m_UVRect.width, m_Texture.height * m_UVRect.height);
		}
	}
}
