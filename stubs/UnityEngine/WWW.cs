// Plain stand-in for part of UnityEngine, written for this project: WWW and WWWForm. The request is
// real HTTP, made at once (so isDone is true straight away), and goes to the setting WWW_HOST
// (host:port on this machine) in place of the host and port the code names; path and query stay.
// With WWW_HOST unset it ends at once with an error.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
	public class WWW
	{
		static readonly HttpClient _client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

		public string text { get; private set; }
		public string error { get; private set; }
		public bool isDone { get; private set; }

		public WWW(string url) : this(url, null, null)
		{
		}

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			text = "";
			isDone = true;
			string host = Environment.GetEnvironmentVariable("WWW_HOST");
			if (string.IsNullOrEmpty(host)) {
				error = "Cannot resolve destination host (WWW_HOST is not set)";
				return;
			}
			try {
				Uri named = new Uri(url);
				Uri target = new Uri("http://" + host + named.PathAndQuery);
				HttpRequestMessage req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, target);
				string contentType = "application/x-www-form-urlencoded";
				if (headers != null) {
					foreach (var h in headers) {
						if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
							contentType = h.Value;
						else
							req.Headers.TryAddWithoutValidation(h.Key, h.Value);
					}
				}
				if (postData != null) {
					req.Content = new ByteArrayContent(postData);
					req.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
				}
				using (HttpResponseMessage resp = _client.Send(req)) {
					using (var ms = new System.IO.MemoryStream()) {
						resp.Content.ReadAsStream().CopyTo(ms);
						text = Encoding.UTF8.GetString(ms.ToArray());
					}
					if (!resp.IsSuccessStatusCode)
						error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
				}
			} catch (Exception e) {
				error = e is System.Threading.Tasks.TaskCanceledException ? "Request timeout" : e.Message;
			}
		}
	}

	public class WWWForm
	{
		readonly StringBuilder _body = new StringBuilder();

		public void AddField(string fieldName, string value)
		{
			if (_body.Length > 0)
				_body.Append('&');
			_body.Append(WebUtility.UrlEncode(fieldName)).Append('=').Append(WebUtility.UrlEncode(value));
		}

		public byte[] data { get { return Encoding.UTF8.GetBytes(_body.ToString()); } }
	}
}
