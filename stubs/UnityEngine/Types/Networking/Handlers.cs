// Stand-in for Unity's UnityEngine.Networking.DownloadHandler / DownloadHandlerBuffer and UploadHandler /
// UploadHandlerRaw: the bytes sent with a request and the bytes received for it.
using System.Text;

namespace UnityEngine.Networking
{
	public abstract class DownloadHandler
	{
		byte[] received;

		/// <summary>The body received; null until the request is done.</summary>
		public byte[] data { get { return received; } }

		/// <summary>The body as UTF-8 text; empty until the request is done.</summary>
		public string text { get { return received == null ? "" : Encoding.UTF8.GetString(received); } }

		internal void Receive(byte[] body) { received = body; }
	}

	public sealed class DownloadHandlerBuffer : DownloadHandler
	{
	}

	public abstract class UploadHandler
	{
		/// <summary>The body sent (as application/octet-stream unless the request sets a Content-Type).</summary>
		public byte[] data { get; protected set; }
	}

	public sealed class UploadHandlerRaw : UploadHandler
	{
		public UploadHandlerRaw(byte[] data)
		{
			this.data = data;
		}
	}
}
