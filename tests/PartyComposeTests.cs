using System.Collections.Generic;
using MiniJSON;
using Xunit;

// The party and compose rules: PartyManager on cards made here (costs, membership, change flags,
// supporters, a card moved from another conquest party, what is sent), and the fusion's gold and
// success rate as the compose screen reckons them.
public class PartyComposeTests
{
	static Dictionary<string, object> Parse(string json)
	{
		return (Dictionary<string, object>)Json.Deserialize(json.Replace('\'', '"'));
	}

	// Characters 1-5 cost 3, 4, 5, 6, 30 (as supporters 1, 2, ...); 6 is a variant of 1. Cards 1-6 hold
	// characters 1-6, card 7 a second character 2. Party 0 (the main one) holds card 1.
	static PlayerInfo NewPlayer()
	{
		DataManager.CreateInstance();
		Json.ToObject(DataManager.chara, Parse(@"{
			'charainfo': [ { 'cid': 1, 'name': 'A', 'cost': 3, 'sup_cost': 1 }, { 'cid': 2, 'name': 'B', 'cost': 4, 'sup_cost': 2 },
				{ 'cid': 3, 'name': 'C', 'cost': 5, 'sup_cost': 3 }, { 'cid': 4, 'name': 'D', 'cost': 6, 'sup_cost': 4 },
				{ 'cid': 5, 'name': 'E', 'cost': 30, 'sup_cost': 5 }, { 'cid': 6, 'name': 'A2', 'cost': 3, 'sup_cost': 1 } ],
			'samechara': [ { 'cid': 6, 'src_cid': 1 } ] }"));
		DataManager.chara.SortList();
		PlayerInfo player = new PlayerInfo();
		player.costMax = 20;
		player.card = new CardInfo[0];
		int[] ids = { 1, 2, 3, 4, 5, 6, 2 };
		for (int i = 0; i < ids.Length; i++) {
			CardInfo card = new CardInfo(ids[i], CardType.Chara);
			card.idx = i + 1;
			card.lv = 40;
			player.AddCard(card);
		}
		player.forms[0].mainForm[0] = 1;
		player.mainForm[0] = 1;
		player.deck = new PartyDeck { mainForm0 = new long[] { 1, -1, -1, -1 } };
		DataManager.user.player = player;
		return player;
	}

	static CardInfo Card(long idx)
	{
		return DataManager.user.player.GetCardInfoByIndex(idx);
	}

	[Fact]
	public void MembersFillMainThenSubAndCostCountsSupporters()
	{
		PlayerInfo player = NewPlayer();
		PartyManager pm = new PartyManager(false);

		Assert.True(pm.ToggleMember(0, Card(2)));
		Assert.True(pm.ToggleMember(0, Card(3)));
		Assert.True(pm.ToggleMember(0, Card(4)));
		Assert.Equal(new long[] { 1, 2, 3, 4 }, player.forms[0].mainForm);
		Assert.Equal(18, pm.GetTotalPartyCost(0));
		// the same character (card 7 holds character 2, card 6 a variant of 1) and a cost above 20 are refused
		Assert.Equal(CardSelectState.SelectState.SameCharacter, pm.GetMemberState(0, Card(7)));
		Assert.Equal(CardSelectState.SelectState.SameCharacter, pm.GetMemberState(0, Card(6)));
		Assert.False(pm.ToggleMember(0, Card(5)));
		Assert.Equal(CardSelectState.SelectState.CostOver, pm.GetMemberState(0, Card(5)));

		// taking one out closes the main row up; the next one goes to the sub row only when main is full
		Assert.True(pm.ToggleMember(0, Card(2)));
		Assert.Equal(new long[] { 1, 3, 4, -1 }, player.forms[0].mainForm);
		Assert.Equal(1, pm.GetMainPartyIdx(0, 3));
		Assert.Equal(PartyManager.CharacterType.Base, pm.GetCharaType(0, 4));

		// a supporter adds its supporter cost
		PartyManager.SetSupportTarget(pm.GetMemberDataFromIndex(3, 0));
		Assert.True(pm.SetSupporter(0, Card(7)));
		Assert.Equal(7, player.forms[0].supMainForm[1]);
		Assert.Equal(3 + 5 + 6 + 2, pm.GetTotalPartyCost(0));
		Assert.Equal(CardSelectState.SelectState.IsSupporter, pm.GetMemberState(0, Card(7)));
	}

	[Fact]
	public void LeaderOfTheMainPartyStays()
	{
		PlayerInfo player = NewPlayer();
		PartyManager pm = new PartyManager(false);
		pm.ToggleMember(0, Card(2));

		Assert.False(pm.RemoveAllMember(0));
		Assert.Equal(new long[] { 1, -1, -1, -1 }, player.forms[0].mainForm);
		Assert.False(pm.RemoveMember(0, 1));
		// another party can be emptied
		pm.ToggleMember(3, Card(2));
		Assert.True(pm.RemoveAllMember(3));
		Assert.Equal(0, pm.GetPartyMemberNum(3));
	}

	[Fact]
	public void ChangeFlagsAndWhatIsSent()
	{
		PlayerInfo player = NewPlayer();
		PartyManager pm = new PartyManager(false);
		Assert.False(pm.IsFormationChanged());
		Assert.False(pm.IsPartyMemberChanged());

		pm.ToggleMember(0, Card(2));
		Assert.True(pm.IsPartyMemberChanged());
		Assert.True(pm.IsOtherMemberChanged());
		Assert.True(pm.IsFormationChanged());
		pm.ClearChangedFlgParty();
		Assert.False(pm.IsPartyMemberChanged());
		Assert.True(pm.IsOtherMemberChanged());

		List<object> forms = (List<object>)Json.Deserialize(pm.setForm);
		Assert.Equal(PartyManager._maxPartySetNum, forms.Count);
		Assert.Equal(new object[] { 1L, 2L, -1L, -1L }, ((List<object>)((Dictionary<string, object>)forms[0])["mainForm"]).ToArray());

		// back as it was: nothing to send
		pm.ToggleMember(0, Card(2));
		Assert.False(pm.IsFormationChanged());
		pm.MainPartyIdx = 2;
		Assert.True(pm.IsFormationChanged());

		// locks: the difference from what was saved
		Card(3).locked = true;
		Card(1).locked = true;
		Assert.True(pm.IsLockMemberChanged());
		Assert.Equal("1,3", pm.setLocked);
		pm.GetCurLockedCards();
		Card(1).locked = false;
		Assert.Equal("1", pm.setUnlocked);
		Assert.Equal(string.Empty, pm.setLocked);

		// weapon slots: only those left changed (the slot is already switched on the card when told)
		Assert.Equal(string.Empty, pm.makeChangeWeaponForm());
		Card(4).currentWeapon = 1;
		pm.AddWeaponChangeList(4, 1);
		pm.AddWeaponChangeList(5, 2);
		pm.AddWeaponChangeList(5, 0);
		Assert.Equal("{\"4\":1}", pm.makeChangeWeaponForm());
	}

	[Fact]
	public void ConquestCardMovesFromAnotherParty()
	{
		NewPlayer();
		PartyForm[] forms = DataManager.conquest.forms;
		forms[1].mainForm[0] = 2;
		forms[1].mainForm[1] = 3;
		forms[1].supMainForm[1] = 4;
		PartyManager pm = new PartyManager(true);

		Assert.True(pm.IsInOtherParty(0, Card(3)));
		Assert.Equal(new[] { 1, 1 }, pm.getInPartyIdx(3));
		Assert.Equal(new[] { 1, 1 }, pm.getInPartySupporterIdx(4));
		Assert.Equal(3, pm.GetOtherPartySupporterBase(0, 4)._cardInfo.idx);

		pm.RemoveFromOtherParty(0, 3);
		Assert.True(pm.ToggleMember(0, Card(3)));
		Assert.Equal(3, forms[0].mainForm[0]);
		// its slot and its supporter are gone from party 1, whose main row closes up
		Assert.Equal(new long[] { 2, -1, -1, -1 }, forms[1].mainForm);
		Assert.Equal(-1, forms[1].supMainForm[1]);
		Assert.Equal(new[] { -1, -1 }, pm.getInPartySupporterIdx(4));
		Assert.True(pm.IsFormationChanged());
	}

	[Fact]
	public void SpentCardsLeaveThePlayerAndTheParties()
	{
		PlayerInfo player = NewPlayer();
		player.forms[2].mainForm[0] = 3;
		player.forms[2].mainForm[1] = 4;
		player.forms[2].supMainForm[1] = 5;
		PartyManager pm = new PartyManager(false);

		// party members, the base and locked cards cannot be fed
		pm.ChangeTypeCompose(Card(2), PartyManager.ComposeType.Base);
		Card(6).locked = true;
		Assert.False(pm.IsComposeUsable(Card(3)));
		Assert.False(pm.IsComposeUsable(Card(5)));
		Assert.False(pm.IsComposeUsable(Card(2)));
		Assert.False(pm.IsComposeUsable(Card(6)));
		Assert.True(pm.IsComposeUsable(Card(7)));

		pm.ChangeTypeCompose(Card(7), PartyManager.ComposeType.Resource);
		pm.ChangeTypeCompose(Card(4), PartyManager.ComposeType.Resource);
		Assert.Equal(2, pm.GetComposeResources().Length);
		pm.RemoveComposedCards(PartyManager.ComposeType.Resource);

		Assert.Null(pm.GetComposeResources());
		Assert.Equal(5, player.card.Length);
		Assert.Null(player.GetCardInfoByIndex(7));
		Assert.Equal(new long[] { 3, -1, -1, -1 }, player.forms[2].mainForm);
		Assert.Equal(-1, player.forms[2].supMainForm[1]);
		Assert.True(pm.IsPartyMemberChanged());
		Assert.Equal(PartyManager.ComposeType.Base, pm.GetComposeType(Card(2)));
	}

	[Fact]
	public void SupporterRaisesByItsLevelAndHome()
	{
		NewPlayer();
		Json.ToObject(DataManager.chara, Parse(@"{ 'charainfo': [ { 'cid': 1, 'maxlv': 70, 'limit_break': 2, 'sup1': 9 } ] }"));
		DataManager.chara.SortList();
		daSupporterAbility_J json = new daSupporterAbility_J();
		Json.ToObject(json, Parse("{ 'supporterskill': [ { 'ability_id': 9, 'ability': 3, 'param0': 10, 'param1': 5, 'param2': 20, 'param3': 10, 'param4': 1.5 } ] }"));
		json.ToObject(DataManager.superterAbility);
		DataManager.superterAbility.SortList();
		CardInfo sup = new CardInfo(1, CardType.Chara);
		float atk, hp;

		sup.lv = 39;
		PartyManager.GetSupParaUpRate(sup, false, out atk, out hp);
		Assert.Equal(0f, atk);
		// level 60 of a cap of 80: half way from 10 to 5
		sup.lv = 60;
		PartyManager.GetSupParaUpRate(sup, false, out atk, out hp);
		Assert.Equal(7.5f, atk);
		Assert.Equal(15f, hp);
		PartyManager.GetSupParaUpRate(sup, true, out atk, out hp);
		Assert.Equal(11.25f, atk);
		Assert.Equal(0.11f, PartyManager.ToRoundDown(atk / 100f, 2));
		Assert.Equal(0.29f, PartyManager.ToRoundDown(0.29f, 2));
	}
}
