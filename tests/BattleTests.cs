using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

// A quest entered as the map enters it (DataAccessor.questEntry, then the "SelectBattle" sequence) and
// played by itself to its end against the server stand-in; and the rules the battle rests on.
public class BattleTests : IDisposable
{
	readonly string _dir = Path.Combine(Path.GetTempPath(), "battle-" + Guid.NewGuid().ToString("N"));

	public BattleTests()
	{
		Engine.Reset();
		Engine.DataPath = _dir;
		Engine.PlayerPrefsPath = Path.Combine(_dir, "prefs.txt");
		GameServer.Server.Start(0);
		Environment.SetEnvironmentVariable("GAME_SERVER", GameServer.Server.BaseUrl);
	}

	public void Dispose()
	{
		GameServer.Server.Stop();
		Environment.SetEnvironmentVariable("GAME_SERVER", null);
		Engine.Reset();
	}

	static void RunUntil(Func<bool> done, int frames = 30 * 600)
	{
		for (int i = 0; i < frames && !done(); i++)
			Engine.Step();
		Assert.True(done());
	}

	static T Answer<T>(Action<Action<T>> request)
	{
		T res = default(T);
		bool done = false;
		request(r => { res = r; done = true; });
		RunUntil(() => done);
		return res;
	}

	// What AppInit and the title do: the server named by GAME_SERVER, the login, the master data; the
	// tutorial is done.
	static void Login()
	{
		SequenceManager.CreateLoadingTransition();
		DataManager.CreateInstance();
		DataManager.accessor.provider.ServerHost = Environment.GetEnvironmentVariable("GAME_SERVER");
		Assert.Equal(DP_RESULT.OK, Answer<DP_RESULT>(cb => DataManager.accessor.startLogin(cb)));
		var settings = new SettingFiles(false);
		RunUntil(() => settings.Update() == SettingFiles.State.Done);
		Assert.Equal(DP_RESULT.OK, Answer<DP_RESULT>(cb => DataManager.accessor.proceedTutorial(cb, 100)));
	}

	// The player's whole state on the server stand-in, and its player part.
	static JsonObject ServerState()
	{
		return GameServer.Data.Players.First();
	}

	static JsonObject ServerPlayer()
	{
		return (JsonObject)ServerState()["user"]["player"];
	}

	static IEnumerable<int> ServerCleared()
	{
		return ((JsonArray)ServerState()["clear"]).Select(n => (int)n);
	}

	// The village errand as SeqMap enters it (no helper, the first party), its enemies replaced by one
	// wave of two goblins; returns once the fighters are on the field.
	static BattleManager EnterQuest()
	{
		DataManager.battle.selectedHelper = null;
		Assert.Equal(DP_RESULT.OK, Answer<DP_RESULT>(cb => DataManager.accessor.questEntry(cb, QuestType.Sub, 215000, -1, DataManager.battle.partyIdx)));
		var wave = (List<object>)MiniJSON.Json.Deserialize(
			"[{\"seq\":0,\"boss\":false,\"enemy\":[{\"eneid\":9001,\"wait\":0,\"px\":6,\"pz\":0,\"hp\":100,\"attack\":100,\"enemyIdx\":1}," +
			"{\"eneid\":9001,\"wait\":2,\"px\":6,\"pz\":2,\"hp\":100,\"attack\":100,\"enemyIdx\":2}]}]");
		BattleDataManager.SetEnemyList(1, MiniJSON.Json.ToObjectArray<EnesetList[]>(wave));
		SequenceManager.ChangeSequence("SelectBattle", TransitionType.FadeWait);
		RunUntil(() => BattleManager.Get() != null && BattleManager.Get().GetBattleSequence() == BattleManager.eBattleSeq.Battle);
		return BattleManager.Get();
	}

	static void RunBattleUntil(BattleManager.eBattleSeq seq)
	{
		RunUntil(() => BattleManager.Get().GetBattleSequence() == seq);
	}

	static PanelCommonDialog Dialog()
	{
		return UnityEngine.Object.FindObjectsOfType<PanelCommonDialog>().Single(d => d.gameObject.activeInHierarchy && d.transform.FindChild("OKButton").gameObject.activeInHierarchy);
	}

	static string Caption(PanelCommonDialog dialog, string button)
	{
		return dialog.transform.FindChild(button).GetComponentInChildren<UILabel>().text;
	}

	// Taps a button of the dialog on screen, as the host's touch does.
	static void TapDialog(string button)
	{
		Assert.True(UICamera.Tap(Dialog().transform.FindChild(button).gameObject));
		Engine.Step();
	}

	[Fact]
	public void StrongPartyWinsAndTheWinPanelShowsWhatTheServerPaid()
	{
		Login();
		int gold = DataManager.user.player.money;
		EnterQuest();

		RunBattleUntil(BattleManager.eBattleSeq.ResultWin);
		Assert.Null(ServerState()["entry"]);
		Assert.Contains(215000, ServerCleared());
		daBattleEarning earning = DataManager.battle.earning;
		Assert.Equal(15, earning.exp);
		Assert.Equal(gold + 80, earning.nowMoney);

		PanelResultWin win = UnityEngine.Object.FindObjectOfType<PanelResultWin>();
		RunUntil(() => win.IsDone());
		Assert.Equal((gold + 80).ToString("#,0") + "G", win._currentGold.text);
		Assert.EndsWith(" " + ((int)ServerPlayer()["next_exp"] - (int)ServerPlayer()["exp"]), win._expToNext.text);
		Assert.Equal(earning.nowExpRate, win._gageSprite.fillAmount, 3);
		// The quest's treasure is a card: on to the reward screen.
		RunUntil(() => Application.loadedLevelName == "Reward");
	}

	[Fact]
	public void WeakPartyLosesAndTheLosePanelOffersContinueAndGiveUp()
	{
		Login();
		foreach (JsonNode card in (JsonArray)ServerPlayer()["card"]) {
			card["HP"] = 30;
			card["ATK"] = 10;
		}
		BattleManager battle = EnterQuest();

		RunBattleUntil(BattleManager.eBattleSeq.ResultLose);
		RunUntil(() => UnityEngine.Object.FindObjectsOfType<PanelCommonDialog>().Any(d => d.gameObject.activeInHierarchy));
		Assert.Equal("ID_UI_THE_RESURRECTION", Caption(Dialog(), "OKButton"));
		Assert.Equal("ID_UI_GIVEUP", Caption(Dialog(), "CancelButton"));

		// Continue: a revival item (the player holds two) spent on the server, the party back on its
		// feet, the battle goes on.
		TapDialog("OKButton");
		RunBattleUntil(BattleManager.eBattleSeq.Battle);
		Assert.Equal(1, (int)ServerPlayer()["item"][(int)ItemCode.REVIVAL_01]);
		Assert.Equal(10, (int)ServerPlayer()["soulStone"]);
		Assert.All(battle.GetMemberList(eCharaType.PLAYER, false, false, true, true), c => Assert.True(c.IsAlive()));

		// Lost again; give up and confirm: the loss reaches the server and the map opens.
		RunBattleUntil(BattleManager.eBattleSeq.ResultLose);
		RunUntil(() => UnityEngine.Object.FindObjectsOfType<PanelCommonDialog>().Any(d => d.gameObject.activeInHierarchy));
		TapDialog("CancelButton");
		Assert.Equal("ID_MSG_BATTLE_QUIT_TITLE", Dialog().transform.FindChild("TitleText").GetComponent<UILabel>().text);
		TapDialog("OKButton");
		RunUntil(() => Application.loadedLevelName == "Map");
		Assert.Null(ServerState()["entry"]);
		Assert.DoesNotContain(215000, ServerCleared());
	}

	[Fact]
	public void PauseHoldsTheFieldAndGiveUpFromItEndsTheBattleAsLost()
	{
		Login();
		BattleManager battle = EnterQuest();
		Engine.Run(30);

		Assert.Null(HostProgram.Touch("_battleGUI/_pauseButton"));
		Engine.Step();
		Assert.True(battle.IsPause());
		Assert.Equal("ID_UI_DO_CONTINUE", Caption(Dialog(), "OKButton"));
		Assert.Equal("ID_UI_GIVEUP", Caption(Dialog(), "CancelButton"));
		Vector3[] held = battle.GetAllCharaList().Select(c => c.cachedTransform.position).ToArray();
		Engine.Run(60);
		Assert.Equal(held, battle.GetAllCharaList().Select(c => c.cachedTransform.position).ToArray());

		TapDialog("CancelButton");
		Assert.Equal("ID_MSG_BATTLE_QUIT_TITLE", Dialog().transform.FindChild("TitleText").GetComponent<UILabel>().text);
		TapDialog("OKButton");
		RunUntil(() => Application.loadedLevelName == "Map");
		Assert.Null(ServerState()["entry"]);
		Assert.DoesNotContain(215000, ServerCleared());
	}
}
