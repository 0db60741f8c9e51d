// Stands in for the game server's request reading: query and form arguments, the session cookie, and
// the signature check the client's WebClient makes possible (`nature` is the sorted argument string).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;

namespace GameServer
{
	public class Request
	{
		public string Path;
		public string Sid;
		public string Nature;
		public string Nat;
		public Dictionary<string, string> Args = new Dictionary<string, string>();
		public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		/// <summary>The nature string the server expects: arguments as sent, timestamp and nature left out,
		/// sorted by key then value as the client sorts them, joined with '&'.</summary>
		public string ExpectedNature;
		/// <summary>Every argument as sent (nature and timestamp too), sorted the same way: what `nat` signs.</summary>
		public string SignedWithTime;
		public bool Post;
		public JsonObject Player;

		public static Request Read(HttpListenerRequest r)
		{
			var req = new Request();
			string raw = r.RawUrl;
			int q = raw.IndexOf('?');
			req.Path = q < 0 ? raw : raw.Substring(0, q);
			var pairs = new List<string[]>();
			if (q >= 0)
				Split(raw.Substring(q + 1), pairs);
			req.Post = r.HttpMethod == "POST";
			if (r.HasEntityBody) {
				using (var sr = new StreamReader(r.InputStream, Encoding.ASCII))
					Split(sr.ReadToEnd(), pairs);
			}
			var signed = new List<string[]>();
			foreach (string[] p in pairs) {
				string val = WebUtility.UrlDecode(p[1]);
				if (p[0] == "nature")
					req.Nature = val;
				else {
					req.Args[p[0]] = val;
					if (p[0] != "timestamp")
						signed.Add(p);
				}
			}
			req.ExpectedNature = Joined(signed);
			req.SignedWithTime = Joined(pairs);
			foreach (string key in r.Headers.AllKeys)
				req.Headers[key] = r.Headers[key];
			req.Headers.TryGetValue("nat", out req.Nat);
			string cookie;
			if (req.Headers.TryGetValue("Cookie", out cookie)) {
				foreach (string c in cookie.Split(';')) {
					string[] kv = c.Trim().Split(new[] { '=' }, 2);
					if (kv.Length == 2 && kv[0] == "sid")
						req.Sid = kv[1];
				}
			}
			return req;
		}

		static string Joined(List<string[]> pairs)
		{
			pairs.Sort((a, b) => a[0] == b[0] ? string.Compare(a[1], b[1]) : string.Compare(a[0], b[0]));
			var sb = new StringBuilder();
			foreach (string[] p in pairs)
				sb.Append(sb.Length > 0 ? "&" : "").Append(p[0]).Append('=').Append(p[1]);
			return sb.ToString();
		}

		static void Split(string s, List<string[]> pairs)
		{
			foreach (string arg in s.Split('&')) {
				string[] kv = arg.Split(new[] { '=' }, 2);
				if (kv.Length == 2 && kv[0].Length > 0)
					pairs.Add(kv);
			}
		}

		public string Str(string key)
		{
			string v;
			return Args.TryGetValue(key, out v) ? v : null;
		}

		public int Int(string key, int def = 0)
		{
			int v;
			return int.TryParse(Str(key), out v) ? v : def;
		}

		public long Long(string key)
		{
			long v;
			return long.TryParse(Str(key), out v) ? v : 0;
		}

		/// <summary>A comma-separated list of numbers ("1,2,3"); empty when absent.</summary>
		public long[] Longs(string key)
		{
			string s = Str(key);
			if (string.IsNullOrEmpty(s))
				return new long[0];
			string[] parts = s.Split(',');
			long[] r = new long[parts.Length];
			for (int i = 0; i < parts.Length; i++)
				r[i] = long.Parse(parts[i]);
			return r;
		}
	}
}
