/*
 * Drives the option menu through the helpers of the LoggedIn base, such as ChangeSequence, Tap,
 * Type, Label and Find. Each fact then checks the player data stored on the server, PlayerPrefs or
 * DataManager. It covers renaming, the item list, saving the sound settings, and the rules for the
 * transfer password.
 */
using System;
using UnityEngine;
using Xunit;

// The option menu (SeqOption, PanelOption and its pages) on the server stand-in, touched as the host does.
public class OptionTests : LoggedIn
{
	[Fact]
	public void Rename_reaches_the_server_and_the_next_title_login_brings_it_back()
	{
		ChangeSequence("Option");
		Tap("Menu_4");
		Type("InputHeroName", "Hero\n");
		Type("InputUserName", "Alice\n");
		// an empty name is refused before anything is sent
		Type("InputUserName", "\b\b\b\b\b");
		Tap("BtnChangeName");
		Assert.Equal("ID_MSG_INVALIDE_NAME", Label("Panel_Common/Message"));
		Tap("Panel_Common/OKButton");
		// The stored name is still empty, which shows that the new player starts without one.
		Assert.Equal("", (string)ServerPlayer()["user"]["player"]["name"]);

		Type("InputUserName", "Alice\n");
		Tap("BtnChangeName");
		Assert.Equal("Alice", (string)ServerPlayer()["user"]["player"]["name"]);
		Assert.Equal("Hero", (string)ServerPlayer()["user"]["player"]["heroName"]);

		// the title's login reads the player again
		DataManager.user.player.name = null;
		DP_RESULT? res = null;
		DataManager.accessor.startLogin(r => res = r);
		PlayerSession.RunUntil(() => res != null);
		Assert.Equal("Alice", DataManager.user.player.name);
	}

	[Fact]
	public void Item_list_names_every_item_a_new_player_holds()
	{
		ChangeSequence("Option");
		Tap("Menu_2");
		GameObject list = Find("Panel_ItemList(Clone)/DragPanel/ListRoot");
		// A new player has 11 rows, and each row must show a non-empty item name.
		Assert.Equal(11, list.transform.childCount);
		foreach (Transform row in list.transform)
			Assert.NotEqual("", row.Find("NullItem/ItemName").GetComponent<UILabel>().text);
	}

	[Fact]
	public void Sound_settings_written_on_leaving_the_page_are_read_back()
	{
		ChangeSequence("Option");
		Tap("Menu_3");
		Find("VolVoice").GetComponent<UISlider>().sliderValue = 0.3f;
		Tap("CheckSubVoice");
		Tap("PushAp_2");
		Tap("Menu_2");	// leaving the page saves it

		// The volume is overwritten in memory, so SetSavedVolume has to reload 0.3 from the saved
		// settings; the comparison uses three decimals.
		SoundManager.GetSePlayer().SetUserVoiceVolume(1f);
		SoundManager.SetSavedVolume();
		Assert.Equal(0.3f, SoundManager.GetSePlayer().GetUserVoiceVolume(), 3);
		// PushAp_2 turned off the full-recovery notice both in PlayerPrefs, under a key suffixed
		// with TalrorixPlugin.PlayerPref, and in the player's option flags.
		Assert.Equal(0, PlayerPrefs.GetInt("PushRecover" + TalrorixPlugin.PlayerPref));
		Assert.False(DataManager.user.player.CheckOptionFlag(OPTION_FLAGS.NOTIFY_FULL_RECOVER));

		// a new page reads the voice set chosen
		ChangeSequence("Option");
		Tap("Menu_3");
		Assert.True(Find("CheckSubVoice").GetComponent<UICheckbox>().isChecked);
		Assert.False(Find("CheckDefaultVoice").GetComponent<UICheckbox>().isChecked);
	}

	[Fact]
	public void Transfer_password_must_be_6_to_12_letters_and_digits()
	{
		ChangeSequence("Option");
		Tap("Menu_11");
		Assert.True(Label("TxtID").StartsWith("T"), Label("TxtID") + "/" + (DataManager.user.account == null));

		// Each bad password is rejected: too short at 5, too long at 13, or containing an
		// underscore. The message is shown, SecondPass stays disabled, and the entry is erased
		// with backspaces.
		foreach (string bad in new[] { "abc12", "abcdef1234567", "abc_123" }) {
			Type("FirstPass", bad + "\n");
			Assert.Equal("ID_MSG_PASSWORD_INFO", Label("Panel_Common/Message"));
			Tap("Panel_Common/OKButton");
			Assert.False(Find("SecondPass").GetComponent<UIInput>().enabled);
			Type("FirstPass", new string('\b', bad.Length));
		}
		// No rejected password reached the server.
		Assert.Null(ServerPlayer()["password"]);

		Type("FirstPass", "abc123\n");
		Type("SecondPass", "abc123\n");
		Engine.Step();
		Tap("BtnDecide");
		Assert.Equal("abc123", (string)ServerPlayer()["password"]);
		// After a successful change, pass_validtime lies in the future relative to server time.
		Assert.True(DataManager.user.account.pass_validtime > DataManager.getServerTime());
	}
}
