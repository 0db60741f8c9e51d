// Stands in for the game server's data store: the master-data and sample files under Data/ (read once),
// and each player's state in memory, found by account at login and by session id afterwards.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json.Nodes;

namespace GameServer
{
	public static class Data
	{
		static readonly Dictionary<string, JsonNode> _files = new Dictionary<string, JsonNode>();
		static readonly Dictionary<string, JsonObject> _byAccount = new Dictionary<string, JsonObject>();
		static readonly Dictionary<string, JsonObject> _bySid = new Dictionary<string, JsonObject>();
		static readonly List<JsonObject> _players = new List<JsonObject>();
		static int _nextUid = 100001;

		/// <summary>A number of the state, whether parsed or set here (0 for none).</summary>
		public static int I(JsonNode n)
		{
			return n == null ? 0 : int.Parse(n.ToJsonString());
		}

		public static long L(JsonNode n)
		{
			return n == null ? 0 : long.Parse(n.ToJsonString());
		}

		public static string Folder = Path.Combine(AppContext.BaseDirectory, "Data");

		/// <summary>A fresh copy of Data/name.json, or null when there is no such file.</summary>
		public static JsonNode File(string name)
		{
			JsonNode node;
			if (!_files.TryGetValue(name, out node)) {
				string path = Path.Combine(Folder, name + ".json");
				node = System.IO.File.Exists(path) ? JsonNode.Parse(System.IO.File.ReadAllText(path)) : null;
				_files[name] = node;
			}
			return node == null ? null : node.DeepClone();
		}

		/// <summary>Data/name.json itself, to read only.</summary>
		public static JsonNode Master(string name)
		{
			File(name);
			return _files[name];
		}

		/// <summary>The master rows of one list in a master file, e.g. Rows("master/item", "itemlist").</summary>
		public static JsonArray Rows(string file, string list)
		{
			return (JsonArray)File(file)[list].DeepClone();
		}

		public static JsonObject Row(string file, string list, string key, long id)
		{
			foreach (JsonNode row in Rows(file, list))
				if (L(row[key]) == id)
					return (JsonObject)row;
			return null;
		}

		/// <summary>Finds or creates the player of an account and gives it a new session id.</summary>
		public static JsonObject Login(string account, out string sid)
		{
			JsonObject p;
			if (!_byAccount.TryGetValue(account, out p)) {
				p = (JsonObject)File("player");
				int uid = _nextUid++;
				p["uid"] = uid;
				JsonNode pl = p["user"]["player"];
				pl["open_id"] = uid.ToString();
				var item = new JsonArray();
				for (int i = 0; i < 1013; i++)
					item.Add(0);
				foreach (var kv in (JsonObject)p["items"])
					item[int.Parse(kv.Key)] = I(kv.Value);
				pl["item"] = item;
				p.Remove("items");
				_byAccount[account] = p;
				_players.Add(p);
			}
			foreach (var kv in new List<KeyValuePair<string, JsonObject>>(_bySid))
				if (kv.Value == p)
					_bySid.Remove(kv.Key);
			sid = Guid.NewGuid().ToString("N");
			_bySid[sid] = p;
			return p;
		}

		public static JsonObject BySid(string sid)
		{
			JsonObject p;
			return sid != null && _bySid.TryGetValue(sid, out p) ? p : null;
		}

		/// <summary>From now on the account logs in to that player (account transfer).</summary>
		public static void Link(string account, JsonObject p)
		{
			_byAccount[account] = p;
		}

		public static JsonObject ByUid(long uid)
		{
			foreach (JsonObject p in _players)
				if (L(p["uid"]) == uid)
					return p;
			return null;
		}

		public static IEnumerable<JsonObject> Players
		{
			get { return _players; }
		}
	}
}
