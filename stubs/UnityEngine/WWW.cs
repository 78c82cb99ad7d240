// Stands in for the Unity engine's WWW: real HTTP through HttpClient. EngineHost.Redirects points a host-name suffix at
// another base URL; EngineHost.Frame() waits (up to 10 s) for requests in flight, so replies arrive at a known frame.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine {
	public class WWW {
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		internal readonly Task task;
		byte[] body;
		string failure;

		public bool isDone { get; private set; }
		/// <summary>The reply body, also for HTTP error statuses.</summary>
		public string text { get { return body != null ? Encoding.UTF8.GetString(body) : ""; } }
		/// <summary>Set only when no reply came.</summary>
		public string error { get; private set; }

		/// <summary>POST when postData is given, else GET.</summary>
		public WWW (string url, byte[] postData, Dictionary<string, string> headers) {
			task = Send(Redirect(url), postData, headers);
			EngineHost.web.Add(this);
		}

		static string Redirect (string url) {
			Uri uri = new Uri(url);
			foreach (KeyValuePair<string, string> r in EngineHost.Redirects)
				if (uri.Host.EndsWith(r.Key))
					return r.Value.TrimEnd('/') + uri.PathAndQuery;
			return url;
		}

		async Task Send (string target, byte[] postData, Dictionary<string, string> headers) {
			try {
				HttpRequestMessage req = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, target);
				if (postData != null)
					req.Content = new ByteArrayContent(postData);
				if (headers != null)
					foreach (KeyValuePair<string, string> h in headers)
						if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value) && req.Content != null)
							req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
				using (HttpResponseMessage res = await client.SendAsync(req).ConfigureAwait(false))
					body = await res.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
			} catch (Exception e) {
				body = null;
				failure = e.InnerException != null ? e.InnerException.Message : e.Message;
			}
		}

		/// <summary>Called by the frame loop once the request has finished.</summary>
		internal void Deliver () {
			error = failure;
			isDone = true;
		}
	}
}
