// Replacement for the HTTP client library's Request and Response: written from the game's calls,
// not from the library's source. Real requests through HttpClient, sent in the background so the
// frame loop goes on; the caller polls isDone. The URL goes through WWW.Resolve first, so the
// redirect table that the start sets up applies.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;

namespace HTTP
{
	/// <summary>One web request: built with a URL and an optional body, then sent once.</summary>
	public class Request
	{
		static readonly HttpClient _client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

		readonly byte[] _body;
		readonly Dictionary<string, string> _headers = new Dictionary<string, string>();
		Task _task;

		/// <summary>The URL as the game names it, before redirection.</summary>
		public string uri { get; private set; }
		/// <summary>The answer; null until it arrives, and null for good when the request could not be sent.</summary>
		public Response response { get; private set; }
		public bool isDone { get { return _task != null && _task.IsCompleted; } }

		public Request(string uri) : this(uri, (byte[])null) { }
		public Request(string uri, byte[] bytes)
		{
			this.uri = uri;
			_body = bytes;
		}
		/// <summary>A form body, sent url-encoded with the form's own headers.</summary>
		public Request(string uri, WWWForm form) : this(uri, form.data)
		{
			AddHeader("Content-Type", "application/x-www-form-urlencoded");
			foreach (KeyValuePair<string, string> h in form.headers) AddHeader(h.Key, h.Value);
		}

		public void AddHeader(string name, string value) { _headers[name] = value; }

		/// <summary>Starts the request with the given method (GET, POST, PUT, DELETE) and returns at once.</summary>
		public void Send(string method)
		{
			HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(method), WWW.Resolve(uri));
			if (_body != null) message.Content = new ByteArrayContent(_body);
			foreach (KeyValuePair<string, string> h in _headers)
				if (!message.Headers.TryAddWithoutValidation(h.Key, h.Value))
				{
					if (message.Content == null) message.Content = new ByteArrayContent(new byte[0]);
					message.Content.Headers.Remove(h.Key);
					message.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
				}
			_task = Run(message);
		}

		async Task Run(HttpRequestMessage message)
		{
			try
			{
				HttpResponseMessage answer = await _client.SendAsync(message).ConfigureAwait(false);
				byte[] bytes = await answer.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
				response = new Response((int)answer.StatusCode, bytes);
			}
			catch (Exception e)
			{
				UnityEngine.Debug.LogWarning("HTTP.Request " + uri + " failed: " + e.Message);
			}
		}
	}

	/// <summary>The answer to a Request: its status code and body.</summary>
	public class Response
	{
		readonly byte[] _bytes;

		public int status { get; private set; }
		/// <summary>The body read as UTF-8 text.</summary>
		public string Text { get { return Encoding.UTF8.GetString(_bytes); } }

		internal Response(int status, byte[] bytes)
		{
			this.status = status;
			_bytes = bytes;
		}
	}
}
