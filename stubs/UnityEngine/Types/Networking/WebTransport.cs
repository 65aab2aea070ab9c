// Stand-in plumbing for Unity's web requests (UnityWebRequest and WWW): real HTTP through HttpClient, with requests
// for any host off this machine sent to the server stand-in named by GAME_SERVER_URL, and results handed to the
// scripts at the start of a frame so runs stay repeatable.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
	internal sealed class WebResult
	{
		public long code;
		public byte[] body;
		/// <summary>Null on success; Unity's wording otherwise.</summary>
		public string error;
	}

	internal static class WebTransport
	{
		const string DefaultServer = "http://127.0.0.1:5080";

		static readonly HttpClient client = new HttpClient { Timeout = System.Threading.Timeout.InfiniteTimeSpan };

		static readonly List<KeyValuePair<Task, Action>> pending = new List<KeyValuePair<Task, Action>>();
		static bool hooked;

		/// <summary>
		/// The address actually called: loopback hosts are kept; any other http(s) host is replaced by
		/// the GAME_SERVER_URL base (default http://127.0.0.1:5080), keeping path and query, so the
		/// fixed addresses the game names are never reached.
		/// </summary>
		internal static string Route(string url)
		{
			Uri uri;
			if (!Uri.TryCreate(url, UriKind.Absolute, out uri)) return url;
			if (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps) return url;
			if (uri.IsLoopback) return url;
			string server = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
			if (string.IsNullOrEmpty(server)) server = DefaultServer;
			return server.TrimEnd('/') + uri.PathAndQuery;
		}

		/// <summary>
		/// Starts the request now. The engine loop waits (in real time) for it before the next frame,
		/// and onDone runs on the main thread at the start of that frame.
		/// </summary>
		internal static void Start(string method, string url, byte[] body, string contentType,
			List<KeyValuePair<string, string>> headers, int timeoutSeconds, Action<WebResult> onDone)
		{
			Task<WebResult> task = Send(method, url, body, contentType, headers, timeoutSeconds);
			EngineLoop.TrackRealtime(task);
			lock (pending)
			{
				if (!hooked)
				{
					hooked = true;
					EngineLoop.BeforeFrame += Deliver;
					EngineLoop.Resetting += () => { lock (pending) pending.Clear(); };
				}
				pending.Add(new KeyValuePair<Task, Action>(task, () => onDone(task.Result)));
			}
		}

		static void Deliver()
		{
			List<Action> ready = new List<Action>();
			lock (pending)
			{
				for (int i = 0; i < pending.Count; i++)
				{
					if (!pending[i].Key.IsCompleted) continue;
					ready.Add(pending[i].Value);
					pending.RemoveAt(i--);
				}
			}
			foreach (Action a in ready)
			{
				try { a(); }
				catch (Exception e) { Debug.LogException(e); }
			}
		}

		static async Task<WebResult> Send(string method, string url, byte[] body, string contentType,
			List<KeyValuePair<string, string>> headers, int timeoutSeconds)
		{
			var result = new WebResult();
			Uri uri;
			if (url != null && Uri.TryCreate(url, UriKind.Absolute, out uri) && uri.IsFile)
			{
				try
				{
					result.body = await File.ReadAllBytesAsync(uri.LocalPath).ConfigureAwait(false);
				}
				catch (Exception)
				{
					result.error = "Cannot connect to destination host";
				}
				return result;
			}

			string target = Route(url);
			using (var cts = new CancellationTokenSource(TimeSpan.FromSeconds(timeoutSeconds > 0 ? timeoutSeconds : 100)))
			{
				try
				{
					var request = new HttpRequestMessage(new HttpMethod(method ?? "GET"), target);
					if (body != null)
					{
						request.Content = new ByteArrayContent(body);
						request.Content.Headers.TryAddWithoutValidation("Content-Type", contentType ?? "application/octet-stream");
					}
					foreach (var h in headers)
					{
						if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase)) continue;
						if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
							request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
					}
					using (HttpResponseMessage response = await client.SendAsync(request, cts.Token).ConfigureAwait(false))
					{
						result.code = (long)response.StatusCode;
						result.body = await response.Content.ReadAsByteArrayAsync(cts.Token).ConfigureAwait(false);
						if (result.code >= 400)
							result.error = "HTTP/" + response.Version.ToString(2) + " " + result.code + " " + response.ReasonPhrase;
					}
				}
				catch (OperationCanceledException)
				{
					result.error = "Request timeout";
				}
				catch (HttpRequestException e)
				{
					result.error = e.HttpRequestError == HttpRequestError.NameResolutionError
						? "Cannot resolve destination host" : "Cannot connect to destination host";
				}
				catch (Exception)
				{
					result.error = "Cannot connect to destination host";
				}
			}
			return result;
		}
	}
}
