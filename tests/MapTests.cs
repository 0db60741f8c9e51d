using System;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;
using static PlayerSession;

// The map as a user goes through it, from the login: world, area, town, quest, helper, party and
// into the battle, with the AP spent on the server stand-in.
public class MapTests : IDisposable
{
	readonly PlayerSession _session = new PlayerSession();

	// The map's pictures are fetched from the stand-in too.
	public MapTests()
	{
		Environment.SetEnvironmentVariable("GAME_SERVER", GameServer.Server.BaseUrl);
	}

	public void Dispose()
	{
		Environment.SetEnvironmentVariable("GAME_SERVER", null);
		_session.Dispose();
	}

	// This test's player on the server stand-in (each test logs in as a new one).
	static JsonNode ServerPlayer()
	{
		return GameServer.Data.BySid(DataManager.session.sid)["user"]["player"];
	}

	// The AP as the server stand-in counts it.
	static int ServerAP()
	{
		JsonNode pl = ServerPlayer();
		int fill = (int)pl["stmRefillTime"] - GameServer.Server.Now;
		int max = (int)pl["staminaMax"];
		return fill <= 0 ? max : max - (fill + 299) / 300;
	}

	// The session's player, past the tutorial: the map opens on the home screen.
	static void ToMap()
	{
		SeqMap.ClearMapStaticValues();
		SequenceManager.ChangeSequence("Map");
		HostProgram.RunUntilIdle();
		Assert.Equal("Map", Application.loadedLevelName);
	}

	// Home select, area 1, its first town, the errand quest there (AP 2, no drama).
	static string ToQuest()
	{
		Tap("Button_HomeSelect");
		Tap("AreaIcon_0001");
		Tap("Landmark_1");
		foreach (UILabel label in UnityEngine.Object.FindObjectsOfType<UILabel>())
			if (label.text == "村之委托" && label.gameObject.activeInHierarchy)
				return Tap(label.transform.parent.name);
		throw new Xunit.Sdk.XunitException("no quest 村之委托 in the town");
	}

	// No helper, the first party, start.
	static string ToBattle()
	{
		Tap("BtnNoHelper");
		return Tap("Panel_PartyCheck/StartButton");
	}

	[Fact]
	public void QuestFromTheWorldMapEntersTheBattleOnItsFieldWithTheAPSpent()
	{
		ToMap();
		Assert.Equal(20, ServerAP());
		// The errand's steps on the 5 x 7 field, as the server would answer them: its first play loads its first step's scene.
		DataManager.quest.findDigest(215000).field_type = new[] { 4, 4, 4 };
		ToQuest();
		ToBattle();
		Assert.Equal("Battle0507", Application.loadedLevelName);
		Assert.Equal(18, ServerAP());
		Assert.Equal(215000, (int)GameServer.Data.BySid(DataManager.session.sid)["entry"]["id"]);
	}

	// Back in the town from the won errand (after its story), its clear box holds the errand's own reward, which the server paid.
	[Fact]
	public void TheTownsClearBoxHoldsTheRewardOfTheQuestWon()
	{
		ToMap();
		int cut = (int)ServerPlayer()["item"][16];
		ToQuest();
		ToBattle();
		RunUntil(() => Application.loadedLevelName == "Reward");
		HostProgram.RunUntilIdle();
		Tap("screen");
		Tap("BtnBack");
		Tap("PanelDramaViewer(Clone)");
		Tap("PanelDramaViewer(Clone)");
		Assert.Contains("Panel_GetItem/TxtItemName0: 体力果实切片 x 2", Tap("BtnQuestClear"));
		Assert.Equal(cut + 2, (int)ServerPlayer()["item"][16]);
	}

	// A quest of area 2 (its town's first), with no helper: won, or given up from the pause.
	static void PlayAreaTwo(string town, bool win)
	{
		Tap(town);
		Tap("QuestItem_00");
		ToBattle();
		if (win) {
			RunUntil(() => Application.loadedLevelName == "Reward");
			HostProgram.RunUntilIdle();
			return;
		}
		Tap("_battleGUI/_pauseButton");
		Tap("CancelButton");
		Tap("OKButton");
		RunUntil(() => Application.loadedLevelName == "Map");
		HostProgram.RunUntilIdle();
	}

	// A first clear's card comes from the town's clear box on its own reward screen, after the drops; a box left
	// shut gives no card to a later screen; a given-up play puts out no box.
	[Fact]
	public void AFirstClearsCardComesFromTheClearBoxOnlyAfterAWin()
	{
		// the road to the lake (a route of the tutorial) behind the player, as after the tutorial's skip
		((JsonArray)GameServer.Data.BySid(DataManager.session.sid)["clear"]).Add(210102);
		Request(done => DataManager.accessor.updateAllData(done));
		ToMap();
		Tap("Button_HomeSelect");
		Tap("AreaIcon_0002");
		PlayAreaTwo("Landmark_3", true);
		string screen = HostProgram.ScreenText();
		Assert.Contains("RewardCard(Clone)/NullCard/TxtName: 剑之精髓", screen);
		Assert.DoesNotContain("法师奥兹", screen);
		// the drop's detail (after the weapon cards' first-time note), and back to the town
		Tap("screen");
		Tap("OKButton");
		Tap("screen");
		Tap("BtnBack");
		Assert.Equal("Map", Application.loadedLevelName);
		Assert.Null(HostProgram.Touch("BtnQuestClear"));
		RunUntil(() => Application.loadedLevelName == "Reward");
		Assert.Contains("RewardCard(Clone)/NullCard/TxtName: 法师奥兹", HostProgram.RunUntilIdle());
		Tap("screen");
		Tap("BtnBack");

		// the old well's first play given up, then won, its box left shut for a draw at the bar
		Tap("BtnExit");
		PlayAreaTwo("Landmark_4", false);
		Assert.NotNull(HostProgram.Touch("BtnQuestClear"));
		PlayAreaTwo("Landmark_4", true);
		Tap("screen");
		Tap("OKButton");
		Tap("screen");
		Tap("BtnBack");
		Assert.NotNull(HostProgram.Find("BtnQuestClear"));
		Tap("BtnExit");
		Tap("MenuButton_3");
		Tap("btnBarIcon_0/BtnIcon");
		while (HostProgram.Touch("BtnDrawPoint") != null)
			Tap("screen");
		RunUntil(() => Application.loadedLevelName == "Reward");
		HostProgram.RunUntilIdle();
		TouchScreen();
		CardInfo drawn = DataManager.user.player.card[DataManager.user.player.card.Length - 1];
		Assert.Contains("RewardCard(Clone)/NullCard/TxtName: " + PartyManager.GetCardName(drawn), HostProgram.RunUntilIdle());
	}

	[Fact]
	public void ShortOfAPTheFruitRecoversItAndTheQuestGoesOn()
	{
		ToMap();
		// One AP left, on the server and as the client last heard it.
		int refill = GameServer.Server.Now + 19 * 300;
		ServerPlayer()["stmRefillTime"] = refill;
		DataManager.user.player.stmRefillTime = refill;

		string screen = ToQuest();
		Assert.Contains("Panel_RecoverSelect", screen);
		Tap("RecoverItem_1");
		screen = Tap("Panel_Common/OKButton");
		Assert.Equal(2, (int)ServerPlayer()["item"][1]);
		Assert.Equal(20, ServerAP());

		ToBattle();
		Assert.StartsWith("Battle", Application.loadedLevelName);
		Assert.Equal(18, ServerAP());
	}

	[Fact]
	public void ShortOfAPWithOnlyCutFruitThePickerIsOffered()
	{
		ToMap();
		PlayerInfo player = DataManager.user.player;
		player.stmRefillTime = GameServer.Server.Now + 19 * 300;
		player.item[(int)Item.STAMINA] = 0;
		player.item[(int)Item.STAMINA2] = 0;
		player.soulStone = 0;
		Assert.True(player.item[(int)Item.STAMINA3] > 0);

		Assert.Contains("RecoverItem_2/ItemNum: " + player.item[(int)Item.STAMINA3], ToQuest());
	}

	[Fact]
	public void EachMainMenuEntryOpensItsSequence()
	{
		string[] sequences = { "Party", "Compose", "Lottery", "Friend", "Shop", "Option" };
		ToMap();
		for (int i = 0; i < sequences.Length; i++) {
			Tap("MenuButton_" + (i + 1));
			Assert.Equal(sequences[i], Application.loadedLevelName);
			SequenceManager.ChangeSequence("Map");
			HostProgram.RunUntilIdle();
		}
	}
}
