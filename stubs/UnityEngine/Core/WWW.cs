// Stand-in for UnityEngine's WWW and WWWForm: real HTTP. The environment variable GAME_SERVER (for example
// http://127.0.0.1:5080) points every request's scheme and host at this machine; without it a request fails
// as it would offline, with error set.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
	}

	public class WWW
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		static int pendingCount;
		volatile bool done;
		// Requests not yet answered; the host lets them finish before it steps a frame, as real time would pass.
		public static int pending { get { return pendingCount; } }
		public string url { get; }
		public string text { get; private set; } = "";
		public string error { get; private set; }
		public bool isDone { get { return done; } }

		public WWW(string url, WWWForm form)
		{
			this.url = url;
			System.Threading.Interlocked.Increment(ref pendingCount);
			Task.Run(() => Send(form));
		}

		// The request's URL with its scheme and host replaced by GAME_SERVER's; null when it is not set.
		public static string Redirect(string url)
		{
			string server = Environment.GetEnvironmentVariable("GAME_SERVER");
			if (string.IsNullOrEmpty(server)) return null;
			var uri = new Uri(url);
			return server.TrimEnd('/') + uri.PathAndQuery;
		}

		async Task Send(WWWForm form)
		{
			try
			{
				string target = Redirect(url);
				if (target == null) { error = "Cannot resolve destination host"; return; }
				HttpResponseMessage response = await client.PostAsync(target, new FormUrlEncodedContent(form.fields));
				text = await response.Content.ReadAsStringAsync();
				if ((int)response.StatusCode >= 400) error = (int)response.StatusCode + " " + response.ReasonPhrase;
			}
			catch (Exception e) { error = e.Message; }
			finally { done = true; System.Threading.Interlocked.Decrement(ref pendingCount); }
		}
	}
}
