// Stands in for the game server's play paths: quest, raid and conquest entries and results, parties and
// cards, items and recovery, the shop. Each applies what the request asks to the player and no more; the
// gauges (AP, soul, courage) are refill times, as the client reads them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using static GameServer.Data;

namespace GameServer
{
	public static partial class Routes
	{
		const int STONE = 5, ITEM = 4, GOLD = 8, USE_STONE = 0, MONEY = 10;
		static readonly string[] Kinds = { "card", "chara_rf", "weapon_rf", "weapon_ev", "item", "stone", "event_point", "chara_lb", "gold", "weapon_sk" };
		/// <summary>Card type of each treasure kind that is a card (TreasureKind to CardType), -1 otherwise.</summary>
		static readonly int[] CardTypes = { 0, 3, 2, 1, -1, -1, -1, 4, -1, 5 };

		static int Or(JsonNode n, int def)
		{
			return n == null ? def : I(n);
		}

		static JsonObject Player(Request req)
		{
			return (JsonObject)req.Player["user"]["player"];
		}

		static int Config(string key)
		{
			return I(Data.Master("master/config")["config"][key]);
		}

		static int Now
		{
			get { return Server.Now; }
		}

		/// <summary>A gauge as the client computes it: full unless its refill time is ahead.</summary>
		static int Gauge(JsonObject o, string refill, int max, int recover)
		{
			int fill = I(o[refill]) - Now;
			if (fill <= 0)
				return max;
			return max - fill / recover - (fill % recover != 0 ? 1 : 0);
		}

		static void Spend(JsonObject o, string refill, int amount, int recover)
		{
			o[refill] = Math.Max(I(o[refill]), Now) + amount * recover;
		}

		static int Item(JsonObject pl, int id)
		{
			return I(pl["item"][id]);
		}

		static void AddItem(JsonObject pl, int id, int n)
		{
			pl["item"][id] = Item(pl, id) + n;
		}

		/// <summary>Takes stones or an item; false when the player has too few.</summary>
		static bool Pay(JsonObject pl, int useType, int itemId, int num)
		{
			if (useType == USE_STONE) {
				if (I(pl["soulStone"]) < num)
					return false;
				pl["soulStone"] = I(pl["soulStone"]) - num;
				return true;
			}
			if (itemId <= 0 || itemId >= 1013 || Item(pl, itemId) < num)
				return false;
			AddItem(pl, itemId, -num);
			return true;
		}

		/// <summary>
		/// A new card of the player from its master row: a character (cards.json chara rows) or a material;
		/// is_new when the player held no card of it.
		/// </summary>
		static JsonObject NewCard(JsonObject pl, int type, int id)
		{
			long idx = L(pl["cardIdx"]) + 1;
			pl["cardIdx"] = idx;
			bool isNew = true;
			foreach (JsonNode c in (JsonArray)pl["card"])
				if (I(c["ID"]) == id && I(c["type"]) == type)
					isNew = false;
			var card = new JsonObject { ["idx"] = idx, ["ID"] = id, ["type"] = type, ["lv"] = 1, ["is_new"] = isNew };
			JsonObject row = type == 0 ? Data.Row("master/chara", "charainfo", "cid", id) : null;
			if (row != null) {
				card["rarity"] = row["rarity"]?.DeepClone();
				card["maxlv_now"] = row["maxlv"]?.DeepClone();
				card["ATK"] = row["iniap"]?.DeepClone();
				card["HP"] = row["inihp"]?.DeepClone();
				card["skillid"] = row["skillid"]?.DeepClone();
				card["weaponid"] = row["weaponid"]?.DeepClone();
				card["weaponlv"] = 1;
				card["next_exp"] = 100;
			}
			((JsonArray)pl["card"]).Add(card);
			return card;
		}

		static JsonObject FindCard(JsonObject pl, long idx)
		{
			foreach (JsonNode c in (JsonArray)pl["card"])
				if (L(c["idx"]) == idx)
					return (JsonObject)c;
			return null;
		}

		/// <summary>Hands the player a treasure of a kind (TreasureKind order): cards, items, stones or gold.</summary>
		static void Give(JsonObject player, int kind, int id, int val)
		{
			JsonObject pl = (JsonObject)player["user"]["player"];
			if (kind >= 0 && kind < CardTypes.Length && CardTypes[kind] >= 0) {
				for (int i = 0; i < Math.Max(val, 1); i++)
					NewCard(pl, CardTypes[kind], id);
			}
			else if (kind == ITEM)
				AddItem(pl, id, val);
			else if (kind == GOLD)
				AddItem(pl, MONEY, val);
			else if (kind == STONE)
				pl["soulStone"] = I(pl["soulStone"]) + val;
			else
				player["cover"]["point"] = Math.Max(0, I(player["cover"]["point"])) + val;
		}

		// ---- quests ----

		static bool Cleared(Request req, int qid)
		{
			foreach (JsonNode id in (JsonArray)req.Player["clear"])
				if (I(id) == qid)
					return true;
			return false;
		}

		/// <summary>A quest is open when the quest it needs (its `need`, 0: none) is cleared.</summary>
		static bool IsOpen(Request req, JsonNode q)
		{
			int need = q["need"] == null ? 0 : I(q["need"]);
			return need == 0 || Cleared(req, need);
		}

		/// <summary>The player's quests: every digest with the stage reached (its first-clear reward only while it is due), the open ones, the next story quest and the next route quest.</summary>
		static JsonObject Quests(Request req)
		{
			JsonArray digest = Data.Rows("master/quest", "digest");
			var current = new JsonArray();
			int nextMain = 0, nextRoute = 0;
			foreach (JsonNode q in digest) {
				int id = I(q["quest_id"]);
				bool cleared = Cleared(req, id);
				q["stepCurrent"] = cleared ? 1 : -1;
				if (cleared)
					((JsonObject)q).Remove("reward");
				if (!IsOpen(req, q))
					continue;
				current.Add(new JsonObject { ["id"] = id, ["start"] = q["start"]?.DeepClone() ?? 0, ["end"] = q["end"]?.DeepClone() ?? 0 });
				if (nextMain == 0 && I(q["type"]) == 2 && !cleared)
					nextMain = id;
				if (nextRoute == 0 && I(q["kind"]) == 1 && !cleared)
					nextRoute = id;
			}
			return new JsonObject { ["digest"] = digest, ["current"] = current, ["next_main"] = nextMain, ["next_route"] = nextRoute };
		}

		/// <summary>
		/// The answer of an entry: the battle (mode, id, field, party, story, rule) and its enemy waves
		/// (Data/eneset.json, by the row's eneset_id).
		/// </summary>
		static JsonObject Entry(Request req, int mode, int id, JsonNode row)
		{
			req.Player["entry"] = new JsonObject { ["mode"] = mode, ["id"] = id };
			JsonObject o = Part(req, "user");
			o["battle"] = new JsonObject {
				["mode"] = mode, ["id"] = id, ["bg"] = (row["bg_list"]?[0] ?? row["bg"])?.DeepClone() ?? 0, ["partyIdx"] = req.Int("party"),
				["drama"] = row["drama"]?.DeepClone(), ["rule"] = row["rule"]?.DeepClone(),
			};
			o["eneset"] = new JsonObject { ["id"] = I(row["eneset_id"]), ["list"] = Data.File("eneset")[I(row["eneset_id"]).ToString()]?.DeepClone() ?? new JsonArray() };
			return o;
		}

		/// <summary>Query: type, qid, hid (helper uid, -1: none), party. Spends the quest's AP (none in the tutorial).</summary>
		static JsonObject QuestEntry(Request req)
		{
			JsonObject q = Data.Row("master/quest", "digest", "quest_id", req.Int("qid"));
			if (q == null)
				return Res(-501);	// FATAL_QUEST_INVALID_MST_DATA
			if (!IsOpen(req, q))
				return Res(501);	// ERR_QUEST_NOT_ARRIVAL
			JsonObject pl = Player(req);
			int cost = InTutorial(req) ? 0 : (int)(I(q["stamina"]) * ApBonus(I(q["quest_id"])));
			if (Gauge(pl, "stmRefillTime", I(pl["staminaMax"]), Config("stamina_recover")) < cost)
				return Res(103);	// ERR_USER_NOT_ENOUGH_STAMINA
			Spend(pl, "stmRefillTime", cost, Config("stamina_recover"));
			return Entry(req, 0, I(q["quest_id"]), q);
		}

		/// <summary>The AP rate of a quest: the product of the running ap_bonus campaigns (master/various) that name it, as the client counts it.</summary>
		static float ApBonus(int qid)
		{
			float rate = 1f;
			foreach (JsonNode b in (JsonArray)Data.Master("master/various")["ap_bonus"])
				if (((JsonArray)b["quest"]).Any(x => I(x) == qid) && (I(b["start"]) <= 0 || I(b["start"]) <= Now) && (I(b["end"]) <= 0 || Now < I(b["end"])))
					rate *= (float)b["rate"].GetValue<double>();
			return rate;
		}

		/// <summary>Query: boss, soul (1-3), hid, party. Spends the soul.</summary>
		static JsonObject RaidEntry(Request req)
		{
			JsonObject boss = Data.Row("raid", "list", "boss_id", req.Int("boss"));
			if (boss == null)
				return Res(601);	// ERR_RAID_NON_EXIST_BOSS_ID
			JsonObject pl = Player(req);
			int soul = Math.Max(1, req.Int("soul"));
			if (Gauge(pl, "pwrRefillTime", I(pl["powerMax"]), Config("power_recover")) < soul)
				return Res(104);	// ERR_USER_NOT_ENOUGH_POWER
			Spend(pl, "pwrRefillTime", soul, Config("power_recover"));
			req.Player["raid"]["usingSoul"] = soul;
			JsonObject o = Entry(req, 1, I(boss["boss_id"]), boss);
			o["raid"] = req.Player["raid"].DeepClone();
			return o;
		}

		/// <summary>Query: sid (subjugation), base, party, hid, full (1: full attack, costs courage), bravery.</summary>
		static JsonObject ConquestEntry(Request req)
		{
			JsonObject c = (JsonObject)req.Player["conquest"];
			JsonObject baseRow = null;
			foreach (JsonNode p in (JsonArray)c["param"])
				if (I(p["base_id"]) == req.Int("base"))
					baseRow = (JsonObject)p;
			if (baseRow == null)
				return Res(1903);	// ERR_SUBJUGATION_NON_EXIST_BASE
			JsonObject data = (JsonObject)c["data"];
			if (req.Int("full") == 1 && I(data["bravery_end"]) <= Now) {
				int max = I(Data.Master("gameinfo")["subjugation"][0]["cmdMax"]), recover = I(Data.Master("gameinfo")["subjugation"][0]["recovery_time"]);
				if (Gauge(data, "cmdRefillTime", max, recover) < 1)
					return Res(1916);	// ERR_SUBJUGATION_NOT_ENOUGH_CP
				Spend(data, "cmdRefillTime", 1, recover);
			}
			baseRow["deck_id"] = req.Int("party");
			// The battle's rule: a full attack fights with the event's boosts.
			JsonNode boost = Data.Master("gameinfo")["subjugation"][0]["full_atk_params"];
			bool full = req.Int("full") == 1;
			baseRow["rule"] = new JsonObject { ["atk_up"] = full ? boost["atk_up"].DeepClone() : 1, ["hp_up"] = full ? boost["hp_up"].DeepClone() : 1, ["strength"] = 1.0 };
			if (!(bool)data["trying"]) {
				// An expedition starts at the furthest one not yet reached.
				data["trying"] = true;
				data["expedition_cnt"] = Math.Min(I(data["reached_expedition_cnt"]) + 1, I(c["expendition"][0]["last_expedition_cnt"]));
			}
			JsonObject o = Entry(req, 2, req.Int("base"), baseRow);
			o["conquest"] = req.Player["conquest"].DeepClone();
			return o;
		}

		/// <summary>
		/// Query: result (BattleResult), mission (one flag a mission, comma list), continue (continues used). A win of a quest
		/// pays its gold and exp, marks it cleared, gives the first-clear reward and the treasures.
		/// </summary>
		static JsonObject BattleResult(Request req)
		{
			JsonObject entry = (JsonObject)req.Player["entry"];
			if (entry == null)
				return Res(-401);	// FATAL_BATTLE_NON_EXIST_BATTLE
			req.Player["entry"] = null;
			JsonObject pl = Player(req);
			var earning = new JsonObject { ["prevLv"] = I(pl["lv"]), ["prevExpRate"] = ExpRate(pl), ["prevMoney"] = Item(pl, MONEY), ["treasure"] = new JsonArray(), ["card"] = new JsonArray(),
				["bonus"] = new JsonObject { ["t"] = false, ["d"] = false, ["s"] = false }, ["bonus_gold"] = 0 };
			int cardsBefore = ((JsonArray)pl["card"]).Count;
			if (req.Int("result") == 1 && I(entry["mode"]) == 0) {
				JsonObject q = Data.Row("master/quest", "digest", "quest_id", I(entry["id"]));
				if (!Cleared(req, I(entry["id"]))) {
					((JsonArray)req.Player["clear"]).Add(I(entry["id"]));
					if (q["reward"] != null)
						GiveDetail(req.Player, q["reward"], earning);
				}
				PayWin(req, pl, q, earning);
				// A tutorial battle step goes on with its own battle: a route quest at a route battle step, else a main quest of a place.
				int step = I(pl["tutorial"]);
				bool route = Array.IndexOf(TutorialRouteBattles, step) >= 0;
				if (Array.IndexOf(TutorialBattles, step) >= 0 && (route ? I(q["kind"]) == 1 : I(q["type"]) == 2 && I(q["kind"]) == 0))
					pl["tutorial"] = step + 1;
			}
			if (req.Int("result") == 1 && I(entry["mode"]) == 0)
				CountMissions(req, I(entry["id"]));
			if (req.Int("result") == 1 && I(entry["mode"]) == 1) {
				// A won raid pays its boss's gold, exp and treasures (Data/raid.json), as a quest does.
				PayWin(req, pl, Data.Row("raid", "list", "boss_id", I(entry["id"])), earning);
			}
			bool expedition = I(entry["mode"]) == 2 && ConquestResult(req, I(entry["id"]), req.Int("result") == 1);
			JsonArray cards = (JsonArray)pl["card"];
			for (int i = cardsBefore; i < cards.Count; i++)
				((JsonArray)earning["card"]).Add(cards[i].DeepClone());
			earning["nowLv"] = I(pl["lv"]);
			earning["nowExpRate"] = ExpRate(pl);
			earning["expToNext"] = I(pl["next_exp"]) - I(pl["exp"]);
			earning["nowMoney"] = Item(pl, MONEY);
			JsonObject o = Part(req, "user", "cover", "missionlist");
			o["quest"] = Quests(req);
			o["battle"] = new JsonObject { ["earning"] = earning };
			if (I(entry["mode"]) == 2) {
				o["conquest"] = req.Player["conquest"].DeepClone();
				if (expedition)
					o["conquest"]["expedition"] = new JsonObject { ["point"] = ((JsonArray)req.Player["conquest"]["param"]).Count, ["total"] = I(req.Player["conquest"]["data"]["reached_expedition_cnt"]) };
			}
			return o;
		}

		/// <summary>
		/// The stronghold fought: a win smashes it, a loss leaves it a wave further on. When every stronghold
		/// is smashed the expedition ends (true): it counts as reached, its first-clear reward is given once
		/// (reward_item), and the strongholds stand again for the next one.
		/// </summary>
		static bool ConquestResult(Request req, int baseId, bool win)
		{
			JsonObject c = (JsonObject)req.Player["conquest"], data = (JsonObject)c["data"];
			bool all = true;
			foreach (JsonNode p in (JsonArray)c["param"]) {
				if (I(p["base_id"]) == baseId) {
					p["status"] = win ? 1 : I(p["status"]);
					p["wave"] = win ? I(p["max_wave"]) : Math.Min(I(p["wave"]) + 1, I(p["max_wave"]));
					p["turn"] = I(p["turn"]) + 1;
				}
				all &= I(p["status"]) == 1;
			}
			c["reward_item"] = new JsonArray();
			if (!all)
				return false;
			int cnt = I(data["expedition_cnt"]);
			if (cnt > I(data["reached_expedition_cnt"])) {
				data["reached_expedition_cnt"] = cnt;
				foreach (JsonNode r in (JsonArray)c["expendition"][0]["first_clear_reward"])
					if (I(r["expedition_cnt"]) == cnt)
						foreach (JsonNode d in (JsonArray)r["reward"]) {
							Give(req.Player, I(d["type"]), I(d["id"]), I(d["val"]));
							((JsonArray)c["reward_item"]).Add(d.DeepClone());
						}
			}
			data["trying"] = false;
			foreach (JsonNode p in (JsonArray)c["param"]) {
				p["status"] = 0;
				p["wave"] = 0;
				p["deck_id"] = -1;
			}
			return true;
		}

		/// <summary>A won quest counts for the missions that name it and for every repeat mission.</summary>
		static void CountMissions(Request req, int questId)
		{
			JsonObject m = (JsonObject)req.Player["missionlist"];
			foreach (string list in new[] { "normal", "events", "repeat" })
				foreach (JsonNode d in (JsonArray)m[list])
					if (list == "repeat" || ((JsonArray)d["quest_id"]).Any(q => I(q) == questId))
						d["cur_num"] = Math.Min(I(d["cur_num"]) + 1, I(d["max_num"]));
		}

		/// <summary>Query: id, type (0 normal, 1 event, 2 repeat). A mission whose goal is reached hands over its reward and leaves the list.</summary>
		static JsonObject MissionReward(Request req)
		{
			JsonArray list = (JsonArray)req.Player["missionlist"][new[] { "normal", "events", "repeat" }[Math.Clamp(req.Int("type"), 0, 2)]];
			foreach (JsonNode d in list) {
				if (I(d["id"]) != req.Int("id"))
					continue;
				if (I(d["cur_num"]) < I(d["max_num"]))
					return Res(1710);	// ERR_MISSION_INVALID_STATUS
				Give(req.Player, I(d["reward"]["type"]), I(d["reward"]["id"]), I(d["reward"]["val"]));
				list.Remove(d);
				return Part(req, "user", "missionlist");
			}
			return Res(1708);	// ERR_MISSION_USER_DATA_NONE
		}

		/// <summary>A won battle's pay, by its quest's or raid boss's row: the gold, the exp (none when the row names none), the treasures.</summary>
		static void PayWin(Request req, JsonObject pl, JsonNode row, JsonObject earning)
		{
			int gold = row["gold"] == null ? 0 : I(row["gold"]), exp = row["exp"] == null ? 0 : I(row["exp"]);
			AddItem(pl, MONEY, gold);
			AddExp(pl, exp);
			earning["gold"] = gold;
			earning["exp"] = exp;
			if (row["eneset_treasure"] is JsonArray treasures)
				foreach (JsonNode t in treasures)
					GiveDetail(req.Player, t, earning);
		}

		static void GiveDetail(JsonObject player, JsonNode d, JsonObject earning)
		{
			Give(player, I(d["type"]), I(d["id"]), I(d["val"]));
			((JsonArray)earning["treasure"]).Add(d.DeepClone());
		}

		/// <summary>The part of the player's level done (0-1); a level takes 100 x lv exp, as AddExp counts.</summary>
		static float ExpRate(JsonObject pl)
		{
			int span = 100 * I(pl["lv"]);
			return 1f - (float)(I(pl["next_exp"]) - I(pl["exp"])) / span;
		}

		static void AddExp(JsonObject pl, int exp)
		{
			pl["exp"] = I(pl["exp"]) + exp;
			while (I(pl["exp"]) >= I(pl["next_exp"])) {
				pl["lv"] = I(pl["lv"]) + 1;
				pl["next_exp"] = I(pl["next_exp"]) + 100 * I(pl["lv"]);
			}
			pl["disp_exp"] = 100 * I(pl["lv"]) - (I(pl["next_exp"]) - I(pl["exp"]));	// the exp within the level
		}

		/// <summary>Query: qid, raid, mode (ITEMUSE_TYPE: a stone, else a revival item). The battle goes on.</summary>
		static JsonObject BattleContinue(Request req)
		{
			if (req.Player["entry"] == null)
				return Res(-401);
			if (!Pay(Player(req), req.Int("mode"), req.Int("item", 3), 1))
				return Res(req.Int("mode") == USE_STONE ? 1001 : 703);	// ERR_STONE_NOT_ENOUGH, ERR_ITEM_LACK
			return Part(req, "user");
		}

		/// <summary>Starts the bravery time of the conquest event (costs a golden flute, item 19).</summary>
		static JsonObject BraveryTime(Request req)
		{
			if (!Pay(Player(req), 1, 19, 1))
				return Res(703);	// ERR_ITEM_LACK
			req.Player["conquest"]["data"]["bravery_end"] = Now + 30 * 60;
			return Part(req, "user", "conquest");
		}

		static JsonObject ConquestCheck(Request req)
		{
			return Part(req, "conquest");
		}

		/// <summary>Query: type (ITEMUSE_TYPE), item. Ends the night of the conquest: courage back to full.</summary>
		static JsonObject ConquestDawn(Request req)
		{
			if (!Pay(Player(req), req.Int("type"), req.Int("item"), 1))
				return Res(req.Int("type") == USE_STONE ? 1001 : 703);
			req.Player["conquest"]["data"]["cmdRefillTime"] = 0;
			return Part(req, "user", "conquest");
		}

		// ---- parties and cards ----

		/// <summary>
		/// Form: main (party index), form (JSON array of parties: mainForm, subForm, supMainForm, supSubForm),
		/// lock and unlock (card idx lists), weapon (JSON object card idx: weapon slot), conquest (1: the
		/// conquest parties). A party must hold a card of the player in its first slot.
		/// </summary>
		static JsonObject SetParties(Request req)
		{
			JsonObject pl = Player(req);
			bool conquest = req.Int("conquest") == 1;
			if (!string.IsNullOrEmpty(req.Str("form"))) {
				JsonArray forms = (JsonArray)JsonNode.Parse(req.Str("form"));
				foreach (JsonNode f in forms)
					foreach (string slot in new[] { "mainForm", "subForm", "supMainForm", "supSubForm" })
						foreach (JsonNode idx in (JsonArray)f[slot] ?? new JsonArray())
							if (L(idx) > 0 && FindCard(pl, L(idx)) == null)
								return Res(301);	// ERR_CARD_NOT_HAVE_CARDS
				JsonObject owner = conquest ? (JsonObject)req.Player["conquest"] : pl;
				owner["forms"] = forms;
				owner["nowFormIdx"] = req.Int("main");
				if (!conquest) {
					JsonNode now = forms[req.Int("main")];
					pl["mainForm"] = now["mainForm"]?.DeepClone();
					pl["subForm"] = now["subForm"]?.DeepClone();
					pl["supportersMain"] = now["supMainForm"]?.DeepClone();
					pl["supportersSub"] = now["supSubForm"]?.DeepClone();
				}
			}
			LockCards(req);
			if (!string.IsNullOrEmpty(req.Str("weapon")))
				foreach (var kv in (JsonObject)JsonNode.Parse(req.Str("weapon")))
					if (FindCard(pl, long.Parse(kv.Key)) is JsonObject card)
						card["currentWeapon"] = kv.Value.DeepClone();
			return Part(req, "user", "conquest");
		}

		static void LockCards(Request req)
		{
			foreach (long idx in req.Longs("lock"))
				if (FindCard(Player(req), idx) is JsonObject c)
					c["locked"] = true;
			foreach (long idx in req.Longs("unlock"))
				if (FindCard(Player(req), idx) is JsonObject c)
					c["locked"] = false;
		}

		/// <summary>Form: lock, unlock (card idx lists).</summary>
		static JsonObject CardLock(Request req)
		{
			LockCards(req);
			return Part(req, "user");
		}

		/// <summary>Whether the card stands in any party: the forms saved, else the first party's slots.</summary>
		static bool InParty(JsonObject pl, long idx)
		{
			var slots = new List<JsonNode> { pl["mainForm"], pl["subForm"], pl["supportersMain"], pl["supportersSub"] };
			if (pl["forms"] is JsonArray forms)
				foreach (JsonNode f in forms)
					foreach (var slot in (JsonObject)f)
						slots.Add(slot.Value);
			foreach (JsonNode slot in slots)
				if (slot is JsonArray a)
					foreach (JsonNode i in a)
						if (L(i) == idx)
							return true;
			return false;
		}

		/// <summary>
		/// Query: base (card idx), materials (card idx list), expup. The materials are spent (not locked,
		/// not in a party, not the base) for the gold the client shows (ComposeCost); the base gains their
		/// exp, and the player's composeInfo tells the base before and after.
		/// </summary>
		static JsonObject Compose(Request req)
		{
			JsonObject pl = Player(req);
			JsonObject baseCard = FindCard(pl, req.Long("base"));
			long[] mats = req.Longs("materials");
			if (baseCard == null || mats.Length == 0)
				return Res(313);	// ERR_CARD_ASSIGN_BASE_IS_EMPTY
			foreach (long m in mats) {
				JsonObject c = FindCard(pl, m);
				if (c == null || m == req.Long("base"))
					return Res(301);
				if (c["locked"] != null && (bool)c["locked"] || InParty(pl, m))
					return Res(304);	// ERR_CARD_IN_PARTY
			}
			int cost = ComposeCost(baseCard, mats, pl);
			if (Item(pl, MONEY) < cost)
				return Res(302);	// ERR_CARD_NOT_ENOUGH_GOLD
			AddItem(pl, MONEY, -cost);
			foreach (long m in mats)
				((JsonArray)pl["card"]).Remove(FindCard(pl, m));
			JsonObject prev = LvInfo(baseCard);
			baseCard["exp"] = I(baseCard["exp"]) + 100 * mats.Length;
			while (I(baseCard["exp"]) >= Or(baseCard["next_exp"], 100) && I(baseCard["lv"]) < Or(baseCard["maxlv_now"], 1)) {
				baseCard["exp"] = I(baseCard["exp"]) - Or(baseCard["next_exp"], 100);
				baseCard["lv"] = I(baseCard["lv"]) + 1;
			}
			pl["composeInfo"] = new JsonObject { ["prev"] = prev, ["now"] = LvInfo(baseCard), ["expToNext"] = Or(baseCard["next_exp"], 100) - I(baseCard["exp"]),
				["successMode"] = 0, ["charaID"] = I(baseCard["ID"]), ["cardIdx"] = L(baseCard["idx"]) };
			return Part(req, "user");
		}

		/// <summary>
		/// As SeqCompose counts it: base level × 100 a character material; base rarity × (rank − 1) × 5000
		/// an evolve card; base rarity × (weapon stats, kept within the evolved weapon's, × 50 + 100) a
		/// reinforce card; base rarity × its rarity × 5000 a smelt card.
		/// </summary>
		static int ComposeCost(JsonObject baseCard, long[] mats, JsonObject pl)
		{
			int rarity = I(baseCard["rarity"]), cost = 0, rein = 0;
			JsonObject evolved = null;
			foreach (long m in mats) {
				JsonObject c = FindCard(pl, m);
				switch (I(c["type"])) {
				case 1:
					evolved = evolved ?? Data.Row("master/weapon", "list", "id", I(Data.Row("master/weapon", "evolve", "id", I(c["ID"]))["evol_dst"]));
					cost += rarity * (I(evolved["rank"]) - 1) * 5000;
					break;
				case 2: rein++; break;
				case 5: cost += rarity * I(Data.Row("master/weapon", "weaponSk", "id", I(c["ID"]))["rarity"]) * 5000; break;
				default: cost += I(baseCard["lv"]) * 100; break;
				}
			}
			int stats = 0;
			foreach (string s in new[] { "attack", "critical", "guard" }) {
				int v = Or(baseCard["weapon" + char.ToUpper(s[0]) + s.Substring(1)], 0);
				stats += evolved == null ? v : Math.Clamp(v, 0, I(evolved[s + "Max"]));
			}
			return cost + (rein == 0 ? 0 : rarity * (stats * 50 + 100) * rein);
		}

		static JsonObject LvInfo(JsonObject card)
		{
			return new JsonObject { ["lv"] = I(card["lv"]), ["maxlv"] = I(card["maxlv_now"]), ["atk"] = I(card["ATK"]), ["hp"] = I(card["HP"]),
				["expRate"] = (float)I(card["exp"]) / Or(card["next_exp"], 100), ["weaponid"] = I(card["weaponid"]), ["weaponlv"] = I(card["weaponlv"]) };
		}

		/// <summary>Query: cards (idx list). Each card sold brings 100 gold per rarity.</summary>
		static JsonObject Sell(Request req)
		{
			JsonObject pl = Player(req);
			foreach (long idx in req.Longs("cards")) {
				JsonObject c = FindCard(pl, idx);
				if (c == null)
					return Res(301);
				if (c["locked"] != null && (bool)c["locked"] || InParty(pl, idx))
					return Res(305);	// ERR_CARD_DISABLE_SELL
			}
			foreach (long idx in req.Longs("cards")) {
				JsonObject c = FindCard(pl, idx);
				AddItem(pl, MONEY, 100 * Math.Max(1, c["rarity"] == null ? 1 : I(c["rarity"])));
				((JsonArray)pl["card"]).Remove(c);
			}
			return Part(req, "user");
		}

		/// <summary>Five more card slots for a stone, up to config card_limit.</summary>
		static JsonObject ExtendCardBox(Request req)
		{
			JsonObject pl = Player(req);
			if (I(pl["cardMax"]) + 5 > Config("card_limit"))
				return Res(108);	// ERR_USER_OVER_CARD_MAX_LIMIT
			if (!Pay(pl, USE_STONE, 0, 1))
				return Res(1404);	// ERR_PURCHASE_LACK, as the shop reads it
			pl["cardMax"] = I(pl["cardMax"]) + 5;
			return Part(req, "user");
		}

		// ---- items and recovery ----

		/// <summary>Query: item, fever. Uses a fever item of the cover event: the fever runs 30 minutes.</summary>
		static JsonObject UseItem(Request req)
		{
			if (!Pay(Player(req), 1, req.Int("item"), 1))
				return Res(703);	// ERR_ITEM_LACK
			req.Player["cover"]["fever"] = new JsonObject { ["type"] = req.Int("fever") > 1 ? 2 : 1, ["end"] = Now + 30 * 60, ["text"] = "" };
			return Part(req, "user", "cover");
		}

		/// <summary>Query: type (ITEMUSE_TYPE), item, num. A stone or full fruit fills AP; a cut fruit gives config cut_stamina_recover AP each.</summary>
		static JsonObject RecoverAP(Request req)
		{
			JsonObject pl = Player(req);
			int num = Math.Max(1, req.Int("num", 1));
			if (!Pay(pl, req.Int("type"), req.Int("item"), req.Int("type") == USE_STONE ? 1 : num))
				return Res(req.Int("type") == USE_STONE ? 1001 : 703);
			if (req.Int("type") != USE_STONE && req.Int("item") == 16)
				pl["stmRefillTime"] = Math.Max(Now, I(pl["stmRefillTime"]) - num * Config("cut_stamina_recover") * Config("stamina_recover"));
			else
				pl["stmRefillTime"] = 0;
			return Part(req, "user");
		}

		/// <summary>Query: type, item. Fills the soul.</summary>
		static JsonObject RecoverBP(Request req)
		{
			if (!Pay(Player(req), req.Int("type"), req.Int("item"), 1))
				return Res(req.Int("type") == USE_STONE ? 1001 : 703);
			Player(req)["pwrRefillTime"] = 0;
			return Part(req, "user");
		}

		/// <summary>Query: type, item, num. Fills the conquest courage.</summary>
		static JsonObject RecoverCP(Request req)
		{
			if (!Pay(Player(req), req.Int("type"), req.Int("item"), Math.Max(1, req.Int("num", 1))))
				return Res(req.Int("type") == USE_STONE ? 1001 : 703);
			req.Player["conquest"]["data"]["cmdRefillTime"] = 0;
			return Part(req, "user", "conquest");
		}

		// ---- shop ----

		static JsonArray ShopGoods(Request req)
		{
			JsonArray goods = (JsonArray)Data.File("shop");
			foreach (JsonNode g in goods) {
				JsonNode bought = req.Player["bought"][(I(g["goods_id"])).ToString()];
				g["bought"] = bought == null ? 0 : I(bought);
				g["enable"] = true;
			}
			return goods;
		}

		/// <summary>The goods, and the stones on sale for money (the shop shows the stone button only with them).</summary>
		static JsonObject ShopList(Request req)
		{
			return new JsonObject { ["shop"] = new JsonObject { ["list"] = ShopGoods(req), ["purchase"] = StonePurchase() } };
		}

		/// <summary>Query: goods, num. Pays the price in stones and hands over the goods' item.</summary>
		static JsonObject ShopBuy(Request req)
		{
			JsonObject g = null;
			foreach (JsonNode row in ShopGoods(req))
				if (I(row["goods_id"]) == req.Int("goods"))
					g = (JsonObject)row;
			int num = Math.Max(1, req.Int("num", 1));
			if (g == null)
				return Res(902);	// ERR_SHOP_NOT_SELL
			if (I(g["limit"]) > 0 && I(g["bought"]) + num > I(g["limit"]))
				return Res(901);	// ERR_SHOP_OVER_LIMIT
			if (!Pay(Player(req), USE_STONE, 0, I(g["price"]) * num))
				return Res(1001);
			Give(req.Player, I(g["item"]["type"]), I(g["item"]["id"]), I(g["item"]["val"]) * num);
			req.Player["bought"][req.Str("goods")] = I(g["bought"]) + num;
			JsonObject o = Part(req, "user");
			o["shop"] = new JsonObject { ["list"] = ShopGoods(req) };
			return o;
		}

		/// <summary>The stones on sale for money: the list the platform's payment is asked about.</summary>
		static JsonObject StoneList(Request req)
		{
			return new JsonObject { ["shop"] = new JsonObject { ["purchase"] = StonePurchase() } };
		}

		static JsonObject StonePurchase()
		{
			return new JsonObject { ["list"] = Data.File("stone"), ["validtime"] = Now + 3600 };
		}

		static JsonObject StoneGet(Request req)
		{
			return Part(req, "user");
		}

		// ---- lottery ----

		const int GACHA_PT = 11, GACHA_STONES = 5;

		/// <summary>The player's cards from index `from` on (those just given), as answered under "cards".</summary>
		static JsonArray CardsFrom(JsonObject pl, int from)
		{
			var cards = new JsonArray();
			JsonArray all = (JsonArray)pl["card"];
			for (int i = from; i < all.Count; i++)
				cards.Add(all[i].DeepClone());
			return cards;
		}

		/// <summary>
		/// Query: mode (GACHAMODE: 0 arcana points, 1 stones), gacha (the bar's gacha id). One character of
		/// the bar's pool (Data/gacha.json) for config normalgacha_rate points or five stones.
		/// </summary>
		static JsonObject GachaDraw(Request req)
		{
			JsonObject pl = Player(req);
			JsonArray pool = Data.Master("gacha")[req.Str("gacha") ?? ""] as JsonArray;
			if (pool == null)
				return Res(203);	// ERR_GACHA_INVALID_GACHA_ID
			if (((JsonArray)pl["card"]).Count >= I(pl["cardMax"]))
				return Res(108);	// ERR_USER_OVER_CARD_MAX_LIMIT
			if (req.Int("mode") == 1) {
				if (!Pay(pl, USE_STONE, 0, GACHA_STONES))
					return Res(1001);	// ERR_STONE_NOT_ENOUGH
			}
			else if (req.Int("mode") == 0) {
				if (Item(pl, GACHA_PT) < Config("normalgacha_rate"))
					return Res(202);	// ERR_GACHA_NOT_ENOUGH_GACHA_P
				AddItem(pl, GACHA_PT, -Config("normalgacha_rate"));
			}
			else
				return Res(201);	// ERR_GACHA_INVALID_TYPE
			int cardsBefore = ((JsonArray)pl["card"]).Count;
			NewCard(pl, 0, I(pool[Random.Shared.Next(pool.Count)]));
			JsonObject o = Part(req, "user");
			o["cards"] = CardsFrom(pl, cardsBefore);
			return o;
		}
	}
}
