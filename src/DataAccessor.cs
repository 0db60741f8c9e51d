using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using MiniJSON;

/// <summary>
/// Sends the game's requests to the server through WebClient and reads the answers into
/// DataManager's holders. Every request is a POST to provider.ServerHost + its path; an answer
/// carries its data under the name of the DataManager holder it fills ("user", "quest", "gameinfo",
/// "battle"...), which dispatchServerData reads, and the caller then gets the result code. Errors
/// take WebClient's own paths (retry, error window, ReturnToTitle) before the callback.
/// </summary>
public class DataAccessor : MonoBehaviour
{
	public ServerProvider provider = new ServerProvider();

	//------------------------------------------------------------
	// 通信
	//------------------------------------------------------------
	void Send(string path, WWWForm form, Action<DP_RESULT, Dictionary<string, object>> done, ErrorRetry retry = ErrorRetry.Normal, bool processException = true)
	{
		StartCoroutine(SendRoutine(path, form, done, retry, processException));
	}

	void Send(string path, WWWForm form, Action<DP_RESULT> done)
	{
		Send(path, form, (res, answer) => { if (done != null) done(res); });
	}

	IEnumerator SendRoutine(string path, WWWForm form, Action<DP_RESULT, Dictionary<string, object>> done, ErrorRetry retry, bool processException)
	{
		using (WebClient web = WebClient.Post(provider.ServerHost, path, form, retry))
		{
			// Run nested, so the ReturnToTitle WebClient throws on a fatal answer ends this request
			// too, without a callback.
			yield return web.WaitAPIResponse(processException);
			Dictionary<string, object> answer = web.jsonData as Dictionary<string, object>;
			DP_RESULT res = (answer != null && answer.ContainsKey("res")) ? (DP_RESULT)Convert.ToInt32(answer["res"]) : DP_RESULT.ERR_INVALID_RESPONSE;
			if (res == DP_RESULT.OK)
			{
				dispatchServerData(answer);
			}
			done(res, answer);
		}
	}

	static WWWForm Form(params string[] keyValues)
	{
		WWWForm form = new WWWForm();
		for (int i = 0; i + 1 < keyValues.Length; i += 2)
		{
			form.AddField(keyValues[i], keyValues[i + 1] ?? string.Empty);
		}
		return form;
	}

	static string Join(long[] list)
	{
		return (list == null) ? string.Empty : string.Join(",", Array.ConvertAll(list, v => v.ToString()));
	}

	/// <summary>
	/// Reads the data parts of an answer into the holders they are named after. The player is
	/// filled in place, so what the answer leaves out keeps its value.
	/// </summary>
	public void dispatchServerData(Dictionary<string, object> answer)
	{
		Dictionary<string, object> part;
		if ((part = Part(answer, "mVer")) != null && part.ContainsKey("servertime"))
		{
			DataManager.setServerTime(Convert.ToInt32(part["servertime"]));
		}
		if ((part = Part(answer, "user")) != null)
		{
			Dictionary<string, object> player = Part(part, "player");
			part.Remove("player");
			Json.ToObject(DataManager.user, part);
			if (player != null)
			{
				if (DataManager.user.player == null)
				{
					DataManager.user.player = new PlayerInfo();
				}
				Json.ToObject(DataManager.user.player, player);
			}
		}
		Fill(answer, "gameinfo", DataManager.gameinfo);
		Fill(answer, "quest", DataManager.quest);
		if ((part = Part(answer, "battle")) != null)
		{
			ReadBattle(part);
		}
		if ((part = Part(answer, "eneset")) != null)
		{
			BattleDataManager.SetEnemyList(Convert.ToInt32(part["id"]), Json.ToObjectArray<EnesetList[]>(part["list"]));
		}
		Fill(answer, "missionlist", DataManager.missionlist);
		Fill(answer, "raid", DataManager.raid);
		Fill(answer, "conquest", DataManager.conquest);
		Fill(answer, "cover", DataManager.cover);
		Fill(answer, "shop", DataManager.shop);
		Fill(answer, "episode", DataManager.episode);
		Fill(answer, "worldArea", DataManager.worldArea);
		if (answer.ContainsKey("quest") && DataManager.map != null)
		{
			DataManager.quest.updateMap();
		}
	}

	/// <summary>
	/// The battle of an entry or result: rule and condition through their _J shapes, the rest by
	/// name into DataManager.battle.
	/// </summary>
	static void ReadBattle(Dictionary<string, object> battle)
	{
		Dictionary<string, object> part;
		if ((part = Part(battle, "rule")) != null)
		{
			daBattleRule_J rule = new daBattleRule_J();
			Json.ToObject(rule, part);
			DataManager.battle.rule = new daBattleRule();
			rule.ToObject(DataManager.battle.rule);
		}
		if ((part = Part(battle, "condition")) != null)
		{
			daBattleCondition_J condition = new daBattleCondition_J();
			Json.ToObject(condition, part);
			DataManager.battle.condition = new daBattleCondition();
			condition.ToObject(DataManager.battle.condition);
		}
		battle.Remove("rule");
		battle.Remove("condition");
		Json.ToObject(DataManager.battle, battle);
	}

	static Dictionary<string, object> Part(Dictionary<string, object> answer, string key)
	{
		object value;
		return answer.TryGetValue(key, out value) ? value as Dictionary<string, object> : null;
	}

	static void Fill(Dictionary<string, object> answer, string key, object holder)
	{
		Dictionary<string, object> part = Part(answer, key);
		if (part != null && holder != null)
		{
			Json.ToObject(holder, part);
		}
	}

	//------------------------------------------------------------
	// ログイン
	//------------------------------------------------------------
	public void getWorldList(Action<DP_RESULT> callback)
	{
		Send("/world/list", null, callback);
	}

	/// <summary>
	/// Logs in with the platform account (the device UUID when there is none); the answer's session
	/// part gives the SID. While the request is out, ServerProvider.onLogin holds back answers of the
	/// old session. Errors are left to the caller, which shows its own message.
	/// </summary>
	public void startLogin(Action<DP_RESULT> callback, bool relogin = false)
	{
		ServerProvider.onLogin = true;
		Send("/session/login", AccountForm("ticket", TalrorixPlugin.Ticket, "area", TalrorixPlugin._areaID),
			(res, answer) => {
				if (res == DP_RESULT.OK)
				{
					provider.checkLogin(answer);
				}
				ServerProvider.onLogin = false;
				callback(res);
			}, ErrorRetry.Normal, false);
	}

	/// <summary>
	/// The form naming this player's account: the platform user id (mid) and the device (param).
	/// </summary>
	static WWWForm AccountForm(params string[] keyValues)
	{
		DataManager.IssueUUID();
		Dictionary<string, object> device = new Dictionary<string, object>();
		device["UUID"] = PlayerPrefs.GetString("UUID");
		device["DeviceModel"] = SystemInfo.deviceModel;
		device["OSVer"] = SystemInfo.operatingSystem;
		Dictionary<string, object> app = new Dictionary<string, object>();
		app["Ver"] = AppInit.appVersion;
		app["TM"] = DataManager.getUnixTime().ToString();
		Dictionary<string, object> param = new Dictionary<string, object>();
		param["App"] = app;
		param["Device"] = device;

		WWWForm form = Form(keyValues);
		form.AddField("param", Json.Serialize(param));
		form.AddField("mid", TalrorixPlugin.UserID ?? string.Empty);
		return form;
	}

	public void updateAllData(Action<DP_RESULT> callback)
	{
		Send("/user/all", null, callback);
	}

	/// <summary>
	/// The map's periodic refresh of what changes with time (events, stamina, presents).
	/// </summary>
	public void refreshTmpData(Action<DP_RESULT> callback)
	{
		Send("/user/tmp", null, callback);
	}

	public bool isNeedRelogin()
	{
		return provider.needRelogin;
	}

	/// <summary>
	/// After the day changed: logs in again and reloads the player's data. ERR_MASTER_NEEDUPDATE
	/// when the server's master data is newer than the loaded one.
	/// </summary>
	public void checkDayProceed(Action<DP_RESULT> callback)
	{
		startLogin((res) => {
			if (res != DP_RESULT.OK)
			{
				callback(res);
				return;
			}
			if (!DataManager.MasterDataVersionValid)
			{
				callback(DP_RESULT.ERR_MASTER_NEEDUPDATE);
				return;
			}
			updateAllData(callback);
		}, true);
	}

	//------------------------------------------------------------
	// マスターデータ
	//------------------------------------------------------------
	/// <summary>
	/// Downloads one master file, then reads it on a worker thread, which reports (result, itself)
	/// when done; a failed download reports at once with a thread that never ran.
	/// </summary>
	void Master(string name, Action<DP_RESULT, Thread> callback, Action<Dictionary<string, object>> read)
	{
		Send("/master/" + name, null, (res, answer) => {
			if (res != DP_RESULT.OK)
			{
				callback(res, new Thread(() => { }));
				return;
			}
			Thread worker = null;
			worker = new Thread(() => {
				DP_RESULT result = DP_RESULT.OK;
				try
				{
					read(answer);
				}
				catch (Exception e)
				{
					Debug.LogError("master " + name + ": " + e.Message);
					result = DP_RESULT.ERR_INVALID_RESPONSE;
				}
				callback(result, worker);
			});
			worker.Start();
		});
	}

	public void getConstConfig(Action<DP_RESULT, Thread> callback)
	{
		Master("config", callback, (a) => {
			Fill(a, "config", DataManager.config);
			Fill(a, "environment", DataManager.environment);
			provider.MasterVersion = Convert.ToInt32(a["version"]);
		});
	}

	/// <summary>
	/// The asset bundle list; the screens then ask daFile which of them are still to download.
	/// </summary>
	public void getMasterFileList(Action<DP_RESULT> callback, ErrorRetry retry)
	{
		Send("/master/filelist", null, (res, answer) => {
			if (res == DP_RESULT.OK)
			{
				Json.ToObject(DataManager.file, answer);
			}
			callback(res);
		}, retry);
	}

	public void getMasterFileList2(Action<DP_RESULT, Thread> callback)
	{
		Master("filelist", callback, (a) => Json.ToObject(DataManager.file, a));
	}

	public void getMasterCharaInfo(Action<DP_RESULT, Thread> callback)
	{
		Master("chara", callback, (a) => {
			Json.ToObject(DataManager.chara, a);
			DataManager.chara.SortList();
		});
	}

	public void getMasterEpisodeData(Action<DP_RESULT, Thread> callback)
	{
		Master("episode", callback, (a) => Json.ToObject(DataManager.episode, a));
	}

	public void getMasterMotionList(Action<DP_RESULT, Thread> callback)
	{
		Master("motion", callback, (a) => Json.ToObject(DataManager.motionlist, a));
	}

	public void getMasterWeaponList(Action<DP_RESULT, Thread> callback)
	{
		Master("weapon", callback, (a) => Json.ToObject(DataManager.weapon, a));
	}

	public void getMasterSkillList(Action<DP_RESULT, Thread> callback)
	{
		Master("skill", callback, (a) => {
			daSkill_J data = new daSkill_J();
			Json.ToObject(data, a);
			data.ToObject(DataManager.skill);
			DataManager.skill.SortList();
		});
	}

	public void getMasterItemList(Action<DP_RESULT, Thread> callback)
	{
		Master("item", callback, (a) => Json.ToObject(DataManager.item, a));
	}

	public void getMasterPlaceInfo(Action<DP_RESULT, Thread> callback)
	{
		Master("place", callback, (a) => Json.ToObject(DataManager.map, a));
	}

	public void getMasterQuestData(Action<DP_RESULT, Thread> callback)
	{
		Master("quest", callback, (a) => Json.ToObject(DataManager.quest, a));
	}

	public void getMasterMissionData(Action<DP_RESULT, Thread> callback)
	{
		Master("mission", callback, (a) => Json.ToObject(DataManager.missionlist, a));
	}

	public void getMasterRepeatMissionData(Action<DP_RESULT, Thread> callback)
	{
		Master("repmission", callback, (a) => Json.ToObject(DataManager.missionlist, a));
	}

	public void getMasterBookData(Action<DP_RESULT, Thread> callback)
	{
		Master("book", callback, (a) => Json.ToObject(DataManager.episode, a));
	}

	public void getMasterBattleInfo(Action<DP_RESULT, Thread> callback)
	{
		Master("battle", callback, (a) => Json.ToObject(DataManager.battleinfo, a));
	}

	public void getMasterBossInfo(Action<DP_RESULT, Thread> callback)
	{
		Master("boss", callback, (a) => Json.ToObject(DataManager.bossparameter, a));
	}

	public void getMasterVarious(Action<DP_RESULT, Thread> callback)
	{
		Master("various", callback, (a) => Json.ToObject(DataManager.various, a));
	}

	public void getMasterHomeList(Action<DP_RESULT, Thread> callback)
	{
		Master("home", callback, (a) => Json.ToObject(DataManager.home, a));
	}

	public void getMasterSupporterAbility(Action<DP_RESULT, Thread> callback)
	{
		Master("supporter", callback, (a) => {
			daSupporterAbility_J data = new daSupporterAbility_J();
			Json.ToObject(data, a);
			data.ToObject(DataManager.superterAbility);
			DataManager.superterAbility.SortList();
		});
	}

	public void getMasterConquestData(Action<DP_RESULT, Thread> callback)
	{
		Master("conquest", callback, (a) => Json.ToObject(DataManager.conquest, a));
	}

	//------------------------------------------------------------
	// チュートリアル・クエスト・バトル
	//------------------------------------------------------------
	/// <summary>
	/// The asset bundles the tutorial needs, to download while the intro plays.
	/// </summary>
	public void getTutorialBundleFiles(Action<DP_RESULT, List<string>> callback)
	{
		Send("/tutorial/files", null, (res, answer) => {
			List<string> files = new List<string>();
			if (res == DP_RESULT.OK)
			{
				foreach (object file in (List<object>)answer["files"])
				{
					files.Add(file.ToString());
				}
			}
			callback(res, files);
		});
	}

	public void proceedTutorial(Action<DP_RESULT> callback, int step)
	{
		Send("/tutorial?tid=" + step, null, callback);
	}

	public void proceedTutorialWithName(Action<DP_RESULT> callback, int step, string name, string heroName)
	{
		Send("/tutorial?tid=" + step, Form("name", name, "hero", heroName), callback);
	}

	/// <summary>
	/// Enters a quest with a helper (uid, -1: none) and a party; the answer sets up DataManager.battle.
	/// </summary>
	public void questEntry(Action<DP_RESULT> callback, QuestType type, int questId, int helperUid = -1, int partyIdx = 0)
	{
		Send("/quest/entry?type=" + (int)type + "&qid=" + questId + "&hid=" + helperUid + "&party=" + partyIdx, null, callback);
	}

	public void raidEntry(Action<DP_RESULT> callback, int bossId, int usingSoul, int helperUid, int partyIdx)
	{
		Send("/raid/entry?boss=" + bossId + "&soul=" + usingSoul + "&hid=" + helperUid + "&party=" + partyIdx, null, callback);
	}

	public void conquestEntry(Action<DP_RESULT> callback, int subjugationId, int baseId, int partyIdx, int helperUid, int fullAttack, int bravery)
	{
		Send("/conquest/entry?sid=" + subjugationId + "&base=" + baseId + "&party=" + partyIdx + "&hid=" + helperUid + "&full=" + fullAttack + "&bravery=" + bravery, null, callback);
	}

	/// <summary>
	/// Ends the battle entered last: missions holds one flag a mission of the quest (1: achieved),
	/// continueNum the continues used. The callback gets the earnings (DataManager.battle.earning).
	/// </summary>
	public void battleResult(Action<DP_RESULT, daBattleEarning> callback, BattleResult result, int[] missions, int continueNum)
	{
		string list = (missions == null) ? string.Empty : string.Join(",", Array.ConvertAll(missions, m => m.ToString()));
		Send("/quest/result?result=" + (int)result + "&mission=" + list + "&continue=" + continueNum, null,
			(res, answer) => {
				Dictionary<string, object> conquest = Part(answer, "conquest");
				if (res == DP_RESULT.OK && conquest != null)
				{
					// The map shows the stronghold fought, or the expedition's result when it ended.
					Dictionary<string, object> expedition = Part(conquest, "expedition");
					if (expedition != null)
					{
						DataManager.conquest.setExpedition(true);
						DataManager.conquest.setRewardPoint(Convert.ToInt32(expedition["point"]), Convert.ToInt32(expedition["total"]));
					}
					else if (DataManager.conquest.execCurrent != null)
					{
						DataManager.conquest.setPreBattleBaseId(DataManager.conquest.execCurrent.base_id);
					}
				}
				callback(res, DataManager.battle.earning);
			});
	}

	/// <summary>
	/// Goes on after a lost battle, paying with a stone or a revival item.
	/// </summary>
	public void battleContinue(Action<DP_RESULT> callback, int questId, int raidId, ITEMUSE_TYPE mode)
	{
		Send("/quest/continue?qid=" + questId + "&raid=" + raidId + "&mode=" + (int)mode, null, callback);
	}

	//------------------------------------------------------------
	// パーティ・カード
	//------------------------------------------------------------
	/// <summary>
	/// Saves the parties. setForm is the JSON array of every party (PartyForm: mainForm, subForm,
	/// supMainForm, supSubForm), setLocked and setUnlocked are card idx lists ("1,2,3"),
	/// changeWeapon a JSON object of card idx to weapon slot; null or empty for what is unchanged.
	/// </summary>
	public void setParties(Action<DP_RESULT> callback, int mainIdx, string setForm, string setLocked, string setUnlocked, string changeWeapon, bool conquest)
	{
		Send("/card/party", Form("main", mainIdx.ToString(), "form", setForm, "lock", setLocked, "unlock", setUnlocked, "weapon", changeWeapon, "conquest", conquest ? "1" : "0"), callback);
	}

	public void changeCardLockState(Action<DP_RESULT> callback, string setLocked, string setUnlocked)
	{
		Send("/card/lock", Form("lock", setLocked, "unlock", setUnlocked), callback);
	}

	/// <summary>
	/// Feeds the materials to the base card; the answer's player carries composeInfo for the result.
	/// </summary>
	public void execCompose(Action<DP_RESULT> callback, long baseIdx, long[] materials, int expupId)
	{
		Send("/card/compose?base=" + baseIdx + "&materials=" + Join(materials) + "&expup=" + expupId, null, callback);
	}

	public void sellCard(Action<DP_RESULT> callback, long[] cards)
	{
		Send("/card/sell?cards=" + Join(cards), null, callback);
	}

	public void extendCardBox(Action<DP_RESULT> callback)
	{
		Send("/card/extend", null, callback);
	}

	//------------------------------------------------------------
	// アイテム・回復
	//------------------------------------------------------------
	public void useItem(Action<DP_RESULT> callback, int itemId, int feverParam)
	{
		Send("/item/use?item=" + itemId + "&fever=" + feverParam, null, callback);
	}

	public void recoverAP(Action<DP_RESULT> callback, ITEMUSE_TYPE type, int itemId, int num)
	{
		Send("/recover/ap?type=" + (int)type + "&item=" + itemId + "&num=" + num, null, callback);
	}

	public void recoverBP(Action<DP_RESULT> callback, ITEMUSE_TYPE type, int itemId)
	{
		Send("/recover/bp?type=" + (int)type + "&item=" + itemId, null, callback);
	}

	public void recoverCP(Action<DP_RESULT> callback, ITEMUSE_TYPE type, int itemId, int num)
	{
		Send("/recover/cp?type=" + (int)type + "&item=" + itemId + "&num=" + num, null, callback);
	}

	public void entryBraveryTime(Action<DP_RESULT> callback)
	{
		Send("/conquest/bravery", null, callback);
	}

	public void conquestCheck(Action<DP_RESULT> callback)
	{
		Send("/conquest/check", null, callback);
	}

	public void conquestDawn(Action<DP_RESULT> callback, ITEMUSE_TYPE type, int itemId)
	{
		Send("/conquest/dawn?type=" + (int)type + "&item=" + itemId, null, callback);
	}

	//------------------------------------------------------------
	// ショップ
	//------------------------------------------------------------
	public void checkShopItem(Action<DP_RESULT> callback)
	{
		Send("/shop/list", null, callback);
	}

	public void purchaseShopItem(Action<DP_RESULT> callback, int goodsId, int num)
	{
		Send("/shop/buy?goods=" + goodsId + "&num=" + num, null, callback);
	}

	public void checkStoneList(Action<DP_RESULT> callback)
	{
		Send("/stone/list", null, callback);
	}

	public void GetSoulStone(Action<DP_RESULT> callback)
	{
		Send("/stone/get", null, callback);
	}

	public void setBirthday(Action<DP_RESULT> callback, string year, string month)
	{
		Send("/user/birthday?year=" + year + "&month=" + month, null, callback);
	}

	//------------------------------------------------------------
	// プレゼント・フレンド
	//------------------------------------------------------------
	public void getPresentList(Action<DP_RESULT> callback)
	{
		Send("/present/list", null, callback);
	}

	/// <summary>
	/// The cards among the presents received go to the reward screen's queue (SeqReward).
	/// </summary>
	public void receivePresent(Action<DP_RESULT> callback, long[] presents)
	{
		Send("/present/receive", Form("idx", Join(presents)), (res, answer) => {
			if (res == DP_RESULT.OK)
			{
				QueueCards(answer);
			}
			callback(res);
		});
	}

	/// <summary>
	/// A draw at a bar (gachaId: the place's gacha) paid with arcana points (NORMAL) or stones
	/// (STONE); the cards drawn go to the reward screen's queue.
	/// </summary>
	public void execGacha(Action<DP_RESULT> callback, GACHAMODE mode, int gachaId)
	{
		Send("/gacha/draw?mode=" + (int)mode + "&gacha=" + gachaId, null, (res, answer) => {
			if (res == DP_RESULT.OK)
			{
				QueueCards(answer);
			}
			callback(res);
		});
	}

	/// <summary>
	/// The cards an answer hands over ("cards") make one list of the reward screen's queue.
	/// </summary>
	static void QueueCards(Dictionary<string, object> answer)
	{
		object value;
		List<object> cards = answer.TryGetValue("cards", out value) ? value as List<object> : null;
		if (cards == null || cards.Count == 0)
		{
			return;
		}
		SeqReward.CreateNewCardList();
		foreach (object c in cards)
		{
			CardInfo card = new CardInfo();
			Json.ToObject(card, c as Dictionary<string, object>);
			SeqReward.AddCardList(card);
		}
	}

	public void getFriendList(Action<DP_RESULT> callback)
	{
		Send("/friend/list", null, callback);
	}

	public void getFriendOfferedList(Action<DP_RESULT> callback)
	{
		Send("/friend/offered", null, callback);
	}

	public void friendCommand(Action<DP_RESULT> callback, FRIEND_OPERATION operation, int uid)
	{
		Send("/friend/command?op=" + (int)operation + "&uid=" + uid, null, callback);
	}

	public void friendOfferAfterBattle(Action<DP_RESULT> callback, int uid)
	{
		friendCommand(callback, FRIEND_OPERATION.OFFER, uid);
	}

	public void friendRemoveOffer(Action<DP_RESULT> callback, int[] uids)
	{
		Send("/friend/reject", Form("uids", Join(Array.ConvertAll(uids, u => (long)u))), callback);
	}

	/// <summary>
	/// Finds a player by the ID shown on the title screen; the callback gets the player found.
	/// </summary>
	public void searchFriend(Action<DP_RESULT, FriendInfo> callback, string id)
	{
		Send("/friend/search", Form("id", id), (res, answer) => {
			FriendInfo info = null;
			if (res == DP_RESULT.OK)
			{
				info = new FriendInfo();
				Json.ToObject(info, Part(answer, "friend"));
			}
			callback(res, info);
		});
	}

	/// <summary>
	/// The present for an incentive ("review": rating the game).
	/// </summary>
	public void getIncentive(Action<DP_RESULT> callback, string type)
	{
		Send("/user/incentive?type=" + type, null, callback);
	}

	//------------------------------------------------------------
	// フラグ・設定
	//------------------------------------------------------------
	public void updateUserFlag(Action<DP_RESULT> callback, USER_FLAGS flag)
	{
		Send("/user/flag?flag=" + (int)flag, null, callback);
	}

	/// <summary>
	/// Sends the option flags as the player holds them now.
	/// </summary>
	public void updateOptionFlag(Action<DP_RESULT> callback)
	{
		Send("/user/option?flag=" + DataManager.user.player.optionFlag, null, callback);
	}

	public void playerRename(Action<DP_RESULT> callback, string name, string heroName)
	{
		Send("/user/rename", Form("name", name, "hero", heroName), callback);
	}

	/// <summary>
	/// The stories the player can read again (DataManager.episode).
	/// </summary>
	public void getUserPlayedProgress(Action<DP_RESULT> callback)
	{
		Send("/user/progress", null, callback);
	}

	//------------------------------------------------------------
	// 引継ぎ
	//------------------------------------------------------------
	public void getTransAccount(Action<DP_RESULT> callback)
	{
		Send("/account/info", null, callback);
	}

	public void setTransPassword(Action<DP_RESULT> callback, string password)
	{
		Send("/account/password", Form("pass", password), callback);
	}

	/// <summary>
	/// Before the login: this platform account takes over the player of that transfer id.
	/// </summary>
	public void transAccount(Action<DP_RESULT> callback, string id, string password)
	{
		Send("/account/trans", AccountForm("id", id, "pass", password), callback);
	}

	//------------------------------------------------------------
	// イベント
	//------------------------------------------------------------
	/// <summary>
	/// Takes the reward of a mission whose goal is reached; it then leaves the list.
	/// </summary>
	public void getMissionReward(Action<DP_RESULT> callback, int missionId, bool repeat, MissionType type)
	{
		Send("/mission/reward?id=" + missionId + "&type=" + (repeat ? 2 : (int)type), null, callback);
	}

	public void getEventBanner(Action<DP_RESULT> callback)
	{
		Send("/event/banner", null, callback);
	}

	public void updateCoverData(Action<DP_RESULT> callback)
	{
		Send("/cover/info", null, callback);
	}

	/// <summary>
	/// The opening story of the cover event, to play before its map.
	/// </summary>
	public void getCoverOpeninng(Action<DP_RESULT, daDrama> callback)
	{
		Send("/cover/opening", null, (res, answer) => {
			daDrama drama = null;
			if (res == DP_RESULT.OK)
			{
				drama = new daDrama();
				Json.ToObject(drama, Part(answer, "drama"));
			}
			callback(res, drama);
		});
	}

	/// <summary>
	/// Redeems an invitation code; the callback gets the server's message.
	/// </summary>
	public void checkATOMReward(Action<DP_RESULT, string> callback, string code)
	{
		Send("/atom/reward", Form("code", code), (res, answer) => {
			callback(res, (res == DP_RESULT.OK && answer.ContainsKey("msg")) ? answer["msg"].ToString() : null);
		});
	}

	//------------------------------------------------------------
	// デバッグ・Web
	//------------------------------------------------------------
	/// <summary>
	/// path is a /dev/ request as DebugAddItems builds it.
	/// </summary>
	public void debugAddItem(Action<DP_RESULT> callback, string path)
	{
		Send(path, null, callback);
	}

	public void debugAddItemToPresent(Action<DP_RESULT> callback, string path)
	{
		Send(path, null, callback);
	}

	/// <summary>
	/// The address of one of the server's web pages ("web/info", "web/help"...).
	/// </summary>
	public string getWebURL(string path)
	{
		return provider.ServerHost + "/" + path;
	}
}
