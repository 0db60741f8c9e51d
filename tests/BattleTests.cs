using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

// A quest entered as the map enters it (DataAccessor.questEntry, then the "SelectBattle" sequence) and
// played by itself to its end against the server stand-in; and the rules the battle rests on.
public class BattleTests : IDisposable
{
	readonly PlayerSession _session = new PlayerSession();

	// As AppInit: the server named by GAME_SERVER (the asset bundles come from it too), the fades.
	public BattleTests()
	{
		Environment.SetEnvironmentVariable("GAME_SERVER", GameServer.Server.BaseUrl);
		SequenceManager.CreateLoadingTransition();
	}

	public void Dispose()
	{
		_session.Dispose();
		Environment.SetEnvironmentVariable("GAME_SERVER", null);
	}

	static void RunUntil(Func<bool> done, int frames = 30 * 600)
	{
		for (int i = 0; i < frames && !done(); i++)
			Engine.Step();
		Assert.True(done());
	}

	// The player's whole state on the server stand-in, and its player part.
	static JsonObject ServerState()
	{
		return GameServer.Data.ByUid(DataManager.session.uid);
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
		PlayerSession.Request(done => DataManager.accessor.questEntry(done, QuestType.Sub, 215000, -1, DataManager.battle.partyIdx));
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
		// The quest's treasure is a card: on to the reward screen; back from the card, the quest's story
		// after the battle, then the map.
		RunUntil(() => Application.loadedLevelName == "Reward");
		HostProgram.RunUntilIdle();
		PlayerSession.Tap("screen");
		Assert.Contains("PanelDramaViewer(Clone)/TxtDialog: 村长：魔物都被赶走了！", PlayerSession.Tap("BtnBack"));
		PlayerSession.Tap("PanelDramaViewer(Clone)");
		PlayerSession.Tap("PanelDramaViewer(Clone)");
		Assert.Equal("Map", Application.loadedLevelName);
	}

	[Fact]
	public void WeakPartyLosesAndTheLosePanelOffersContinueAndGiveUp()
	{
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
	public void PauseHoldsTheFieldSetsTheFastSpeedAndGivesUp()
	{
		BattleManager battle = EnterQuest();
		Assert.Null(HostProgram.Touch("_battleGUI/_fastButton"));
		Engine.Run(30);
		Assert.Equal(Constants.BATTLE_SPEED_FAST, Time.timeScale);

		Assert.Null(HostProgram.Touch("_battleGUI/_pauseButton"));
		Engine.Step();
		Assert.True(battle.IsPause());
		Assert.Equal("ID_UI_DO_CONTINUE", Caption(Dialog(), "OKButton"));
		Assert.Equal("ID_UI_GIVEUP", Caption(Dialog(), "CancelButton"));
		Vector3[] held = battle.GetAllCharaList().Select(c => c.cachedTransform.position).ToArray();
		Engine.Run(60);
		Assert.Equal(held, battle.GetAllCharaList().Select(c => c.cachedTransform.position).ToArray());

		// The slider's end is 3x fast play; going on plays at it.
		UISlider slider = UnityEngine.Object.FindObjectOfType<UISlider>();
		slider.sliderValue = 1f;
		Assert.Equal("3倍速", slider.transform.parent.FindChild("strval").GetComponent<UILabel>().text);
		TapDialog("OKButton");
		Assert.False(battle.IsPause());
		Assert.Equal(3f, Time.timeScale);

		Assert.Null(HostProgram.Touch("_battleGUI/_pauseButton"));
		Engine.Step();
		TapDialog("CancelButton");
		Assert.Equal("ID_MSG_BATTLE_QUIT_TITLE", Dialog().transform.FindChild("TitleText").GetComponent<UILabel>().text);
		TapDialog("OKButton");
		RunUntil(() => Application.loadedLevelName == "Map");
		Assert.Null(ServerState()["entry"]);
		Assert.DoesNotContain(215000, ServerCleared());
	}

	// The card with its weapon in its one reserve slot, as a player's card comes.
	static CardInfo Armed(CardInfo card)
	{
		card.weaponReserve = new[] { new CardWeapon { weaponid = card.weaponid } };
		return card;
	}

	// BattleParam: an enemy's HP and attack are percentages of its master values (attack kept at a
	// tenth) times the rule's strength; a card fights with its HP and a tenth of its ATK, half as
	// much again in a quest that names its character.
	[Fact]
	public void EnemyAndCardStatsTakeTheEntrysRates()
	{
		DataManager.battle.rule = new daBattleRule { strength = 2f };
		var goblin = new BattleParam();
		goblin.CreateEnemy(new EnemyInfo { eneid = 9001, hp = 150, attack = 200 });
		Assert.Equal(500 * 3 / 2 * 2, goblin.hpMax);
		Assert.Equal(100 / 10 * 2 * 2, goblin.normalAtk);

		DataManager.quest.findDigest(215000).relation_id = new[] { 7015 };
		DataManager.quest.enterQuest(215000);
		var hero = new BattleParam();
		hero.CreatePlayer(Armed(DataManager.user.player.GetCardInfoByIndex(1)), false, false, false, null);
		var swordsman = new BattleParam();
		swordsman.CreatePlayer(Armed(DataManager.user.player.GetCardInfoByIndex(2)), false, false, false, null);
		Assert.Equal(1600, hero.hpMax);
		Assert.Equal(450 / 10 * 3 / 2, hero.normalAtk);
		Assert.Equal(300 / 10, swordsman.normalAtk);
	}

	// CharaMarker: an area skill's cells lie around the fighter's own cell (x counted across the
	// field's width, z across its depth), row by row from the pattern's bits.
	[Fact]
	public void AreaSkillRangeMarksTheCellsAroundTheFighter()
	{
		BattleManager battle = EnterQuest();
		battle.PauseGame(true);
		CharaBehavior fighter = battle.GetMemberList(eCharaType.PLAYER, true, false, true, true)[0];
		fighter.cachedTransform.position = GroundManager.GetPos(4, 1);
		fighter._param.atvSkillID = (int)SKILL_TYPE.SNIPE_AREA;
		// Row 1 of the pattern is the fighter's row: its own cell and the one ahead; row 2 the cell
		// below.
		fighter._param.skillparam2 = (1 << bhSkillUtil.AREA_WIDTH) | (1 << bhSkillUtil.AREA_WIDTH + 1) | (1 << 2 * bhSkillUtil.AREA_WIDTH);

		var square = new GameObject("Square");
		square.AddComponent<MeshRenderer>();
		fighter.GetComponent<CharaMarker>().DispSkillRange(square, new GameObject("Circle"));
		Vector3[] marked = GameObject.FindGameObjectsWithTag("RangeMark").Select(g => g.transform.position).OrderBy(p => p.x).ThenBy(p => p.z).ToArray();
		Assert.Equal(new[] { GroundManager.GetPos(3, 1), GroundManager.GetPos(4, 1), GroundManager.GetPos(4, 2) }, marked);
	}

	// Skill flags are 64-bit: the master's flag keeps the bits past 31 (bullet, poison, magic
	// circle) apart, and the weapon mask keeps only the weapon bits.
	[Fact]
	public void SkillFlagsKeepEveryBitOfTheMaster()
	{
		long flag = (1L << (int)ATTACK_FLAG.ISBULLET) | (1L << (int)ATTACK_FLAG.ISMAGICCIRCLE) | (1L << (int)ATTACK_FLAG.WEAPON_RIFLE) | (1L << (int)ATTACK_FLAG.POISON);
		var master = new daSkill_J();
		MiniJSON.Json.ToObject(master, (Dictionary<string, object>)MiniJSON.Json.Deserialize("{\"skilllist\":[{\"skillid\":9,\"flag\":" + flag + "}]}"));
		var skills = new daSkill();
		master.ToObject(skills);
		skills.SortList();
		long read = skills.get(9).flag;

		Assert.Equal(flag, read);
		Assert.True(Constants.GetAttackFlag(read, ATTACK_FLAG.ISBULLET));
		Assert.False(Constants.GetAttackFlag(read, ATTACK_FLAG.IGNOREWALL));
		Assert.True(Constants.GetAttackFlag(read, ATTACK_FLAG.ISMAGICCIRCLE));
		Assert.Equal(1L << (int)ATTACK_FLAG.WEAPON_RIFLE, Constants.MaskAttackFlagWeapon(read));
		Assert.Equal(1L << (int)ATTACK_FLAG.POISON, read & Constants.sAttackFlagBadStatusMask);
	}
}
