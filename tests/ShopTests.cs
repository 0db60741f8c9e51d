using System;
using System.Text.Json.Nodes;
using Xunit;
using static PlayerSession;

// The shop (SeqShop) as a user goes through it against the server stand-in: goods bought for stones,
// the purchase limit, and the stone shop whose payment stays unpaid.
public class ShopTests : IDisposable
{
	readonly PlayerSession _session = new PlayerSession();

	public void Dispose()
	{
		_session.Dispose();
	}

	static JsonNode ServerPlayer()
	{
		return GameServer.Data.BySid(DataManager.session.getSID())["user"]["player"];
	}

	// The shop opened past its first-visit guide.
	static string OpenShop()
	{
		SequenceManager.ChangeSequence("Shop");
		Assert.Contains("Panel_Common/TitleText: ■", HostProgram.RunUntilIdle());
		return Tap("Panel_Common/OKButton");
	}

	// Buys count of the good in that row: the drum roll's entry count, then OK on the question.
	static string Buy(string row, int count)
	{
		Tap(row);
		Assert.Contains("Message: ID_MSG_BUY_ITME_WITH_SOULSTONE", Tap("DrumRollItem_0" + count));
		return Tap("Panel_Common(Clone)/OKButton");
	}

	[Fact]
	public void BuyingTwoSpendsTheStonesTheServerAnswersAndShowsDone()
	{
		string screen = OpenShop();
		Assert.Contains("StoneNum: x 10", screen);
		Assert.Contains("ShopListItem_000/ItemTitle: 体力果实", screen);
		int fruits = (int)ServerPlayer()["item"][1];

		screen = Buy("ShopListItem_000", 2);
		Assert.Contains("Message: ID_MSG_PURCHASE_DONE", screen);
		Assert.Contains("StoneNum: x 8", screen);
		Assert.Equal(8, (int)ServerPlayer()["soulStone"]);
		Assert.Equal(fruits + 2, (int)ServerPlayer()["item"][1]);
		// a good of limit 0 is unlimited for the list as for the drum roll
		Assert.Contains("ShopListItem_003/ItemRemain: ----", screen);
	}

	[Fact]
	public void OverTheLimitShowsTheLimitMessageAndSpendsNothing()
	{
		OpenShop();
		// two of the five allowed were bought elsewhere after the list was shown: the list still offers five
		PlayerSession.Request(done => DataManager.accessor.purchaseShopItem(done, 2, 2));
		string screen = Buy("ShopListItem_001", 5);
		Assert.Contains("Message: ID_MSG_CAUSE_REACH_LIMITID_MSG_CANT_DONE_PURCHASE", screen);
		Assert.Equal(8, (int)ServerPlayer()["soulStone"]);
		Assert.Contains("ShopListItem_001/ItemRemain: ID_UI_AFTER3ID_UI_COUNT", Tap("Panel_Common(Clone)/OKButton"));
	}

	[Fact]
	public void StonePurchaseEndsUnpaid()
	{
		OpenShop();
		string screen = Tap("PurchaseStone");
		Assert.Contains("ShopItem_00/ItemName: 精灵石×1", screen);
		screen = Tap("ShopItem_01");
		Assert.Contains("Message: " + "Payment is not available (stand-in).", screen);
		Assert.Equal(10, DataManager.user.player.soulStone);
		Assert.Equal(10, (int)ServerPlayer()["soulStone"]);
	}
}
