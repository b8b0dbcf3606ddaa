// Stand-in for the Unity engine's WWW and WWWForm: written from the game's calls, not from the
// engine's source. Real requests: file:// reads the file, http(s) goes through HttpClient. A
// redirect table (set by the start or a test from a setting) sends a URL that the game names to
// this machine instead, as a hosts file would.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	/// <summary>
	/// Unlike Unity's WWW, whose progress reports the downloaded fraction while a request runs,
	/// this stub's progress is 0 until the request completes and 1 after it.
	/// </summary>
	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient _client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		static readonly List<KeyValuePair<string, string>> _redirects = new List<KeyValuePair<string, string>>();

		/// <summary>Sends every URL that starts with fromPrefix to toPrefix instead.</summary>
		public static void Redirect(string fromPrefix, string toPrefix)
		{
			_redirects.RemoveAll(r => r.Key == fromPrefix);
			_redirects.Add(new KeyValuePair<string, string>(fromPrefix, toPrefix));
		}

		public static string Resolve(string url)
		{
			foreach (KeyValuePair<string, string> r in _redirects)
				if (url.StartsWith(r.Key)) return r.Value + url.Substring(r.Key.Length);
			return url;
		}

		readonly Task _task;
		byte[] _bytes;
		public string url { get; private set; }
		public string error { get; private set; }
		public Dictionary<string, string> responseHeaders { get; } = new Dictionary<string, string>();

		public WWW(string url) : this(url, (byte[])null, null) { }
		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
		public WWW(string url, byte[] postData) : this(url, postData, null) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			string target = Resolve(url);
			if (target.StartsWith("file://"))
			{
				string path = new Uri(target).LocalPath;
				if (File.Exists(path)) _bytes = File.ReadAllBytes(path);
				else error = "404 Not Found: couldn't open file " + path;
				_task = Task.CompletedTask;
				return;
			}
			_task = Send(target, postData, headers);
		}

		async Task Send(string target, byte[] postData, Dictionary<string, string> headers)
		{
			try
			{
				HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, target);
				if (postData != null)
				{
					request.Content = new ByteArrayContent(postData);
					request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
				}
				if (headers != null)
					foreach (KeyValuePair<string, string> h in headers)
						if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
						{
							request.Content.Headers.Remove(h.Key);
							request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
						}
				HttpResponseMessage response = await _client.SendAsync(request).ConfigureAwait(false);
				_bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
				responseHeaders["STATUS"] = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase;
				if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
			}
			catch (Exception e) { error = e.Message; }
		}

		public bool isDone { get { return _task.IsCompleted; } }
		public float progress { get { return isDone ? 1f : 0f; } }
		public override bool keepWaiting { get { return !isDone; } }
		public byte[] bytes { get { return isDone ? _bytes ?? new byte[0] : new byte[0]; } }
		public string text { get { return isDone && _bytes != null ? Encoding.UTF8.GetString(_bytes) : ""; } }
		AssetBundle _assetBundle;
		public AssetBundle assetBundle { get { if (_assetBundle == null && isDone && error == null) _assetBundle = AssetBundle.LoadFromMemory(bytes); return _assetBundle; } }
		public void Dispose() { }
	}

	public class WWWForm
	{
		readonly StringBuilder _body = new StringBuilder();
		public Dictionary<string, string> headers { get; } = new Dictionary<string, string>();

		public void AddField(string fieldName, string value)
		{
			if (_body.Length > 0) _body.Append('&');
			_body.Append(Uri.EscapeDataString(fieldName)).Append('=').Append(Uri.EscapeDataString(value ?? ""));
		}
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
		public byte[] data { get { return Encoding.UTF8.GetBytes(_body.ToString()); } }
	}
}
