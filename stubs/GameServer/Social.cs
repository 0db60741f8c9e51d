// Stands in for the game server's social and service paths: presents, friends (the other players in
// memory and the sample users of Data/users.json), account transfer, events, invitation codes and the
// /dev/ debug paths.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using static GameServer.Data;

namespace GameServer
{
	public static partial class Routes
	{
		// ---- presents ----

		static void AddPresent(JsonObject player, string title, string text, int kind, int id, int val)
		{
			JsonObject pl = (JsonObject)player["user"]["player"];
			long idx = L(player["presentIdx"]) + 1;
			player["presentIdx"] = idx;
			((JsonArray)pl["presentList"]).Add(new JsonObject {
				["idx"] = idx, ["title"] = title, ["text"] = text, ["name"] = Kinds[kind],
				["data"] = new JsonObject { ["type"] = kind, ["id"] = id, ["val"] = val },
			});
			pl["presentCnt"] = ((JsonArray)pl["presentList"]).Count;
		}

		static JsonObject PresentList(Request req)
		{
			return Part(req, "user");
		}

		/// <summary>Form: idx (present idx list). Each present moves to the player (a card at the level its data.lv gives, else 1); cards only while the card box has room.</summary>
		static JsonObject PresentReceive(Request req)
		{
			JsonObject pl = Player(req);
			JsonArray list = (JsonArray)pl["presentList"];
			int cardsBefore = ((JsonArray)pl["card"]).Count;
			foreach (long idx in req.Longs("idx")) {
				JsonNode present = null;
				foreach (JsonNode p in list)
					if (L(p["idx"]) == idx)
						present = p;
				if (present == null)
					return Res(801);	// ERR_PRESENT_NON_EXIST
				int kind = I(present["data"]["type"]);
				if (CardTypes[kind] >= 0 && ((JsonArray)pl["card"]).Count >= I(pl["cardMax"]))
					return Res(108);	// ERR_USER_OVER_CARD_MAX_LIMIT
				JsonArray cards = (JsonArray)pl["card"];
				int before = cards.Count;
				Give(req.Player, kind, I(present["data"]["id"]), I(present["data"]["val"]));
				for (int i = before; i < cards.Count && present["data"]["lv"] != null; i++)
					cards[i]["lv"] = I(present["data"]["lv"]);	// a card present of a level of its own
				list.Remove(present);
			}
			pl["presentCnt"] = list.Count;
			JsonObject o = Part(req, "user", "cover");
			o["cards"] = CardsFrom(pl, cardsBefore);
			return o;
		}

		// ---- friends ----

		/// <summary>How another player (or a sample user) shows in a friend list.</summary>
		static JsonObject FriendInfo(long uid, bool isFriend)
		{
			JsonObject other = Data.ByUid(uid);
			if (other != null) {
				JsonObject pl = (JsonObject)other["user"]["player"];
				JsonArray cards = (JsonArray)pl["card"];
				return new JsonObject {
					["uid"] = uid, ["lv"] = pl["lv"].DeepClone(), ["name"] = pl["name"]?.DeepClone(), ["comment"] = pl["comment"]?.DeepClone(),
					["lasttime"] = Now, ["card"] = cards.Count > 0 ? cards[0].DeepClone() : null, ["isFriend"] = isFriend,
					["friendNum"] = ((JsonArray)other["friends"]).Count, ["friendMax"] = pl["friendMax"].DeepClone(),
				};
			}
			foreach (JsonNode u in (JsonArray)Data.File("users"))
				if (L(u["uid"]) == uid) {
					u["isFriend"] = isFriend;
					JsonObject o = (JsonObject)u.DeepClone();
					o["lasttime"] = Now - I(u["lasttime"]);	// the file holds how many seconds ago the user played
					return o;
				}
			return null;
		}

		/// <summary>Rebuilds the friend and request lists of the player's user part from its uid lists.</summary>
		static void FriendLists(JsonObject player)
		{
			JsonObject user = (JsonObject)player["user"];
			var friends = new JsonArray();
			foreach (JsonNode uid in (JsonArray)player["friends"])
				friends.Add(FriendInfo(L(uid), true));
			var offered = new JsonArray();
			foreach (JsonNode uid in (JsonArray)player["offers"])
				offered.Add(FriendInfo(L(uid), false));
			user["friendList"] = friends;
			user["offeredList"] = offered;
			user["offereds"] = offered.Count;
			user["offeredCount"] = new JsonObject { ["cnt"] = offered.Count, ["validtime"] = 0 };
			user["player"]["friendCnt"] = friends.Count;
		}

		static bool Has(JsonNode list, long uid)
		{
			foreach (JsonNode u in (JsonArray)list)
				if (L(u) == uid)
					return true;
			return false;
		}

		static void Drop(JsonNode list, long uid)
		{
			JsonArray a = (JsonArray)list;
			for (int i = a.Count - 1; i >= 0; i--)
				if (L(a[i]) == uid)
					a.RemoveAt(i);
		}

		static JsonObject FriendList(Request req)
		{
			FriendLists(req.Player);
			return Part(req, "user");
		}

		static JsonObject FriendOffered(Request req)
		{
			return FriendList(req);
		}

		/// <summary>Query: op (FRIEND_OPERATION: accept, release, offer, remove offer), uid.</summary>
		static JsonObject FriendCommand(Request req)
		{
			long uid = req.Int("uid");
			JsonObject me = req.Player, other = Data.ByUid(uid);
			long myUid = L(me["uid"]);
			if (FriendInfo(uid, false) == null)
				return Res(401);	// ERR_FRIEND_NON_EXIST_REQUEST_UID
			switch (req.Int("op")) {
			case 0:	// ACCEPT
				if (!Has(me["offers"], uid))
					return Res(405);	// ERR_FRIEND_NOT_OFFERED
				Drop(me["offers"], uid);
				((JsonArray)me["friends"]).Add(uid);
				if (other != null && !Has(other["friends"], myUid))
					((JsonArray)other["friends"]).Add(myUid);
				break;
			case 1:	// RELEASE
				Drop(me["friends"], uid);
				if (other != null)
					Drop(other["friends"], myUid);
				break;
			case 2:	// OFFER
				if (uid == myUid)
					return Res(403);	// ERR_FRIEND_OFFER_OWN_ID
				if (Has(me["friends"], uid))
					return Res(404);	// ERR_FRIEND_OFFER_TO_FRIEND
				if (other != null && !Has(other["offers"], myUid))
					((JsonArray)other["offers"]).Add(myUid);
				break;
			default:	// REMOVE_OFFER
				Drop(me["offers"], uid);
				break;
			}
			FriendLists(me);
			if (other != null)
				FriendLists(other);
			return Part(req, "user");
		}

		/// <summary>Form: uids (list). Turns those requests down.</summary>
		static JsonObject FriendReject(Request req)
		{
			foreach (long uid in req.Longs("uids"))
				Drop(req.Player["offers"], uid);
			return FriendList(req);
		}

		/// <summary>Query: id (the open id shown as the player's ID). Answers the user found as "friend".</summary>
		static JsonObject FriendSearch(Request req)
		{
			string id = (req.Str("id") ?? "").Replace(",", "").Replace("ID:", "").Trim();
			foreach (JsonObject p in Data.Players)
				if ((string)p["user"]["player"]["open_id"] == id && p != req.Player)
					return new JsonObject { ["friend"] = FriendInfo(L(p["uid"]), Has(req.Player["friends"], L(p["uid"]))) };
			foreach (JsonNode u in (JsonArray)Data.File("users"))
				if ((string)u["open_id"] == id)
					return new JsonObject { ["friend"] = FriendInfo(L(u["uid"]), Has(req.Player["friends"], L(u["uid"]))) };
			return Res(406);	// ERR_FRIEND_NOT_FOUND_OPEN_ID
		}

		// ---- account transfer ----

		/// <summary>The player's transfer id (given the first time).</summary>
		static JsonObject AccountInfo(Request req)
		{
			JsonObject user = (JsonObject)req.Player["user"];
			if (user["account"] == null)
				user["account"] = new JsonObject { ["account"] = "T" + L(req.Player["uid"]), ["pass_validtime"] = 0 };
			return Part(req, "user");
		}

		/// <summary>Form: pass (4 to 16 letters or digits). Valid for a week.</summary>
		static JsonObject AccountPassword(Request req)
		{
			string pass = req.Str("pass") ?? "";
			if (pass.Length < 4 || pass.Length > 16)
				return Res(111);	// ERR_USER_CANNOT_REGIST_PASSWORD
			AccountInfo(req);
			req.Player["password"] = pass;
			req.Player["user"]["account"]["pass_validtime"] = Now + 7 * 24 * 3600;
			return Part(req, "user");
		}

		/// <summary>Form: id, pass, mid. The account `mid` logs in to the player of that transfer id from now on.</summary>
		static JsonObject TransAccount(Request req)
		{
			foreach (JsonObject p in Data.Players) {
				JsonNode acc = p["user"]["account"];
				if (acc == null || (string)acc["account"] != req.Str("id"))
					continue;
				if ((string)p["password"] != req.Str("pass"))
					return Res(112);	// ERR_USER_INVALID_PASSWORD
				if (I(acc["pass_validtime"]) < Now)
					return Res(115);	// ERR_USER_EXPIRED_PASSWORD
				string account = Account(req);
				if (string.IsNullOrEmpty(account))
					return Res(ERR_ARG_MISMATCH);
				Data.Link(account, p);
				p["password"] = null;
				acc["pass_validtime"] = 0;
				return new JsonObject();
			}
			return Res(114);	// ERR_USER_NON_EXIST_ACCOUNT
		}

		// ---- events ----

		static JsonObject EventBanner(Request req)
		{
			return new JsonObject { ["gameinfo"] = new JsonObject { ["banner"] = Data.File("gameinfo")["banner"].DeepClone() } };
		}

		static JsonObject CoverInfo(Request req)
		{
			return Part(req, "cover");
		}

		/// <summary>
		/// The cover event's opening story; once asked for, the player's cover point starts at 0 and the
		/// event opens with a fever of 30 minutes.
		/// </summary>
		static JsonObject CoverOpening(Request req)
		{
			if (I(req.Player["cover"]["point"]) < 0) {
				req.Player["cover"]["point"] = 0;
				req.Player["cover"]["fever"] = new JsonObject { ["type"] = 1, ["end"] = Server.Now + 30 * 60, ["text"] = "" };
			}
			JsonObject o = Part(req, "cover");
			o["drama"] = Data.File("gameinfo")["cover_opening"].DeepClone();
			return o;
		}

		/// <summary>Query: code (an invitation code). Its reward goes to the presents once; answers the message.</summary>
		static JsonObject AtomReward(Request req)
		{
			JsonNode code = Data.Master("atom")[req.Str("code") ?? ""];
			if (code == null)
				return Res(1504);	// ERR_ATOM_NON_EXIST_CODE
			if (Has(req.Player["atom"], L(code["no"])))
				return Res(1502);	// ERR_ATOM_USED_CODE
			((JsonArray)req.Player["atom"]).Add(L(code["no"]));
			AddPresent(req.Player, (string)code["msg"], (string)code["msg"], I(code["type"]), I(code["id"]), I(code["val"]));
			JsonObject o = Part(req, "user");
			o["msg"] = (string)code["msg"];
			return o;
		}

		// ---- /dev/ ----

		static JsonObject DevAdd(Request req, int kind, int id, int val = 1)
		{
			if (id <= 0 || val <= 0)
				return Res(ERR_ARG_MISMATCH);
			Give(req.Player, kind, id, val);
			return Part(req, "user");
		}

		static JsonObject DevAddExp(Request req)
		{
			AddExp(Player(req), Math.Max(0, req.Int("add_val")));
			return Part(req, "user");
		}

		/// <summary>Query: title, text, present[n][type] (TreasureKind name), present[n][id], present[n][val].</summary>
		static JsonObject DevPresent(Request req)
		{
			for (int n = 0; req.Str("present[" + n + "][type]") != null; n++) {
				int kind = Array.IndexOf(Kinds, req.Str("present[" + n + "][type]"));
				if (kind < 0)
					return Res(ERR_ARG_MISMATCH);
				AddPresent(req.Player, req.Str("title"), req.Str("text"), kind, req.Int("present[" + n + "][id]"), req.Int("present[" + n + "][val]"));
			}
			return Part(req, "user");
		}
	}
}
