// Stands in for the game server's API: one handler a path. A handler applies what the request asks to the
// player's state and answers the parts of that state it changed, under the names of the client's data
// holders ("user", "quest", "gameinfo", "battle", ...), so the client reads every answer the same way.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using static GameServer.Data;

namespace GameServer
{
	public static partial class Routes
	{
		const int ERR_API_INVALID_SESSION = 1, ERR_API_BAD_CHECKSUM = 7, ERR_ARG_MISMATCH = -4;
		/// <summary>The key WebClient signs `nat` with.</summary>
		const string HmacKey = "YOUR_HMAC_SECRET_KEY";

		/// <summary>Paths answered without a session.</summary>
		static readonly Dictionary<string, Func<Request, JsonObject>> _open = new Dictionary<string, Func<Request, JsonObject>> {
			{ "/world/list", WorldList },
			{ "/session/login", Login },
			{ "/account/trans", TransAccount },
		};
		static readonly Dictionary<string, Func<Request, JsonObject>> _routes = new Dictionary<string, Func<Request, JsonObject>> {
			{ "/user/all", AllData },
			{ "/user/tmp", TmpData },
			{ "/user/flag", UserFlag },
			{ "/user/option", OptionFlag },
			{ "/user/rename", Rename },
			{ "/user/birthday", Birthday },
			{ "/user/progress", Progress },
			{ "/user/incentive", Incentive },
			{ "/tutorial", Tutorial },
			{ "/tutorial/files", TutorialFiles },
			{ "/quest/entry", QuestEntry },
			{ "/quest/result", BattleResult },
			{ "/quest/continue", BattleContinue },
			{ "/raid/entry", RaidEntry },
			{ "/conquest/entry", ConquestEntry },
			{ "/conquest/bravery", BraveryTime },
			{ "/conquest/check", ConquestCheck },
			{ "/conquest/dawn", ConquestDawn },
			{ "/mission/reward", MissionReward },
			{ "/card/party", SetParties },
			{ "/card/lock", CardLock },
			{ "/card/compose", Compose },
			{ "/card/sell", Sell },
			{ "/card/extend", ExtendCardBox },
			{ "/item/use", UseItem },
			{ "/recover/ap", RecoverAP },
			{ "/recover/bp", RecoverBP },
			{ "/recover/cp", RecoverCP },
			{ "/shop/list", ShopList },
			{ "/shop/buy", ShopBuy },
			{ "/stone/list", StoneList },
			{ "/stone/get", StoneGet },
			{ "/present/list", PresentList },
			{ "/present/receive", PresentReceive },
			{ "/gacha/draw", GachaDraw },
			{ "/friend/list", FriendList },
			{ "/friend/offered", FriendOffered },
			{ "/friend/command", FriendCommand },
			{ "/friend/reject", FriendReject },
			{ "/friend/search", FriendSearch },
			{ "/account/info", AccountInfo },
			{ "/account/password", AccountPassword },
			{ "/event/banner", EventBanner },
			{ "/cover/info", CoverInfo },
			{ "/cover/opening", CoverOpening },
			{ "/atom/reward", AtomReward },
			{ "/dev/debug_user/add_card", (r) => DevAdd(r, 0, r.Int("cid")) },
			{ "/dev/debug_user/add_c_reinforce", (r) => DevAdd(r, 1, r.Int("id")) },
			{ "/dev/debug_user/add_w_evolve", (r) => DevAdd(r, 3, r.Int("eid")) },
			{ "/dev/debug_user/add_w_reinforce", (r) => DevAdd(r, 2, r.Int("rfid")) },
			{ "/dev/debug_user/add_w_skill", (r) => DevAdd(r, 9, r.Int("rfid")) },
			{ "/dev/debug_user/add_item", (r) => DevAdd(r, 4, r.Int("item_id"), r.Int("add_cnt")) },
			{ "/dev/debug_user/add_user_exp", DevAddExp },
			{ "/dev/debug/present", DevPresent },
		};

		public static JsonObject Handle(Request req)
		{
			Func<Request, JsonObject> handler;
			bool open = _open.TryGetValue(req.Path, out handler);
			JsonNode master = null;
			if (!open && !_routes.TryGetValue(req.Path, out handler)) {
				if (!req.Path.StartsWith("/master/") || (master = Data.File(req.Path.Substring(1))) == null)
					return null;
			}
			if (req.Post && (req.Nature != req.ExpectedNature || req.Nat != Hmac(req.SignedWithTime + "&")))
				return Res(ERR_API_BAD_CHECKSUM);
			if (!open) {
				req.Player = Data.BySid(req.Sid);
				if (req.Player == null)
					return Res(ERR_API_INVALID_SESSION);
			}
			if (req.Path == "/master/config")	// the client opens cs_url as it is: whole, at this server
				master["environment"]["cs_url"] = Server.BaseUrl + (string)master["environment"]["cs_url"];
			return master != null ? (JsonObject)master : handler(req);
		}

		static string Hmac(string data)
		{
			using (var h = new System.Security.Cryptography.HMACSHA1(System.Text.Encoding.UTF8.GetBytes(HmacKey)))
				return Convert.ToHexString(h.ComputeHash(System.Text.Encoding.UTF8.GetBytes(data))).ToLowerInvariant();
		}

		static JsonObject Res(int res)
		{
			return new JsonObject { ["res"] = res };
		}

		/// <summary>An answer carrying copies of the named parts of the player's state.</summary>
		static JsonObject Part(Request req, params string[] keys)
		{
			var o = new JsonObject();
			foreach (string k in keys)
				o[k] = req.Player[k] == null ? null : req.Player[k].DeepClone();
			return o;
		}

		// ---- session and user ----

		static JsonObject WorldList(Request req)
		{
			JsonObject o = new JsonObject { ["worldArea"] = new JsonObject { ["_worldInfo"] = Data.File("world") } };
			foreach (JsonNode w in (JsonArray)o["worldArea"]["_worldInfo"])
				w["server_addr"] = Server.BaseUrl;
			return o;
		}

		/// <summary>Form: mid (the platform account; the device UUID in `param` when empty).</summary>
		static JsonObject Login(Request req)
		{
			string account = Account(req);
			if (string.IsNullOrEmpty(account))
				return Res(ERR_ARG_MISMATCH);
			string sid;
			req.Player = Data.Login(account, out sid);
			FriendLists(req.Player);
			JsonObject o = AllData(req);
			// DecryptData: the key WebClient unscrambles an answer with when it is not plain JSON (this
			// server sends plain JSON; an answer that is not stays unreadable and takes the error path).
			o["session"] = new JsonObject { ["sid"] = sid, ["uid"] = I(req.Player["uid"]), ["news"] = (string)Data.File("master/config")["news"],
				["DecryptData"] = Convert.ToBase64String(Guid.NewGuid().ToByteArray()) };
			o["version"] = I(Data.File("master/config")["version"]);
			return o;
		}

		static string Account(Request req)
		{
			string account = req.Str("mid");
			if (string.IsNullOrEmpty(account) && req.Str("param") != null)
				account = (string)JsonNode.Parse(req.Str("param"))["Device"]?["UUID"];
			return account;
		}

		/// <summary>Everything the client holds of the player: the answer of a login and of /user/all.</summary>
		static JsonObject AllData(Request req)
		{
			JsonObject o = Part(req, "user", "cover", "raid", "conquest", "missionlist");
			o["quest"] = Quests(req);
			o["gameinfo"] = Data.File("gameinfo");
			o["shop"] = new JsonObject { ["list"] = ShopGoods(req) };
			return o;
		}

		static JsonObject TmpData(Request req)
		{
			JsonObject o = Part(req, "user", "cover");
			o["gameinfo"] = Data.File("gameinfo");
			return o;
		}

		static JsonObject UserFlag(Request req)
		{
			Player(req)["clientFlag"] = I(Player(req)["clientFlag"]) | req.Int("flag");
			return Part(req, "user");
		}

		static JsonObject OptionFlag(Request req)
		{
			Player(req)["optionFlag"] = req.Int("flag");
			return Part(req, "user");
		}

		/// <summary>Form: name, hero.</summary>
		static JsonObject Rename(Request req)
		{
			if (string.IsNullOrWhiteSpace(req.Str("name")))
				return Res(106);	// ERR_USER_INVALID_NAME
			Player(req)["name"] = req.Str("name");
			Player(req)["heroName"] = req.Str("hero") ?? (string)Player(req)["heroName"];
			return Part(req, "user");
		}

		static JsonObject Birthday(Request req)
		{
			Player(req)["birth_year"] = req.Str("year");
			Player(req)["birth_month"] = req.Str("month");
			return Part(req, "user");
		}

		/// <summary>The stories the player has unlocked: the episode lists with what was read.</summary>
		static JsonObject Progress(Request req)
		{
			return new JsonObject { ["episode"] = Data.File("master/book") };
		}

		/// <summary>Query: type. A present for the incentive of that type (once: the client sets the flag).</summary>
		static JsonObject Incentive(Request req)
		{
			JsonNode gift = Data.File("incentive")[req.Str("type") ?? ""];
			if (gift == null)
				return Res(ERR_ARG_MISMATCH);
			AddPresent(req.Player, (string)gift["title"], (string)gift["text"], I(gift["type"]), I(gift["id"]), I(gift["val"]));
			return Part(req, "user");
		}

		/// <summary>
		/// Query: tid (the step finished), form: name and hero on the naming step. The player goes on to the
		/// step after it; a step already passed (sent again) changes nothing.
		/// </summary>
		static JsonObject Tutorial(Request req)
		{
			if (req.Int("tid") < I(Player(req)["tutorial"]))
				return Part(req, "user");
			Player(req)["tutorial"] = req.Int("tid") + 1;
			if (req.Str("name") != null) {
				Player(req)["name"] = req.Str("name");
				Player(req)["heroName"] = req.Str("hero");
			}
			return Part(req, "user");
		}

		/// <summary>The tutorial's steps that end with a won battle (TutorialManager.TutorialStep).</summary>
		static readonly int[] TutorialBattles = { 3, 4, 6, 8, 10, 13, 15, 17, 18 };
		/// <summary>Those of them that fight a route (RouteBattle_1 to _3); the others fight a main quest.</summary>
		static readonly int[] TutorialRouteBattles = { 6, 17, 18 };

		static bool InTutorial(Request req)
		{
			int step = I(Player(req)["tutorial"]);
			return step >= 0 && step <= 20;
		}

		static JsonObject TutorialFiles(Request req)
		{
			return new JsonObject { ["files"] = Data.File("master/filelist")["tutorial"].DeepClone() };
		}
	}
}
