/*
 * Fills the game's data classes from small JSON literals, then asserts lookups, flag rules,
 * stamina and clock arithmetic, quest availability and conquest state. Parse lets the literals use
 * single quotes, and NewPlayer calls DataManager.CreateInstance and installs a fresh PlayerInfo
 * before each test that needs one. DataManager is reached only through static members, so these
 * tests rely on xUnit running the tests of one class one after another. Stamina, quest periods and
 * conquest timing are all measured against the server clock, which the tests set first.
 */
using System.Collections.Generic;
using System.IO;
using MiniJSON;
using UnityEngine;
using Xunit;

// The game's data: the first commit's tables and rules (daCharacter, daSkill, PlayerInfo, daTips)
// on data made here, and DataManager's clock and holders.
public class DataTests
{
	/// <summary>
	/// Every single quote becomes a double one, so the literals need no escaping, but a single
	/// quote inside a value would be changed too.
	/// </summary>
	static Dictionary<string, object> Parse(string json)
	{
		return (Dictionary<string, object>)Json.Deserialize(json.Replace('\'', '"'));
	}

	/// <summary>
	/// CreateInstance comes first so the holders used right after, such as DataManager.config,
	/// gameinfo and conquest, belong to this test and not to an earlier one.
	/// </summary>
	static PlayerInfo NewPlayer()
	{
		DataManager.CreateInstance();
		PlayerInfo player = new PlayerInfo();
		DataManager.user.player = player;
		return player;
	}

	[Fact]
	public void CharacterTablesFindByIdOnceSorted()
	{
		daCharacter chara = new daCharacter();
		Json.ToObject(chara, Parse(@"{
			'charainfo': [ { 'cid': 30, 'name': 'C' }, { 'cid': 10, 'name': 'A' }, { 'cid': 20, 'name': 'B' } ],
			'chararein': [ { 'id': 5, 'jobtype': 2 }, { 'id': 1, 'jobtype': 1 } ],
			'charalb': [ { 'id': 9, 'name': 'LB' } ],
			'samechara': [ { 'cid': 31, 'src_cid': 30 }, { 'cid': 11, 'src_cid': 10 } ] }"));
		// The rows arrive out of id order (30, 10, 20), and the lookups below run only after
		// SortList has been called.
		chara.SortList();

		Assert.Equal("B", chara.get(20).name);
		Assert.Equal("C", chara.get(30).name);
		// 15 lies between stored ids, so a miss gives null rather than a neighbouring row.
		Assert.Null(chara.get(15));
		Assert.Equal(2, chara.getReinforce(5).jobtype);
		Assert.Equal("LB", chara.getLimitBreak(9).name);
		// samechara maps 31 to its src_cid 30. A real character with no samechara row, such as 20,
		// gives -1.
		Assert.Equal(30, chara.getSrcCharaId(31));
		Assert.Equal(-1, chara.getSrcCharaId(20));
		// A table that was never filled also answers null instead of throwing.
		Assert.Null(new daCharacter().get(10));
	}

	[Fact]
	public void SkillTableFilledThroughItsJsonShape()
	{
		// Data enters through the daSkill_J shape, is moved into daSkill by ToObject, and is then
		// sorted like the other tables.
		daSkill_J json = new daSkill_J();
		Json.ToObject(json, Parse(@"{ 'skilllist': [
			{ 'skillid': 300, 'name': 'c', 'ability': 2, 'param0': 1.5, 'flag': 4294967296, 'sub': [ 7, 8 ] },
			{ 'skillid': 100, 'name': 'a', 'flag': 2147483648 },
			{ 'skillid': 200, 'name': 'b' } ] }"));
		daSkill skill = new daSkill();
		json.ToObject(skill);
		skill.SortList();

		skillParameter s = skill.get(300);
		Assert.Equal("c", s.name);
		Assert.Equal((ABILITY_TYPE)2, s.ability);
		Assert.Equal(1.5f, s.param0);
		Assert.Equal(new[] { 7, 8 }, System.Array.ConvertAll(s.sub, p => p.Value));
		// flags above bit 31 are kept whole (the setter once cut them to int)
		Assert.Equal(1L << 32, s.flag);
		// 2147483648 is 1L << 31, one past int's maximum, so it would turn negative if narrowed to
		// int on the way in.
		Assert.Equal(1L << 31, skill.get(100).flag);
		Assert.Equal("b", skill.get(200).name);
		// 150 falls between 100 and 200, so the lookup misses.
		Assert.Null(skill.get(150));
	}

	[Fact]
	public void SupporterAbilityKeepsHighFlagBits()
	{
		daSupporterAbility_J json = new daSupporterAbility_J();
		Json.ToObject(json, Parse("{ 'supporterskill': [ { 'ability_id': 2, 'flag': 8589934592, 'abi3': 4 }, { 'ability_id': 1 } ] }"));
		daSupporterAbility sup = new daSupporterAbility();
		json.ToObject(sup);
		sup.SortList();

		// 8589934592 is 1L << 33, so the flag must survive the move from the _J shape without
		// narrowing.
		Assert.Equal(1L << 33, sup.get(2).flag);
		Assert.Equal(4, sup.get(2).abi3);
		// A row holding only ability_id still yields an entry.
		Assert.NotNull(sup.get(1));
	}

	[Fact]
	public void TipsLoadFillTheEntries()
	{
		NewPlayer();
		// The path has no extension. The file is written with .txt added, and Resources.Load is
		// called with the bare path.
		string file = Path.Combine(Path.GetTempPath(), "tips_" + System.Guid.NewGuid().ToString("N"));
		File.WriteAllText(file + ".txt", "{ \"tips\": [ { \"index\": 0, \"text\": \"first\", \"raid\": true, \"area\": [ 3 ] }, { \"index\": 1, \"text\": \"second\" } ] }");
		try
		{
			DataManager.loadTipsData(Resources.Load(file) as TextAsset);
		}
		finally
		{
			// Deleted even when loading throws, so a failed run leaves no file behind.
			File.Delete(file + ".txt");
		}

		sTipsInfo[] tips = DataManager.tips.tipsList;
		Assert.Equal(2, tips.Length);
		Assert.Equal("first", tips[0].text);
		Assert.True(tips[0].raid);
		Assert.Equal(new[] { 3 }, tips[0].area);
		Assert.Equal(1, tips[1].index);
	}

	[Fact]
	public void PlayerFlagsAnyForClientAllForOption()
	{
		PlayerInfo player = NewPlayer();
		player.clientFlag = (int)USER_FLAGS.READ_CHARA_QUEST;
		Assert.True(player.CheckClientFlag(USER_FLAGS.READ_CHARA_QUEST));
		// With only READ_CHARA_QUEST set, asking for it together with READ_MEET_QUEST still
		// passes: CheckClientFlag needs any one of the bits.
		Assert.True(player.CheckClientFlag(USER_FLAGS.READ_CHARA_QUEST | USER_FLAGS.READ_MEET_QUEST));
		Assert.False(player.CheckClientFlag(USER_FLAGS.READ_MEET_QUEST));

		player.SetOptionFlag(OPTION_FLAGS.NOTIFY_RAID_RESCUE, true);
		player.SetOptionFlag(OPTION_FLAGS.NOTIFY_FULL_RECOVER, true);
		Assert.True(player.CheckOptionFlag(OPTION_FLAGS.NOTIFY_RAID_RESCUE | OPTION_FLAGS.NOTIFY_FULL_RECOVER));
		player.SetOptionFlag(OPTION_FLAGS.NOTIFY_RAID_RESCUE, false);
		// CheckOptionFlag needs every bit asked for, so clearing NOTIFY_RAID_RESCUE fails the pair
		// while NOTIFY_FULL_RECOVER alone still passes.
		Assert.False(player.CheckOptionFlag(OPTION_FLAGS.NOTIFY_RAID_RESCUE | OPTION_FLAGS.NOTIFY_FULL_RECOVER));
		Assert.True(player.CheckOptionFlag(OPTION_FLAGS.NOTIFY_FULL_RECOVER));
	}

	[Fact]
	public void PartyListsOwnedMainCardsBeforeSubAndRebuildsPartyZero()
	{
		PlayerInfo player = NewPlayer();
		// party 0 comes from the legacy arrays while the deck is empty
		Json.ToObject(player, Parse(@"{ 'name': 'p', 'lv': 3,
			'card': [ { 'idx': 11, 'ID': 100 }, { 'idx': 12, 'ID': 200 }, { 'idx': 13, 'ID': 300, 'type': 0, 'skillid': [ 1, 2 ] } ],
			'mainForm': [ 12, -1, 99, -1 ], 'subForm': [ 11, -1 ] }"));

		// mainForm [12, -1, 99, -1] and subForm [11, -1]: the -1 slots and 99, an idx with no
		// card, are dropped, and main cards come before sub, giving 12 then 11.
		Assert.Equal(new long[] { 12, 11 }, player.GetParty(0));
		Assert.True(player.GetPartyForm(0).isEnable);
		Assert.False(player.GetPartyForm(1).isEnable);
		// PartyFormMax is one past the last party, so it gives null rather than an empty form.
		Assert.Null(player.GetPartyForm(player.PartyFormMax));
		Assert.Equal(300, player.GetCardIDByIndex(13));
		Assert.True(player.RemoveCard(12));
		// Once card 12 is removed, its idx no longer maps to an ID and -1 comes back.
		Assert.Equal(-1, player.GetCardIDByIndex(12));
	}

	[Fact]
	public void StaminaCountsAPartlyRecoveredPointAsMissing()
	{
		PlayerInfo player = NewPlayer();
		// A point every 300 s and a cap of 15; the refill time is then set relative to the server
		// clock.
		DataManager.config.stamina_recover = 300;
		player.staminaMax = 15;
		DataManager.setServerTime(1000000);
		player.stmRefillTime = DataManager.getServerTime() + 650;
		// 650 s to full at 300 s a point is 2.17 points, rounded up to 3 missing, so 15 - 3 = 12.
		Assert.Equal(12, player.staminaNow);
		player.stmRefillTime = DataManager.getServerTime() + 600;
		// 600 s is exactly 2 points, so 13.
		Assert.Equal(13, player.staminaNow);
		player.stmRefillTime = DataManager.getServerTime() - 5;
		// A refill time already past means full stamina, never more than the cap.
		Assert.Equal(15, player.staminaNow);
	}

	[Fact]
	public void ServerClockFollowsTheLastServerTime()
	{
		DataManager.setServerTime(1500000000);
		// Allows up to two seconds of drift, since the clock keeps running from the value given to
		// setServerTime.
		Assert.InRange(DataManager.getServerTime(), 1500000000, 1500000002);
		Assert.InRange(DataManager.getServerTimeMsec() / 1000, 1500000000L, 1500000002L);
		// getUnixTime follows the device clock, so it must sit within a second of UtcNow whatever
		// server time was set.
		Assert.InRange(DataManager.getUnixTime() - (int)((System.DateTime.UtcNow - DataManager.unixEpoch).TotalSeconds), -1, 1);
		Assert.Equal(new System.DateTime(2017, 7, 14, 2, 40, 0, System.DateTimeKind.Utc), DataManager.getDateTime(1500000000).ToUniversalTime());
		// getTimeString with false is expected to match this pattern in the same zone that
		// getDateTime returns.
		Assert.Equal(DataManager.getDateTime(1500000000).ToString("yyyy/MM/dd HH:mm"), DataManager.getTimeString(1500000000, false));

		int now = DataManager.getServerTime();
		// Only the largest whole unit is shown: 2 days and 100 s gives 2 in days, and 3 h and 100
		// s gives 3 in hours.
		Assert.Equal("2天", DataManager.getDiffTime(now + 2 * 86400 + 100, true));
		Assert.Equal("3小时", DataManager.getDiffTime(now + 3 * 3600 + 100, true));
		Assert.Equal("5分钟前", DataManager.getDiffTime(now - 5 * 60 - 10, false));
		// A time 100 s in the past asked in the future form gives 0 minutes, not a negative count.
		Assert.Equal("0分钟", DataManager.getDiffTime(now - 100, true));
	}

	[Fact]
	public void QuestPlayableOnlyWhenOpenAndInItsPeriod()
	{
		DataManager.CreateInstance();
		DataManager.setServerTime(2000000);
		daQuest quest = DataManager.quest;
		Json.ToObject(quest, Parse(@"{
			'digest': [ { 'quest_id': 1, 'type': 2, 'area_id': 5, 'place_id': 50 },
				{ 'quest_id': 2, 'type': 6, 'area_id': 5, 'place_id': 50, 'end': 1999000 },
				{ 'quest_id': 3, 'type': 6, 'area_id': 5, 'place_id': 51 },
				{ 'quest_id': 4, 'type': 6, 'area_id': 5, 'place_id': 50, 'eneset_treasure': [ { 'id': 1, 'isClosed': true } ] } ],
			'current': [ { 'id': 1 }, { 'id': 2 }, { 'id': 4, 'start': 1990000, 'end': 2010000 } ],
			'next_main': 1 }"));

		Assert.True(quest.isPlayable(1));
		Assert.False(quest.isPlayable(2));		// its period is over
		Assert.False(quest.isPlayable(3));		// not open to the player
		Assert.True(quest.isPlayable(4));
		// Of the type-6 digests, 2 and 4 are in current and are returned, 2 despite its ended
		// period; 3 is left out because it is not open.
		Assert.Equal(new[] { 2, 4 }, System.Array.ConvertAll(quest.getAllQuest(QuestType.Event), c => c.id));
		// next_main 1 resolves to the very digest object that findDigest(1) returns.
		Assert.Same(quest.findDigest(1), quest.nextMainQuest);

		// the quest entered is kept as it was, the progress moves on
		quest.enterQuest(4);
		quest.findDigest(4).eneset_treasure[0].isClosed = false;
		// Changing the table's digest after enterQuest leaves lastPlayedQuest's treasure closed,
		// so enterQuest must keep its own copy.
		Assert.True(quest.lastPlayedQuest.eneset_treasure[0].isClosed);

		Json.ToObject(DataManager.map, Parse("{ 'areas': [ { 'areaId': 5, 'places': [ { 'placeId': 50 }, { 'placeId': 51 } ] } ] }"));
		quest.updateMap();
		daAreaInfo area = DataManager.map.getAreaInfo(5);
		// Place 50 holds digests 1, 2 and 4. Two notifications and two quests are expected there,
		// as many as are playable (2 has ended).
		Assert.Equal(2, area.notifications);
		Assert.Equal(2, area.getPlace(50).getQuests().Length);
		// Place 51's only quest, 3, is not open, so it gets null rather than an empty array.
		Assert.Null(area.getPlace(51).getQuests());

		// clearing the player's progress keeps the quest table, not what is open
		DataManager.ClearProgress();
		Assert.NotNull(DataManager.quest.findDigest(1));
		// The digest survives ClearProgress, but with current emptied, quest 1 is no longer
		// playable.
		Assert.False(DataManager.quest.isPlayable(1));
		Assert.Null(DataManager.quest.lastPlayedQuest);
	}

	[Fact]
	public void ConquestCourageStrongholdsAndBlocks()
	{
		NewPlayer();
		DataManager.setServerTime(3000000);
		int now = DataManager.getServerTime();
		// Subjugation 7 started 100 s ago and closes 4000 s from now, with cmdMax 5 and
		// recovery_time 300 s.
		Json.ToObject(DataManager.gameinfo, Parse("{ 'subjugation': [ { 'subjugation_id': 7, 'event_start': " + (now - 100) + ", 'event_end': " + (now + 5000) + ", 'close': " + (now + 4000) + ", 'cmdMax': 5, 'recovery_time': 300 } ] }"));
		daConquest conquest = DataManager.conquest;
		Json.ToObject(conquest, Parse(@"{ 'data': { 'subjugation_id': 7, 'reached_expedition_cnt': 4, 'cmdRefillTime': " + (now + 650) + @" },
			'param': [ { 'base_id': 1, 'deck_id': 0 }, { 'base_id': 2, 'deck_id': 2 }, { 'base_id': 3 } ],
			'expendition': [ { 'subjugation_id': 7, 'last_expedition_cnt': 9, 'blocks': [ { 'start_expedition_cnt': 1 }, { 'start_expedition_cnt': 4 }, { 'start_expedition_cnt': 8 } ] } ] }"));
		// Parties 0 and 1 share card 21, while party 2 holds only 22.
		conquest.forms[0].mainForm[0] = 21;
		conquest.forms[1].mainForm[0] = 21;
		conquest.forms[2].mainForm[0] = 22;

		Assert.True(conquest.isConquestPlayable());
		// Same rule as stamina: 650 s at 300 s a point leaves 3 points missing, counting the
		// partial one, so 5 - 3 = 2.
		Assert.Equal(2, conquest.braveNow);
		conquest.execConquestTarget(conquest.findConquestParam(1), 1);
		// Base 1's param names deck 0, so sending it makes party 0 current and uses 1 brave.
		Assert.Equal(0, conquest.CurrentPartyIdx());
		Assert.Equal(1, conquest.useBraveNum);
		Assert.False(conquest.isExpeditionOtherField(0));
		// Party 0 is on the target just chosen, while deck 2 belongs to base 2, another field.
		Assert.True(conquest.isExpeditionOtherField(2));
		Assert.False(conquest.isExpeditionParty(1));
		Assert.True(conquest.isExpenditionPartyMember(1));		// shares card 21 with party 0
		Assert.False(conquest.isExpenditionPartyMember(3));
		// Blocks start at 1, 4 and 8. Count 3 lies in the first block (0), 4 opens the second (1),
		// and 9 is past 8 (2).
		Assert.Equal(0, conquest.getBlockNum(3));
		Assert.Equal(1, conquest.getBlockNum(4));
		Assert.Equal(2, conquest.getBlockNum(9));
		Assert.Equal(9, conquest.getLastExpenditionNum());
	}
}
