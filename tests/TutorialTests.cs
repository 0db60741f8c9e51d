using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The tutorial as a new player meets it from the start (a sign-in user of its own on the stand-in): the
// intro's talk, the name entry, the skip question.
public class TutorialTests : IDisposable
{
	readonly string _user = GHome.UserID;

	public TutorialTests()
	{
		Engine.Reset();
		Engine.DataPath = Path.Combine(Path.GetTempPath(), "tutorial-" + Guid.NewGuid().ToString("N"));
		GameServer.Server.Start(0);
		Environment.SetEnvironmentVariable("GAME_SERVER", GameServer.Server.BaseUrl);
		GHome.UserID = "new-" + Guid.NewGuid().ToString("N");
	}

	public void Dispose()
	{
		GHome.UserID = _user;
		GameServer.Server.Stop();
		Environment.SetEnvironmentVariable("GAME_SERVER", null);
		TutorialManager.ClearTutorialData();
		Localization.instance.currentLanguage = null;	// the table Boot loaded goes with its scene
		Engine.Reset();
	}

	[Theory]
	[InlineData("阿伦", true)]
	[InlineData("ab cd ef", true)]
	[InlineData("abcdefg", false)]
	[InlineData(" 　", false)]
	[InlineData("a&b", false)]
	[InlineData("a?b", false)]
	[InlineData("a@b", false)]
	public void NameIsOneToSixCharactersWithoutAmpersandQuestionOrAt(string name, bool valid)
	{
		MethodInfo isValidName = typeof(SeqIntro).GetMethod("isValidName", BindingFlags.NonPublic | BindingFlags.Instance);
		GameObject go = new GameObject();
		go.SetActive(false);
		Assert.Equal(valid, isValidName.Invoke(go.AddComponent<SeqIntro>(), new object[] { name }));
	}

	// Idle screens until the condition holds (the master data is read on threads the frames do not wait for).
	static string RunUntil(Func<bool> done)
	{
		string screen = HostProgram.RunUntilIdle();
		for (int i = 0; i < 20 && !done(); i++)
			screen = HostProgram.RunUntilIdle();
		Assert.True(done(), screen);
		return screen;
	}

	static void Touch(string line)
	{
		Assert.Null(HostProgram.Touch(line));
		HostProgram.RunUntilIdle();
	}

	// Touches on the screen turn the talk until a dialog opens.
	static void TalkToDialog()
	{
		for (int i = 0; i < 10 && GameObject.Find("Intro/NullCommonDialog/Panel_Common(Clone)") == null; i++)
			Touch("screen");
		Assert.NotNull(GameObject.Find("Intro/NullCommonDialog/Panel_Common(Clone)"));
	}

	// From the start: the title sends the new player to the intro, whose talk leads to the name entry.
	static void ToNameEntry()
	{
		HostProgram.Boot();
		RunUntil(() => GameObject.Find("BtnStart") != null);
		Touch("BtnStart");
		Assert.Null(HostProgram.Touch("NullTouchScreen"));
		Assert.Contains("TutorialDialog/DialogTxt: ……醒醒，快醒醒。", RunUntil(() => Application.loadedLevelName == "Intro"));
		TalkToDialog();
		Touch("OKButton");
		Assert.NotNull(GameObject.Find("Intro/NullTxtInput/InputName"));
	}

	static void EnterName(string name)
	{
		UICamera.Notify(GameObject.Find("InputName"), "OnInput", new string('\b', 8) + name + "\n");
		Touch("BtnDecideName");
	}

	// A good name, then the story to the skip question.
	static void ToSkipQuestion()
	{
		EnterName("艾伦");
		Touch("OKButton");
		TalkToDialog();
	}

	[Fact]
	public void NewPlayerNamesTheHeroAndTheStepsGoOnOnTheStandIn()
	{
		ToNameEntry();
		EnterName("a&b");
		Assert.Contains("Panel_Common(Clone)/Message: 名字不正确。\\n请重新输入。", HostProgram.ScreenText());
		Touch("OKButton");

		EnterName("艾伦");
		Touch("OKButton");
		Assert.Contains("DialogTxt: 艾伦，好名字。", HostProgram.ScreenText());
		Assert.Equal("艾伦", (string)GameServer.Data.BySid(DataManager.session.sid)["user"]["player"]["name"]);
		Assert.Equal((int)TutorialManager.TutorialStep.IntroEnd, DataManager.user.player.tutorial);

		TalkToDialog();
		Touch("CancelButton");
		// The first quest of the tutorial, and its story before the battle.
		RunUntil(() => Application.loadedLevelName == "Event");
		Assert.Equal((int)TutorialManager.TutorialStep.TutorialQuest_1, DataManager.user.player.tutorial);
		Assert.Equal(210001, (int)GameServer.Data.BySid(DataManager.session.sid)["entry"]["id"]);
	}

	[Fact]
	public void SkippingTheTutorialEndsOnTheMap()
	{
		ToNameEntry();
		ToSkipQuestion();
		Assert.Null(HostProgram.Touch("OKButton"));
		RunUntil(() => Application.loadedLevelName == "Map");

		Assert.Equal((int)TutorialManager.TutorialStep.DirectToPresent, DataManager.user.player.tutorial);
		Assert.Equal("艾伦", DataManager.user.player.name);

		// The last step leads out of the area to the world map's present box; back from it, the tutorial ends.
		Assert.Contains("MapTutorial/Guide: BtnExit", HostProgram.ScreenText());
		Touch("BtnExit");
		Assert.Contains("MapTutorial/Guide: PresentIcon", RunUntil(() => HostProgram.ScreenText().Contains("Guide: PresentIcon")));
		Touch("WorldMap/PresentIcon");
		RunUntil(() => Application.loadedLevelName == "Present");
		Touch("BtnBack");
		RunUntil(() => !TutorialManager.IsTutorial());
		Assert.Equal((int)TutorialManager.TutorialStep.Max, (int)GameServer.Data.BySid(DataManager.session.sid)["user"]["player"]["tutorial"]);
	}

	[Fact]
	public void AFailedTutorialRequestReturnsToTheTitleThroughTheErrorWindow()
	{
		ToNameEntry();
		ToSkipQuestion();
		// The server out of reach (a port nothing listens on, which no other server can take meanwhile).
		DataManager.accessor.provider.ServerHost = "http://127.0.0.1:1";
		Touch("CancelButton");
		// Giving up the step's request, then the quest entry's: the error window, and OK goes back to the title.
		Touch("SystemWindow/Panel_Common(Clone)/CancelButton");
		Touch("SystemWindow/Panel_Common(Clone)/CancelButton");
		RunUntil(() => HostProgram.ScreenText().Contains("SystemWindow/Panel_Common(Clone)/OKButton/OKLabel: OK"));
		Assert.Null(HostProgram.Touch("SystemWindow/Panel_Common(Clone)/OKButton"));
		RunUntil(() => Application.loadedLevelName == "TitleTop");
	}
	// Frames until the condition holds (a battle runs on while its screen hardly changes).
	static void Frames(Func<bool> done)
	{
		for (int i = 0; i < 30 * 600 && !done(); i++)
			Engine.Step();
		Assert.True(done(), HostProgram.ScreenText());
	}

	// A tutorial quest: its story, its battle run to the result, a touch leaves it.
	static void PlayQuest(TutorialManager.TutorialStep step)
	{
		Frames(() => Application.loadedLevelName == "Event");
		Assert.Equal((int)step, DataManager.user.player.tutorial);
		HostProgram.RunUntilIdle();
		for (int i = 0; i < 10 && Application.loadedLevelName == "Event"; i++)
			Touch("PanelDramaViewer(Clone)");
		Frames(() => BattleManager.Get() != null && BattleManager.Get().GetBattleSequence() == BattleManager.eBattleSeq.ResultWin);
		// The win panel fills the exp the server answered into the string table's text.
		Frames(() => HostProgram.ScreenText().Contains("ResultPanel0/Experience: 获得经验值  " + DataManager.battle.earning.exp + "\n"));
		HostProgram.RunUntilIdle();
		Touch("screen");
	}

	// The map's guide names the object, which is tapped.
	static void Guided(string name)
	{
		RunUntil(() => HostProgram.ScreenText().Contains("MapTutorial/Guide: " + name + "\n"));
		Touch(name);
	}

	// A map quest's battle run to its result, left with a touch; a card won is looked at and left, back to the map.
	static void Fight()
	{
		Frames(() => BattleManager.Get() != null && BattleManager.Get().GetBattleSequence() == BattleManager.eBattleSeq.ResultWin);
		HostProgram.RunUntilIdle();
		Touch("screen");
		LeaveReward();
	}

	// Touches, and back from a new character's detail, until the map.
	static void LeaveReward()
	{
		for (int i = 0; i < 10 && Application.loadedLevelName != "Map"; i++)
			Touch(HostProgram.Find("NullCharaInfo/UI_Root_CharaInfo/NullPanel/BtnBack") != null ? "BtnBack" : "screen");
		RunUntil(() => Application.loadedLevelName == "Map");
	}

	[Fact]
	public void WithoutTheSkipTheGuideLeadsEveryStepToTheTutorialsEnd()
	{
		ToNameEntry();
		ToSkipQuestion();
		Touch("CancelButton");
		// The first quest's battle gives Fina; back from her card the second quest starts, its battle a second one on the same field.
		PlayQuest(TutorialManager.TutorialStep.TutorialQuest_1);
		RunUntil(() => GameObject.Find("Reward/NullCharaInfo/UI_Root_CharaInfo/NullPanel/BtnBack") != null);
		Touch("BtnBack");
		PlayQuest(TutorialManager.TutorialStep.TutorialQuest_2);
		// On the map the route's choice (step 5) goes on to the route battle, fought from the route's battle target.
		RunUntil(() => Application.loadedLevelName == "Map" && DataManager.user.player.tutorial == (int)TutorialManager.TutorialStep.RouteBattle_1);
		Guided("BattleTarget_210104");
		Touch("Button_Go");
		Fight();
		// Then the next uncleared main quest, in its town: 森之异变, then 村之警钟.
		Guided("Landmark_1");
		Assert.Contains("QuestItem_01/Label_Name: 森之异变", HostProgram.ScreenText());
		Guided("QuestItem_01");
		Fight();
		Assert.Contains("QuestItem_02/Label_Name: 村之警钟", HostProgram.ScreenText());
		Guided("QuestItem_02");
		Fight();
		// The bar's fortune teller: a card drawn and seen, back to the map.
		Guided("BtnBar");
		for (int i = 0; i < 10 && HostProgram.Find("BtnDrawPoint") == null; i++)
			Touch("screen");
		Touch("BtnDrawPoint");
		LeaveReward();
		// The next main quest is in the other town: out to the area map and in there.
		Guided("BtnExit");
		Guided("Landmark_2");
		Guided("QuestItem_00");
		Fight();
		Guided("MenuButton_1");
		foreach (string line in new[] { "Main_3", "Card_0005", "BtnMap" })
			Touch(line);
		Guided("QuestItem_01");
		Fight();
		// The last two route battles, out on the area map, take a helper and the party's start.
		Guided("BtnExit");
		foreach (string target in new[] { "BattleTarget_210102", "BattleTarget_210105" }) {
			Guided(target);
			Touch("Button_Go");
			Guided("HelperInfoItem_00");
			Guided("StartButton");
			Fight();
		}
		Guided("Landmark_1");
		Guided("MenuButton_2");
		foreach (string line in new[] { "EmptyBaseFrame", "Card_0001", "BtnSelResouce", "Card_0006", "BtnDecideResource", "BtnExecCompose", "OKButton", "screen", "BtnMap" })
			Touch(line);
		Guided("BtnExit");
		Guided("BtnExit");
		RunUntil(() => HostProgram.ScreenText().Contains("Guide: PresentIcon"));
		// The present box twice: the tutorial ends, and the next map start tells it is over.
		foreach (string line in new[] { "WorldMap/PresentIcon", "BtnBack", "WorldMap/PresentIcon", "BtnBack" })
			Touch(line);
		Assert.Contains("Panel_Common/Message: 教程结束了！", RunUntil(() => HostProgram.ScreenText().Contains("教程结束了")));
		// Every quest played was one not cleared before.
		Assert.Equal(new[] { 210001, 210104, 210002, 210003, 210101, 210103, 210102, 210105 },
			((System.Text.Json.Nodes.JsonArray)GameServer.Data.BySid(DataManager.session.sid)["clear"]).Select(n => (int)n));
	}
}
