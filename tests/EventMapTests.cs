using System;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;
using static PlayerSession;

// The events the map shows: the cover event's panel, missions of the quick information window and
// the raid, on the server stand-in.
public class EventMapTests : IDisposable
{
	readonly PlayerSession _session;

	public EventMapTests()
	{
		_session = new PlayerSession("eventmap");
	}

	public void Dispose()
	{
		_session.Dispose();
	}

	// With the player's data (as the title takes it), the map opens on the home screen.
	static void ToMap()
	{
		PlayerSession.Request(done => DataManager.accessor.updateAllData(done));
		SequenceManager.ChangeSequence("Map");
		HostProgram.RunUntilIdle();
		Assert.Equal("Map", Application.loadedLevelName);
	}

	static JsonNode ServerPlayer()
	{
		return GameServer.Data.BySid(DataManager.session.sid)["user"]["player"];
	}

	[Fact]
	public void Cover_panel_counts_the_points_to_the_next_reward_as_points_rise()
	{
		GameObject obj = UnityEngine.Object.Instantiate(Resources.Load("2D/Prefab/NetEvent/Panel_Travel_Window")) as GameObject;
		AreaCompState state = obj.GetComponent<AreaCompState>();
		GameObject row = obj.transform.Find("NullRewardInfo").gameObject;
		UILabel rest = row.transform.Find("RewardRestPt").GetComponent<UILabel>();
		state.Initialize("E");

		state.SetVictoryPoint(20, 100);
		Assert.Equal("80pt", rest.text);
		// The reward aimed at stays, the points rise.
		state.SetVictoryPoint(70, 100);
		Assert.Equal("30pt", rest.text);
		Assert.Equal("70pt", obj.transform.Find("WinPoint").GetComponent<UILabel>().text);
		// Reached: no row until the next reward is set.
		state.SetVictoryPoint(100, 100);
		Assert.False(row.activeSelf);
		state.SetVictoryPoint(100, 250);
		Assert.True(row.activeSelf);
		Assert.Equal("150pt", rest.text);
	}

	[Fact]
	public void Mission_reward_reaches_the_player_and_go_leads_to_the_quests_town()
	{
		ToMap();
		Assert.Equal(10, (int)ServerPlayer()["soulStone"]);
		string screen = Tap("Button_QuickInfo");
		Assert.Contains("MissionListItem_00/ItemRoot/NullClearMsg/ClearItemName: 精灵石 x 1", screen);

		// The cleared mission gives its stone and leaves the list.
		screen = Tap("MissionListItem_00/ItemRoot/BtnItem");
		Assert.Equal(11, (int)ServerPlayer()["soulStone"]);
		Assert.Equal(11, DataManager.user.player.soulStone);
		Assert.DoesNotContain("初次出击", screen);

		// The next one links a quest the player can play: its detail's go leads to its town.
		Assert.Contains("MissionListItem_00/ItemRoot/Title: 村之委托", screen);
		Tap("MissionListItem_00/ItemRoot/BtnItem");
		screen = Tap("MissionListItem_00/ItemRoot/DetailWindow/BtnGo");
		Assert.Equal(1, SeqMap._currentAreaID);
		Assert.Equal(1, SeqMap._currentTownID);
		Assert.Contains("Panel_Town/NullList/GridQuest/QuestItem_01/Label_Name: 村之委托", screen);
	}

	[Fact]
	public void Raid_entry_from_the_raid_town_spends_soul()
	{
		ToMap();
		Tap("Button_HomeSelect");
		Tap("AreaIcon_0001");
		Assert.Contains("RaidItem_01/Label_Name: 冰之魔神", Tap("Button_Boss"));
		Tap("RaidItem_01");
		Tap("BtnNoHelper");
		Tap("Panel_PartyCheck/StartButton");

		Assert.StartsWith("Battle", Application.loadedLevelName);
		JsonNode entry = GameServer.Data.BySid(DataManager.session.sid)["entry"];
		Assert.Equal(1, (int)entry["mode"]);
		Assert.Equal(2, (int)entry["id"]);
		// One soul of three is spent: it comes back in config power_recover (1800 s).
		Assert.InRange((int)ServerPlayer()["pwrRefillTime"] - GameServer.Server.Now, 1790, 1800);
		Assert.Equal(2, DataManager.user.player.powerNow);

		// The boss is too strong: given up, the map comes back with the raid town's list put away,
		// and the next town lists its quests again.
		RunUntil(() => HostProgram.Find("CancelButton") != null);
		Tap("CancelButton");
		Tap("OKButton");
		Assert.Equal("Map", Application.loadedLevelName);
		Tap("BtnExit");
		Assert.Contains("QuestItem_00/Label_Name: 轮盘挑战", Tap("Landmark_11"));
	}

	[Fact]
	public void First_raid_boss_falls_to_a_new_players_party_and_pays_its_rewards()
	{
		ToMap();
		Tap("Button_HomeSelect");
		Tap("AreaIcon_0001");
		Assert.Contains("RaidItem_00/Label_Name: 炎之魔神", Tap("Button_Boss"));
		Tap("RaidItem_00");
		Tap("BtnNoHelper");
		Assert.Null(HostProgram.Touch("Panel_PartyCheck/StartButton"));

		// Won: the win panel counts the boss's gold in, its treasure reaches the player, the map follows.
		RunUntil(() => HostProgram.ScreenText().Contains("ResultPanel1/TreasureGold: 5,500G"));
		Assert.Equal(80, DataManager.battle.earning.exp);
		Assert.Equal(3, (int)ServerPlayer()["item"][2]);
		RunUntil(() => Application.loadedLevelName == "Map");
	}

	[Fact]
	public void Cover_area_from_the_home_select_opens_with_its_story_then_its_points_rise()
	{
		ToMap();
		Tap("Button_HomeSelect");
		Assert.Contains("战之年代记，开幕！", Tap("AreaIcon_1001"));
		Tap("PanelDramaViewer(Clone)");
		string screen = Tap("PanelDramaViewer(Clone)");
		Assert.Contains("Panel_Travel_Window(Clone)/WinPoint: 0pt", screen);
		Assert.Contains("RewardRestPt: 100pt", screen);
		Assert.Contains("NullFeverInfo/FeverTimeLeft", Tap("FadeBG"));

		// A won quest of the event brings its points (50 first clear, 30 treasure) back to the area.
		Tap("Landmark_1001");
		Tap("QuestItem_00");
		Tap("BtnNoHelper");
		Tap("Panel_PartyCheck/StartButton");
		RunUntil(() => Application.loadedLevelName == "Map");
		Assert.Contains("Panel_Travel_Window(Clone)/WinPoint: 80pt", HostProgram.RunUntilIdle());
	}
}
