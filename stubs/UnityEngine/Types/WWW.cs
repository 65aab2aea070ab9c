// Stand-in for Unity's UnityEngine.WWW (the old download class) and WWWForm: a GET through the same transport as
// UnityWebRequest; a coroutine that yields the WWW waits until it is done.
using System;
using System.Collections.Generic;
using UnityEngine.Networking;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		byte[] received;

		public WWW(string url)
		{
			WebTransport.Start("GET", url, null, null, new List<KeyValuePair<string, string>>(), 0, r =>
			{
				received = r.body ?? new byte[0];
				error = r.error;
				isDone = true;
			});
		}

		bool isDone;

		public override bool keepWaiting { get { return !isDone; } }

		// Null, or the transport's message when the download failed (as UnityWebRequest's error).
		public string error { get; private set; }

		public byte[] bytes { get { return received ?? new byte[0]; } }

		/// <summary>
		/// A new texture of the downloaded image's size on each call; data that is not a PNG or JPEG
		/// gives Unity's 8 x 8 "missing image" size.
		/// </summary>
		public Texture2D texture
		{
			get
			{
				var t = new Texture2D(8, 8);
				LoadImageIntoTexture(t);
				return t;
			}
		}

		/// <summary>Resizes the texture to the downloaded image, as decoding it would.</summary>
		public void LoadImageIntoTexture(Texture2D texture)
		{
			int w, h;
			if (Texture2D.ReadImageSize(received, out w, out h))
			{
				texture.width = w;
				texture.height = h;
			}
			else
			{
				texture.width = 8;
				texture.height = 8;
			}
		}

		public void Dispose()
		{
			received = null;
		}
	}

	/// <summary>A form's fields are not kept: the only form the game fills goes to the Facebook stand-in, which sends nothing.</summary>
	public class WWWForm
	{
		public void AddField(string fieldName, string value)
		{
		}

		public void AddBinaryData(string fieldName, byte[] contents, string fileName)
		{
		}
	}
}
