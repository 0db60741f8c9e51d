using System;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;
using static PlayerSession;

// The conquest event: the expedition window's block banners, and a stronghold attacked from the
// conquest town on the server stand-in.
public class ConquestTests : IDisposable
{
	readonly PlayerSession _session;

	public ConquestTests()
	{
		_session = new PlayerSession("conquest");
	}

	public void Dispose()
	{
		_session.Dispose();
	}

	// With the player's data (as the title takes it), from area 1 to the conquest town; the
	// expedition window opens with its first tip, which is closed.
	static string ToConquestTown()
	{
		PlayerSession.Request(done => DataManager.accessor.updateAllData(done));
		SequenceManager.ChangeSequence("Map");
		HostProgram.RunUntilIdle();
		Assert.Equal("Map", Application.loadedLevelName);
		Tap("Button_HomeSelect");
		Tap("AreaIcon_0001");
		Assert.Contains("Tips：开始讨伐战！", Tap("Button_Conquest"));
		return Tap("Panel_Common(Clone)/OKButton");
	}

	static JsonNode ServerConquest()
	{
		return GameServer.Data.BySid(DataManager.session.sid)["conquest"];
	}

	[Fact]
	public void Stronghold_attack_enters_with_the_party_and_mode_chosen()
	{
		Assert.Contains("挑战此次讨伐", ToConquestTown());
		Assert.Contains("NamePlate/TxtField: 港町", Tap("StartButton"));
		Assert.Contains("TxtQuestName: 魔神之塔", Tap("ConquestListItem_02"));
		Tap("BtnFullAttack");
		Tap("BtnNoHelper");
		// The third conquest party.
		Tap("Collider_R");
		Tap("Collider_R");
		Tap("Panel_PartyCheck/StartButton");

		// The battle is the stronghold's, fought by the party chosen with the full attack's boost,
		// which took a courage point.
		Assert.StartsWith("Battle", Application.loadedLevelName);
		JsonNode entry = GameServer.Data.BySid(DataManager.session.sid)["entry"];
		Assert.Equal(2, (int)entry["mode"]);
		Assert.Equal(2, (int)entry["id"]);
		Assert.Equal(2, (int)ServerConquest()["param"][1]["deck_id"]);
		Assert.Equal(1.2f, DataManager.battle.rule.atk_up, 3);
		Assert.Equal(4, DataManager.conquest.braveNow);
		Assert.True((bool)ServerConquest()["data"]["trying"]);
	}

	[Fact]
	public void With_no_courage_a_full_attack_opens_the_recovery_and_a_normal_one_goes_on()
	{
		ToConquestTown();
		Tap("StartButton");
		int empty = GameServer.Server.Now + 5 * 1800;
		ServerConquest()["data"]["cmdRefillTime"] = empty;
		DataManager.conquest.data.cmdRefillTime = empty;

		Tap("ConquestListItem_01");
		Assert.Contains("Panel_RecoverSelect", Tap("BtnFullAttack"));
		Assert.Null(GameObject.Find("Panel_HelperSelect"));

		Tap("Panel_RecoverSelect(Clone)/NullWindow/Button_Close");
		Tap("ConquestListItem_01");
		Assert.Contains("Panel_HelperSelect", Tap("BtnRushSelect"));
	}

	static PanelConquestStageList StageList(int blocks, int currentStage)
	{
		ConquestExpenditionData data = new ConquestExpenditionData();
		data.blocks = new ConquestBlockData[blocks];
		for (int i = 0; i < blocks; i++) {
			data.blocks[i] = new ConquestBlockData();
			data.blocks[i].title = "B" + i;
			data.blocks[i].start_expedition_cnt = 2 * i + 1;
		}
		data.subjugation_id = 1;
		data.last_expedition_cnt = 2 * blocks;
		DataManager.conquest.expendition = new ConquestExpenditionData[] { data };

		GameObject go = new GameObject("StageBGList");
		PanelConquestStageList list = go.AddComponent<PanelConquestStageList>();
		list._gridPartyItems = new GameObject("GridItems").AddComponent<UIGrid>();
		list._gridPartyItems.transform.parent = go.transform;
		list._gridPartyItems.cellWidth = 1152;
		list._nullGridItems = new GameObject[3];
		list._bgList = new UITexture[3];
		list._stageTitle = new UILabel[3];
		for (int i = 0; i < 3; i++) {
			list._nullGridItems[i] = new GameObject("Item_" + i);
			list._nullGridItems[i].transform.parent = list._gridPartyItems.transform;
			list._bgList[i] = list._nullGridItems[i].AddComponent<UITexture>();
			GameObject title = new GameObject("Title");
			title.transform.parent = list._nullGridItems[i].transform;
			list._stageTitle[i] = title.AddComponent<UILabel>();
		}
		list.Initialize(data, currentStage);
		go.SetActive(true);
		return list;
	}

	// The banners from left to right once the slide has ended.
	static string Slots(PanelConquestStageList list)
	{
		Engine.Run(10);
		string[] slots = new string[3];
		for (int i = 0; i < 3; i++) {
			int slot = Mathf.RoundToInt(list._nullGridItems[i].transform.localPosition.x / 1152f);
			slots[slot] = list._stageTitle[i].text;
		}
		return string.Join(" ", slots);
	}

	[Fact]
	public void Stage_list_pages_blocks_round_both_ways_past_the_first_block()
	{
		PanelConquestStageList list = StageList(3, 2);
		Assert.Equal("B2 B0 B1", Slots(list));
		Assert.Equal(0, list.getCurrentBlockNum());

		// Back past the first block: the last block comes round, and on.
		list.FlickList(10, false);
		Assert.Equal("B1 B2 B0", Slots(list));
		Assert.Equal(2, list.getCurrentBlockNum());
		list.FlickList(10, false);
		Assert.Equal("B0 B1 B2", Slots(list));
		list.FlickList(10, false);
		Assert.Equal("B2 B0 B1", Slots(list));

		// Forward again from there, over the first block.
		list.FlickList(-10, false);
		Assert.Equal("B0 B1 B2", Slots(list));
		Assert.Equal(1, list.getCurrentBlockNum());
		list.FlickList(-10, false);
		Assert.Equal("B1 B2 B0", Slots(list));
		Assert.Equal(2, list.getCurrentBlockNum());
	}
}
