// Stands in for Unity's WWW: a real HTTP request (GET, or POST with postData); *.playfabapi.com goes to env PLAYFAB_URL, other hosts fail offline.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		static readonly Regex playFab = new Regex(@"^https?://[^/?#]*\.playfabapi\.com([/?#].*)?$", RegexOptions.IgnoreCase);
		volatile bool done;
		string _text, _error;
		byte[] _bytes;

		public string text => done ? _text : null;
		public string error => done ? _error : null;
		public byte[] bytes => done ? _bytes : null;
		public bool isDone => done;
		public override bool keepWaiting => !done;

		public WWW(string url) : this(url, null, null) { }

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			Match m = playFab.Match(url ?? "");
			string server = Environment.GetEnvironmentVariable("PLAYFAB_URL");
			// Only PlayFab hosts with PLAYFAB_URL set are requested, and any other URL fails at
			// once, unlike Unity, which sends it.
			if (!m.Success || string.IsNullOrEmpty(server))
			{
				Finish(null, "", "Cannot resolve destination host");
				return;
			}
			string path = m.Groups[1].Value;
			Task.Run(() => Send(server.TrimEnd('/') + (path.StartsWith("/") ? "" : "/") + path, postData, headers));
		}

		async Task Send(string url, byte[] postData, Dictionary<string, string> headers)
		{
			try
			{
				using var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
				if (postData != null)
				{
					request.Content = new ByteArrayContent(postData);
					request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
				}
				foreach (var kv in headers ?? new Dictionary<string, string>())
				{
					if (kv.Value == null) continue;
					bool content = request.Content != null && kv.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase);
					if (content) request.Content.Headers.Remove(kv.Key);
					if (!content) request.Headers.TryAddWithoutValidation(kv.Key, kv.Value);
					else request.Content.Headers.TryAddWithoutValidation(kv.Key, kv.Value);
				}
				using HttpResponseMessage response = await client.SendAsync(request);
				byte[] body = await response.Content.ReadAsByteArrayAsync();
				Finish(body, Encoding.UTF8.GetString(body),
					response.IsSuccessStatusCode ? null : (int)response.StatusCode + " " + response.ReasonPhrase);
			}
			catch (Exception e) { Finish(null, "", e.Message); }
		}

		void Finish(byte[] body, string bodyText, string err)
		{
			_bytes = body ?? new byte[0];
			_text = bodyText;
			_error = err;
			done = true;
		}
	}
}
