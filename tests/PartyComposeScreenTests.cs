using System;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;
using Xunit;
using static PlayerSession;

// The party and compose screens as a user taps them: the fusion's gold and success rate the compose
// screen shows for cards made here, two smelt cards refused, and a party, a supporter and a fusion saved
// on the game server stand-in.
public class PartyComposeScreenTests : IDisposable
{
	public void Dispose()
	{
		GameServer.Server.Stop();
		SeqCompose.ClearComposeData();
	}

	static Dictionary<string, object> Parse(string json)
	{
		return (Dictionary<string, object>)Json.Deserialize(json.Replace('\'', '"'));
	}

	// Base card 1 (level 20, rarity 3, a sword of stats 5); characters 2 and 3; reinforce cards 4 (sword,
	// 0.25) and 5 (axe, 0.5); smelt cards 6 and 7; evolve card 8 (into a rank 3 sword).
	static void MakeCards()
	{
		Engine.Reset();
		DataManager.CreateInstance();
		Json.ToObject(DataManager.chara, Parse(@"{ 'charainfo': [ { 'cid': 1, 'name': 'A', 'maxlv': 40, 'weaponid': 101 }, { 'cid': 2, 'name': 'B', 'maxlv': 40, 'weaponid': 101 } ] }"));
		DataManager.chara.SortList();
		Json.ToObject(DataManager.weapon, Parse(@"{
			'list': [ { 'id': 101, 'name': 'Sword', 'type': 0, 'rank': 1, 'attackMax': 10, 'criticalMax': 10, 'guardMax': 10 },
				{ 'id': 102, 'name': 'Great Sword', 'type': 0, 'rank': 3, 'attackMax': 20, 'criticalMax': 20, 'guardMax': 20 } ],
			'reinforce': [ { 'id': 501, 'name': 'R1', 'rarity': 1, 'type': 0, 'success_rate': 0.25 }, { 'id': 502, 'name': 'R2', 'rarity': 1, 'type': 1, 'success_rate': 0.5 } ],
			'weaponSk': [ { 'id': 601, 'name': 'S', 'rarity': 2 } ],
			'evolve': [ { 'id': 701, 'name': 'E', 'rarity': 2, 'evol_dst': 102 } ] }"));
		PlayerInfo p = new PlayerInfo();
		p.costMax = 30;
		p.cardMax = 40;
		p.card = new CardInfo[0];
		p.item[10] = 100000;
		int[] ids = { 1, 2, 2, 501, 502, 601, 601, 701 };
		CardType[] types = { CardType.Chara, CardType.Chara, CardType.Chara, CardType.WeaponReinforce, CardType.WeaponReinforce, CardType.WeaponSmelt, CardType.WeaponSmelt, CardType.WeaponEvolve };
		for (int i = 0; i < ids.Length; i++) {
			CardInfo c = new CardInfo(ids[i], types[i]);
			c.idx = i + 1;
			p.AddCard(c);
		}
		CardInfo b = p.GetCardInfoByIndex(1);
		b.lv = 20;
		b.rarity = 3;
		b.maxlv_now = 40;
		b.weaponAttack = 5;
		p.forms[0].mainForm[0] = 1;
		p.mainForm[0] = 1;
		DataManager.user.player = p;
		SequenceManager.ChangeSequence("Compose");
		Engine.Run(30);
	}

	static void PickBaseAndMaterials(params int[] materials)
	{
		Tap("EmptyBaseFrame");
		Tap("Card_0001");
		Tap("BtnSelResouce");
		foreach (int m in materials)
			Tap(string.Format("Card_{0:D4}", m));
		Tap("BtnDecideResource");
	}

	[Fact]
	public void ComposeShowsGoldAndWeaponSuccessRate()
	{
		MakeCards();
		PickBaseAndMaterials(2, 3, 4, 5);
		// characters: level 20 x 100 each; reinforce: rarity 3 x (stats 5 x 50 + 100) each
		Assert.Equal("6,100G", Label("TxtReqGoldVal"));
		// the best card counts whole, the axe card half (0.25), stats under 10 keep it all
		Assert.Equal("50%", Label("ReinSuccessRate"));

		Tap("BtnRemoveAll");
		Tap("BtnSelResouce");
		Tap("Card_0008");
		Tap("BtnDecideResource");
		// evolving into rank 3: rarity 3 x 2 x 5000
		Assert.Equal("30,000G", Label("TxtReqGoldVal"));
		Assert.Equal("Great Sword", Label("EvoName"));
	}

	[Fact]
	public void TwoSmeltCardsAreNotFused()
	{
		MakeCards();
		PickBaseAndMaterials(6, 7);
		Assert.Equal("60,000G", Label("TxtReqGoldVal"));
		Tap("BtnExecCompose");
		Assert.Equal("ID_MSG_SELECT_MULTI_WEAPON_SMELT_ARCANA", Label("Panel_Common/Message"));
		Tap("Panel_Common/OKButton");
		Assert.Equal(0, Engine.PendingRequests);
		Assert.Equal("Compose", Application.loadedLevelName);
		Assert.Equal(8, DataManager.user.player.card.Length);
	}

	[Fact]
	public void SupporterFromTheLevel40PresentSavedOnTheServer()
	{
		using var session = new PlayerSession();
		// the new player's card present comes at level 40, which opens supporters
		PresentInfo card = Array.Find(DataManager.user.player.presentList, p => p.data.isCardType);
		Request(done => DataManager.accessor.receivePresent(done, new[] { card.idx }));
		SequenceManager.ChangeSequence("Party");
		Engine.Run(30);
		Tap("Main_1/BtnSupporter");
		Tap("Card_0007");
		Assert.Equal("羁绊：法师奥兹", Label("Main_1/TxtSupporter"));
		Tap("BtnMap");
		RunUntil(() => Application.loadedLevelName == "Map");

		Request(done => DataManager.accessor.startLogin(done));
		Assert.Equal(new long[] { -1, 7, -1, -1 }, DataManager.user.player.supportersMain);
	}

	[Fact]
	public void PartySavedAndComposedOnTheServer()
	{
		using var session = new PlayerSession();
		// the sample player: cards 1, 2, 3 in the main row, 4 in the sub row, 5 and 6 free
		SequenceManager.ChangeSequence("Party");
		Engine.Run(30);
		Tap("BtnSwitch");
		Tap("Card_0003");
		Tap("Card_0004");
		Tap("BtnSwitch");
		Assert.Equal("空", Label("Sub_0/TxtName"));
		Tap("BtnCompose");
		RunUntil(() => Application.loadedLevelName == "Compose");

		// logged in again, the player's party is the one saved
		Request(done => DataManager.accessor.startLogin(done));
		Assert.Equal(new long[] { 1, 2, -1, -1 }, DataManager.user.player.mainForm);
		Assert.Equal(new long[] { -1, -1 }, DataManager.user.player.subForm);

		// cards 3 and 4, out of the party now, feed card 1
		PickBaseAndMaterials(3, 4);
		Tap("BtnExecCompose");
		Tap("Panel_Common/OKButton");
		RunUntil(() => Application.loadedLevelName == "ComposeResult");
		RunUntil(() => {
			FingerGestures.Tap(Vector2.zero);
			Engine.Run(20);
			return Label("Panel_LvUpChara(Clone)/NullInfo/TxtLv") != null;
		});
		Assert.Equal("Lv 1/40 > 3/40", Label("Panel_LvUpChara(Clone)/NullInfo/TxtLv"));
		Assert.Equal(4, DataManager.user.player.card.Length);
	}
}
