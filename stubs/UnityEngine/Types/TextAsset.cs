// Stand-in for Unity's UnityEngine.TextAsset: a text or binary file loaded as an asset (text and bytes).
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		byte[] data = new byte[0];

		public TextAsset() { }

		/// <summary>Used by the loaders for .bytes files, whose content is not text.</summary>
		public TextAsset(byte[] bytes)
		{
			data = bytes ?? new byte[0];
		}

		public string text { get { return Encoding.UTF8.GetString(data); } }

		public byte[] bytes { get { return (byte[])data.Clone(); } }
	}
}
