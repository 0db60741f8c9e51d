using System;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;
using static PlayerSession;

// The present box (SeqPresent) and the friends screen (SeqFriend) as a user goes through them against
// the server stand-in, whose new player holds presents of each kind, a friend and two requests.
public class PresentFriendTests : IDisposable
{
	readonly PlayerSession _session = new PlayerSession();

	public void Dispose()
	{
		_session.Dispose();
	}

	static JsonObject ServerPlayer()
	{
		return GameServer.Data.BySid(DataManager.session.getSID());
	}

	[Fact]
	public void ReceivingTheCheckedPresentsMovesThemToThePlayer()
	{
		SequenceManager.ChangeSequence("Present");
		string screen = HostProgram.RunUntilIdle();
		// newest first: gold, fruit, card, stones
		Assert.Contains("PresentItem_0000/NullItem/PresentTitle: 活动奖励", screen);
		Assert.Contains("PresentItem_0003/NullItem/PresentTitle: 新手礼物", screen);
		Tap("PresentItem_0000/NullItem/CheckBox");
		Assert.Contains("NumSelected: 2/20", Tap("PresentItem_0003/NullItem/CheckBox"));

		screen = Tap("BtnGetSelected");
		Assert.Contains("Message: ID_MSG_ACCEPT_PRESENT", screen);
		Assert.Contains("NumStone: 15 ID_UI_COUNT", screen);
		JsonNode pl = ServerPlayer()["user"]["player"];
		Assert.Equal(15, (int)pl["soulStone"]);
		Assert.Equal(2, ((JsonArray)pl["presentList"]).Count);
		Assert.Equal(2, DataManager.user.player.presentList.Length);

		screen = Tap("Panel_Common/OKButton");
		Assert.Contains("PresentItem_0001/NullItem/PresentTitle: 新手礼物", screen);
		Assert.DoesNotContain("PresentItem_0002", screen);
	}

	[Fact]
	public void SearchingAnUnknownIdShowsNotFoundAndAnEmptyFieldIsRefused()
	{
		SequenceManager.ChangeSequence("Friend");
		HostProgram.RunUntilIdle();
		Tap("TabSearch");
		Assert.False(GameObject.Find("SearchButton").GetComponent<UIButton>().isEnabled);

		UICamera.Notify(GameObject.Find("InputID"), "OnInput", "424242\n");
		string screen = Tap("SearchButton");
		Assert.Contains("Message: ID_MSG_CORRESP_PLAYER_NOT_FOUND", screen);
	}

	// A friend request answered after the search panel has gone still hides the connecting icon,
	// whose touch block would hold the screen.
	[Fact]
	public void ARequestAnsweredAfterTheSearchPanelHasGoneHidesTheConnectingIcon()
	{
		SequenceManager.CreateLoadingTransition();
		SequenceManager.ChangeSequence("Friend");
		HostProgram.RunUntilIdle();
		Tap("TabSearch");
		UICamera.Notify(GameObject.Find("InputID"), "OnInput", "900003\n");
		Tap("SearchButton");
		Tap("FriendlListItem(Clone)/NullItem/Button1");
		GameObject panel = UnityEngine.Object.FindObjectOfType<PanelFriendSearch>().gameObject;
		Assert.Null(HostProgram.Touch("PanelSearch/Panel_Common(Clone)/OKButton"));
		GameObject icon = UnityEngine.Object.FindObjectOfType<LoadingTransition>()._connectingIcon;
		Assert.True(icon.activeSelf);
		UnityEngine.Object.DestroyImmediate(panel);

		HostProgram.RunUntilIdle();
		Assert.False(icon.activeSelf);
	}

	[Fact]
	public void AcceptingARequestAddsTheFriend()
	{
		SequenceManager.ChangeSequence("Friend");
		string screen = HostProgram.RunUntilIdle();
		// two requests wait, so the requests page opens; the chat button stays hidden (no board)
		Assert.Contains("FriendReqNum: 2", screen);
		Assert.Null(GameObject.Find("ChatButton"));
		FriendInfo asking = GameObject.Find("FriendListItem_000").GetComponent<FriendListItem>().friendInfo;
		Assert.Contains("FriendListItem_000/NullItem/FriendName: " + asking.name, screen);

		Tap("FriendListItem_000/NullItem/Button1");
		screen = Tap("PanelNotice/Panel_Common(Clone)/OKButton");
		Assert.Contains("FriendReqNum: 1", screen);
		Assert.DoesNotContain(asking.name, screen);
		Assert.Contains((JsonArray)ServerPlayer()["friends"], u => (long)u == asking.uid);
		Assert.Equal(2, DataManager.user.player.friendCnt);

		screen = Tap("TabManage");
		Assert.Contains("FriendName: " + asking.name, screen);
	}
}
