// Stand-in for Unity's UnityEngine.Font and CharacterInfo: glyph metrics from a plain rule (no font file is read).
namespace UnityEngine
{
	public class Font : Object
	{
		/// <summary>Unity rasterises the glyphs here; nothing needs doing without a renderer.</summary>
		public void RequestCharactersInTexture(string characters, int size, FontStyle style)
		{
		}

		/// <summary>
		/// Advance width in pixels: half the font size for Latin letters, digits and punctuation,
		/// the full size for wide scripts (CJK, kana, hangul, full-width forms).
		/// </summary>
		public bool GetCharacterInfo(char ch, out CharacterInfo info, int size)
		{
			info = new CharacterInfo();
			info.advance = ch >= 0x1100 ? size : (size + 1) / 2;
			return true;
		}
	}

	public struct CharacterInfo
	{
		public int advance;
	}
}
