using System;
using UnityEngine;
using Xunit;

// The conquest event's expedition window: the block banners of PanelConquestStageList.
public class ConquestTests : IDisposable
{
	public ConquestTests()
	{
		Engine.Reset();
		DataManager.CreateInstance();
	}

	public void Dispose()
	{
		Engine.Reset();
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
