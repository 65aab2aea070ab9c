// Stand-in for Unity's UnityEngine.Networking.UnityWebRequest and UnityWebRequestAsyncOperation: a real HTTP request
// (see WebTransport for where it goes); it completes at the start of a later frame, as Unity's do.
using System;
using System.Collections.Generic;

namespace UnityEngine.Networking
{
	public class UnityWebRequest : IDisposable
	{
		readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();
		UnityWebRequestAsyncOperation operation;

		readonly string url;
		readonly string method;

		/// <summary>Seconds; 0 means no limit of the request's own.</summary>
		public int timeout { get; set; }
		public DownloadHandler downloadHandler { get; set; }
		public UploadHandler uploadHandler { get; set; }

		/// <summary>Null while running and on success; for HTTP errors "HTTP/1.1 404 Not Found" and the like.</summary>
		public string error { get; private set; }
		/// <summary>The HTTP status; 0 before the answer and when no answer came.</summary>
		public long responseCode { get; private set; }

		public UnityWebRequest(string url, string method)
		{
			this.url = url;
			this.method = method;
		}

		public static UnityWebRequest Get(string uri)
		{
			return new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() };
		}

		public void SetRequestHeader(string name, string value)
		{
			if (string.IsNullOrEmpty(name)) throw new ArgumentException("Cannot set a Request Header with a null or empty name");
			if (value == null) throw new ArgumentException("Cannot set a Request header with a null value");
			if (operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent; cannot modify headers");
			headers.RemoveAll(h => string.Equals(h.Key, name, StringComparison.OrdinalIgnoreCase));
			headers.Add(new KeyValuePair<string, string>(name, value));
		}

		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			if (operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent; its instance cannot be used again");
			operation = new UnityWebRequestAsyncOperation();
			string contentType = null;
			foreach (var h in headers)
			{
				if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase)) contentType = h.Value;
			}
			byte[] body = uploadHandler != null ? uploadHandler.data : null;
			WebTransport.Start(method, url, body, contentType, new List<KeyValuePair<string, string>>(headers), timeout, Finish);
			return operation;
		}

		void Finish(WebResult result)
		{
			responseCode = result.code;
			error = result.error;
			if (downloadHandler != null && result.body != null) downloadHandler.Receive(result.body);
			operation.Complete();
		}

		public void Dispose()
		{
		}
	}

	public class UnityWebRequestAsyncOperation : AsyncOperation
	{
	}
}
