// Stands in for Unity's engine: UnityEngine.WWW and WWWForm, doing real HTTP through HttpClient in the
// background (no automatic decompression; response header names upper-case, as Unity 4 gives them,
// with "STATUS" holding the status line).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWW : IDisposable
	{
		// A kept connection is let go before the server stand-in closes it (an HttpListener drops one idle
		// for 15 s), so a request after a long battle is not written into a closed one.
		static readonly HttpClient _client = new HttpClient(new SocketsHttpHandler { AutomaticDecompression = DecompressionMethods.None, UseCookies = false, AllowAutoRedirect = true, PooledConnectionIdleTimeout = TimeSpan.FromSeconds(10) });

		readonly string _url;
		volatile bool _done;
		byte[] _bytes = new byte[0];
		string _error;
		Dictionary<string, string> _headers = new Dictionary<string, string>();
		internal readonly Task _task;

		public WWW(string url) : this(url, null, (Hashtable)null) { }
		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
		public WWW(string url, byte[] postData) : this(url, postData, (Hashtable)null) { }
		public WWW(string url, byte[] postData, Hashtable headers)
		{
			_url = url;
			var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
			string contentType = "application/x-www-form-urlencoded";
			if (headers != null)
				foreach (DictionaryEntry h in headers)
				{
					string key = h.Key.ToString(), value = h.Value == null ? "" : h.Value.ToString();
					if (key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) contentType = value;
					else request.Headers.TryAddWithoutValidation(key, value);
				}
			if (postData != null)
			{
				request.Content = new ByteArrayContent(postData);
				request.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
			}
			lock (PlayerLoop.Requests) PlayerLoop.Requests.Add(this);
			_task = Send(request);
		}

		async Task Send(HttpRequestMessage request)
		{
			try
			{
				using (HttpResponseMessage response = await _client.SendAsync(request).ConfigureAwait(false))
				{
					var headers = new Dictionary<string, string>();
					headers["STATUS"] = "HTTP/" + response.Version + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
					foreach (var h in response.Headers) headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					foreach (var h in response.Content.Headers) headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					_bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					_headers = headers;
					if (!response.IsSuccessStatusCode) _error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e) { _error = (e.InnerException ?? e).Message; }
			finally
			{
				_done = true;
				lock (PlayerLoop.Requests) PlayerLoop.Requests.Remove(this);
			}
		}

		public string url { get { return _url; } }
		public bool isDone { get { return _done; } }
		/// <summary>
		/// Jumps from 0 to 1 on completion, unlike Unity, which reports partial progress while the
		/// transfer runs.
		/// </summary>
		public float progress { get { return _done ? 1f : 0f; } }
		public float uploadProgress { get { return _done ? 1f : 0f; } }
		public int size { get { return _done ? _bytes.Length : 0; } }
		public string error { get { return _done ? _error : null; } }
		public byte[] bytes { get { return _done ? _bytes : new byte[0]; } }
		public string text { get { return _done ? Encoding.UTF8.GetString(_bytes).TrimStart('\uFEFF') : ""; } }
		public Dictionary<string, string> responseHeaders { get { return _done ? _headers : new Dictionary<string, string>(); } }
		/// <summary>
		/// A blank 2×2 texture every time, whatever was downloaded, unlike Unity, which decodes the
		/// received image.
		/// </summary>
		public Texture2D texture { get { return new Texture2D(2, 2); } }
		public AudioClip audioClip { get { return new AudioClip(); } }
		/// <summary>
		/// Does nothing here, while Unity's Dispose aborts a running request and frees it.
		/// </summary>
		public void Dispose() { }

		public static string EscapeURL(string s) { return Uri.EscapeDataString(s ?? "").Replace("%20", "+"); }
	}

	// Form fields sent as application/x-www-form-urlencoded.
	public sealed class WWWForm
	{
		readonly StringBuilder _data = new StringBuilder();

		public void AddField(string fieldName, string value)
		{
			if (_data.Length > 0) _data.Append('&');
			_data.Append(WWW.EscapeURL(fieldName)).Append('=').Append(WWW.EscapeURL(value));
		}
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
		public byte[] data { get { return Encoding.UTF8.GetBytes(_data.ToString()); } }
		public Hashtable headers { get { return new Hashtable { { "Content-Type", "application/x-www-form-urlencoded" } }; } }
	}
}
