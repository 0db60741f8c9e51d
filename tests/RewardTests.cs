using System;
using UnityEngine;
using Xunit;

// The reward screen (SeqReward) on the cards the server stand-in hands over from the present box:
// one card at a time, skip to the list, a card's detail from the list, and the exit the code names.
public class RewardTests : IDisposable
{
	readonly PlayerSession _session = new PlayerSession();

	public void Dispose()
	{
		_session.Dispose();
	}

	[Fact]
	public void PresentCardsShowOneByOneSkipShowsTheListAndOKLeavesForTheMap()
	{
		// the new player's box holds a new character (法师奥兹); two more of one the player holds join it, and a
		// material card with no character (见习之书)
		PlayerSession.Request(done => DataManager.accessor.debugAddItemToPresent(done,
			"/dev/debug/present?title=t&text=t&present[0][type]=card&present[0][id]=1001&present[0][val]=2&present[1][type]=chara_rf&present[1][id]=1&present[1][val]=1"));
		long[] cards = Array.ConvertAll(Array.FindAll(DataManager.user.player.presentList, p => p.data.isCardType), p => p.idx);
		PlayerSession.Request(done => DataManager.accessor.receivePresent(done, cards));
		Assert.Equal(4, SeqReward.GetCardListNum());
		string error = null;
		Application.RegisterLogCallback((text, stack, type) => { if (type == LogType.Exception) error = text; });

		SequenceManager.ChangeSequence("Reward");
		string screen = HostProgram.RunUntilIdle();
		Assert.Contains("RewardCard(Clone)/NullCard/TxtName: 法师奥兹", screen);
		Assert.Contains("RewardCard(Clone)/NullCard/NewIcon: NEW", screen);

		PlayerSession.TouchScreen();
		screen = HostProgram.RunUntilIdle();
		Assert.Contains("RewardCard(Clone)/NullCard/TxtName: 剑士艾尔", screen);
		Assert.DoesNotContain("法师奥兹", screen);
		Assert.DoesNotContain("NEW", screen);

		// the last card is not new, so skip passes it and shows the list of all three
		Assert.Null(HostProgram.Touch("BtnSkip"));
		screen = HostProgram.RunUntilIdle();
		Assert.DoesNotContain("RewardCard", screen);
		Assert.Contains("GetCardItem_0/TxtName: 法师奥兹", screen);
		Assert.Contains("GetCardItem_2/TxtName: 剑士艾尔", screen);

		Assert.Null(HostProgram.Touch("GetCardItem_0"));
		screen = HostProgram.RunUntilIdle();
		Assert.Contains("UI_Root_CharaInfo/NullPanel/TxtName: 法师奥兹", screen);
		Assert.Contains("UI_Root_CharaInfo/NullPanel/TxtWeapon: 第1武器", screen);
		Assert.Null(HostProgram.Touch("BtnBack"));
		Assert.Contains("GetCardItem_1/TxtName: 剑士艾尔", HostProgram.RunUntilIdle());

		// a material card's detail has its name and rarity, and no level, figures or weapon
		Assert.Null(HostProgram.Touch("GetCardItem_3"));
		screen = HostProgram.RunUntilIdle();
		Assert.Null(error);
		Assert.Contains("UI_Root_CharaInfo/NullPanel/TxtName: 见习之书", screen);
		Assert.Contains("UI_Root_CharaInfo/NullPanel/TxtRarity: ★\n", screen);
		Assert.DoesNotContain("TxtLv", screen);
		Assert.DoesNotContain("BtnWeapon", screen);
		Assert.Null(HostProgram.Touch("BtnBack"));
		HostProgram.RunUntilIdle();

		// no sequence the exits name came before, so OK leaves for the map
		Assert.Null(HostProgram.Touch("Panel_GetCardList(Clone)/BtnOK"));
		PlayerSession.RunUntil(() => Application.loadedLevelName == "Map");
		Assert.Equal("Reward", SequenceManager.GetLastSequenceName());
		Assert.Equal(0, SeqReward.GetCardListNum());
	}
}
