using System;
using UnityEngine;
using Xunit;

// The lottery (SeqLottery) and story (SeqEvent) sequences against the server stand-in: a draw at a bar
// ends on the reward screen with the card drawn, and a quest's drama plays before its battle.
public class LotteryEventTests : IDisposable
{
	readonly PlayerSession _session = new PlayerSession();

	public void Dispose()
	{
		_session.Dispose();
	}

	[Fact]
	public void DrawAtABarSpendsThePointsAndShowsTheDrawnCard()
	{
		SeqLottery.SetGlobalMode();
		SequenceManager.ChangeSequence("Lottery");
		HostProgram.RunUntilIdle();
		Assert.Null(HostProgram.Touch("btnBarIcon_0/BtnIcon"));
		Assert.Contains("LotteryEvent/DialogTxt: 哎呀，", HostProgram.RunUntilIdle());
		// the keeper's talk: each touch shows a page whole or turns it
		while (HostProgram.Touch("BtnDrawPoint") != null) {
			PlayerSession.TouchScreen();
			HostProgram.RunUntilIdle();
		}
		Assert.Contains("Lottery/NullDraw/TxtPoint: 阿尔卡纳点数 200", HostProgram.ScreenText());
		PlayerSession.RunUntil(() => Application.loadedLevelName == "Reward");

		CardInfo drawn = DataManager.user.player.card[DataManager.user.player.card.Length - 1];
		Assert.Equal(0, DataManager.user.player.gachaPt);
		Assert.Contains("PanelGachaEffect(Clone)/NullGachaEffect/EffectLabel", HostProgram.RunUntilIdle());
		PlayerSession.TouchScreen();
		PlayerSession.RunUntil(() => HostProgram.ScreenText().Contains("RewardCard(Clone)/NullCard/TxtName: " + PartyManager.GetCardName(drawn)));
		Assert.Equal("Lottery", SequenceManager.GetLastSequenceName());
	}

	[Fact]
	public void QuestDramaPlaysItsLinesThenTheBattleFollows()
	{
		PlayerSession.Request(done => DataManager.accessor.questEntry(done, QuestType.Main, 210001));
		Assert.True(DataManager.battle.hasDrama);
		SeqEvent.SetDramaInfo(DataManager.battle.drama.dramaID, DataManager.battle.drama.chapter, false, DataManager.battle.drama);
		SequenceManager.ChangeSequence("Event", TransitionType.FadeWait);

		Assert.Contains("PanelDramaViewer(Clone)/TxtDialog: 菲娜：" + DataManager.user.player.heroName + "，前面有哥布林！", HostProgram.RunUntilIdle());
		Assert.Null(HostProgram.Touch("PanelDramaViewer(Clone)"));
		Assert.Contains("TxtDialog: 菲娜：它们挡住了去村子的路。\\n一起把它们赶走吧！", HostProgram.RunUntilIdle());
		Assert.Equal("Event", Application.loadedLevelName);
		Assert.Null(HostProgram.Touch("PanelDramaViewer(Clone)"));
		PlayerSession.RunUntil(() => Application.loadedLevelName.StartsWith("Battle"));
	}
}
