using System;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

// The debug add-items screen, the texture viewer, the load-test bots' panel, the web view's page commands
// and AppInit's refill reminders, on the server stand-in.
public class DebugWebTests : LoggedIn
{
	static int Presents()
	{
		return ServerPlayer()["user"]["player"]["presentList"]?.AsArray().Count ?? 0;
	}

	[Fact]
	public void Debug_add_items_sends_only_with_a_count_and_grants_a_character()
	{
		string error = null;
		Application.RegisterLogCallback((text, stack, type) => { if (type == LogType.Exception) error = text; });
		ChangeSequence("DebugAddItems");
		Tap("Add_Items");
		Tap("Checkbox_stamina_01");
		int presents = Presents();
		Tap("SendPresentBtn");	// no count typed: refused
		Tap("BtnSend");
		Assert.Equal(presents, Presents());
		Assert.Null(error);
		Assert.False(GameServer.Server.LastRequest.Path.StartsWith("/dev/"));

		Tap("Button_1");
		Tap("Button_2");
		Tap("SendPresentBtn");
		Assert.Equal(presents + 1, Presents());
		JsonNode sent = ServerPlayer()["user"]["player"]["presentList"].AsArray().Last()["data"];
		Assert.Equal(1, (int)sent["id"]);
		Assert.Equal(12, (int)sent["val"]);

		Tap("Add_Character");
		Tap("0000_001001");
		int cards = DataManager.user.player.card.Length;
		Tap("BtnSend");
		Assert.Equal(cards + 1, DataManager.user.player.card.Length);
		Assert.Equal(1001, DataManager.user.player.card.Last().ID);
	}

	[Fact]
	public void Debug_exp_label_shows_the_exp_within_the_level()
	{
		ChangeSequence("DebugAddItems");
		Tap("Add_Exp");
		Tap("Button_1");
		Tap("Button_5");
		Tap("Button_0");
		Tap("BtnSendExp");	// 150 from level 1 (100 to level 2): 50 into level 2, whose end is at 300
		Assert.Equal("2", Label("NullAddExp/LevelLabel"));
		Assert.Equal("50 / 300", Label("NullAddExp/ExpLabel"));

		// A typed amount that a cancel or another tab has cleared is not shown any more.
		Tap("Button_1");
		Tap("Button_ExpCancel");
		Assert.Equal("", Label("NullAddExp/CharaExpCountLabel"));
		Tap("Button_1");
		Tap("Add_Items");
		Tap("Add_Exp");
		Assert.Equal("", Label("NullAddExp/CharaExpCountLabel"));
	}

	[Fact]
	public void Texture_viewer_steps_its_textures_at_their_size_turns_and_goes_back()
	{
		ChangeSequence("SampleGUIViewer");
		Transform view = Find("SampleGUIViewer").transform;
		Tap("BtnNext");
		Texture shown = view.GetComponent<UITexture>().material.mainTexture;
		Assert.Equal(new Vector3(shown.width, shown.height, 1), view.localScale);
		Tap("BtnNext");
		Assert.NotEqual(shown.width, view.GetComponent<UITexture>().material.mainTexture.width);
		Tap("BtnRotate");
		Assert.Equal(90f, view.localRotation.eulerAngles.z, 3);
		Tap("BtnBack");
		Assert.Equal("Map", Application.loadedLevelName);
	}

	[Fact]
	public void Load_test_panel_refuses_letters_and_logs_in_as_many_bots_as_typed()
	{
		ChangeSequence("BotTest");
		PlayerSession.Tap("gui 0 \\b\\b\\b\\b\\bx");
		Assert.Contains("GUI.Label: 숫자 입력 Log : 숫자만 넣어요.", PlayerSession.Tap("gui RUN"));
		int before = GameServer.Data.Players.Count();
		PlayerSession.Tap("gui 0 \\b2");
		PlayerSession.Tap("gui 1 \\b\\b\\b\\b" + GameServer.Server.BaseUrl);
		PlayerSession.Tap("gui 2 \\b\\b\\b\\b\\b1");
		Assert.Null(HostProgram.Touch("gui RUN"));
		// The first round's message comes a second after its last bot: by then each has logged in as a new player.
		PlayerSession.RunUntil(() => HostProgram.ScreenText().Contains("GUI.Label: Log : 성공"));
		Assert.Equal(2, GameServer.Data.Players.Count() - before);
		PlayerSession.RunUntil(() => GameServer.Data.Players.ToList().Skip(before).Any(p => (string)p["user"]["player"]["name"] == "BOT_0"));	// past its login
	}

	[Fact]
	public void A_web_window_shows_the_inquiry_page_and_its_GoPresent_command_changes_to_the_present_box()
	{
		ChangeSequence("Option");
		Tap("Menu_5");
		Tap("Web_2");	// PanelWebDialog with the config's cs_url
		WebViewObject web = Find("WebViewObject").GetComponent<WebViewObject>();
		Assert.Equal(new[] { 0, 0, 0, 0 }, web.Margins);	// the whole screen, no margin on any side
		Assert.Contains("/web/support/contact", web.Text);
		web.PageCommand("GoPresent");
		Idle();
		Assert.Equal("Present", Application.loadedLevelName);
	}

	[Fact]
	public void Refill_reminder_is_due_at_the_refill_time_on_the_server_clock()
	{
		AppInit app = new GameObject("AppInit").AddComponent<AppInit>();	// its Awake makes DataManager anew
		DataManager.user.player = new PlayerInfo();
		DataManager.user.player.SetOptionFlag(OPTION_FLAGS.NOTIFY_FULL_RECOVER, true);
		DataManager.setServerTime(DataManager.getUnixTime() + 100);	// the server's clock is ahead
		DataManager.user.player.stmRefillTime = DataManager.getServerTime() + 600;
		AndroidJavaObject.Calls.Clear();

		Engine.Pause(true);
		var scheduled = AndroidJavaObject.Calls.Where(c => c.method == "localPushNotification").ToList();
		Assert.Single(scheduled);
		Assert.InRange((long)scheduled[0].args[3], 599000L, 600000L);	// 700000 if measured from the local clock
		Assert.Equal(105, scheduled[0].args[4]);
		Assert.Equal(new object[] { 105, 106, 107 }, AndroidJavaObject.Calls.Where(c => c.method == "cancelLocalPushNotification").Select(c => c.args[0]));

		AndroidJavaObject.Calls.Clear();
		Engine.Pause(false);	// back in front: only cancelled
		Assert.DoesNotContain(AndroidJavaObject.Calls, c => c.method == "localPushNotification");
		Assert.Equal(3, AndroidJavaObject.Calls.Count);

		DataManager.user.player.SetOptionFlag(OPTION_FLAGS.NOTIFY_FULL_RECOVER, false);
		AndroidJavaObject.Calls.Clear();
		Engine.Quit();	// the player turned the reminder off
		Assert.DoesNotContain(AndroidJavaObject.Calls, c => c.method == "localPushNotification");
	}
}
