// Stand-in for Unity's UnityEngine.TextAsset: a text file loaded as an asset.
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		byte[] data = new byte[0];

		public TextAsset() { }

		/// <summary>The content of a file Resources found; text reads it as UTF-8.</summary>
		public TextAsset(byte[] bytes)
		{
			data = bytes ?? new byte[0];
		}

		public string text { get { return Encoding.UTF8.GetString(data); } }
	}
}
