// The start: does Unity's part. Builds the first scene (the logo panel and the AppInit it holds), runs
// frames, and reads lines from standard input: "<object name or path> [message [text]]" delivers a
// touch (OnClick, the default) or the message to that active object, with the text ("\n" in it a new
// line, "\b" an erase) as its argument (e.g. "InputUserName OnInput Alice\n" types and submits);
// "<slider> = <value>" moves a slider; "screen" touches the screen where no object is (FingerGestures'
// tap, which scenes read as "touch the screen"); "load <sequence>" loads a sequence by its scene name,
// as a debug build's scene list would (e.g. "load DebugAddItems"); "wait <seconds>" runs frames for that
// much real time; "quit" ends. After each line it
// runs frames until the game is idle and prints the screen: each active UILabel's text (and each
// active UISlider's value) by object path.
using System;
using System.Diagnostics;
using System.Text;
using UnityEngine;

public static class HostProgram
{
	const int IdleFrames = 60;			// frames with nothing pending and no change on screen
	const int IdleMilliseconds = 300;	// and at least this much real time (the game's own threads)
	public const int BootMilliseconds = 4000;	// AppInit waits two seconds of real time at the start
	const int MaxFrames = 30 * 120;		// bound: two minutes of game time a line

	public static void Main(string[] args)
	{
		Boot();
		Console.Write(RunUntilIdle(BootMilliseconds));
		string line;
		while ((line = Console.ReadLine()) != null && line.Trim() != "quit") {
			if (line.Trim().Length == 0) continue;
			Console.Write(Touch(line) ?? RunUntilIdle());
		}
		Engine.Quit();
	}

	// The first scene (Scenes/Logo): the splash logo panel and the AppInit it holds.
	public static void Boot()
	{
		// The game's scripts are loaded before the first scene, as Unity has them: views name their classes.
		System.Reflection.Assembly.Load("Game");
		// The scene's Localization component holds this setting: its starting language, whose text asset is the string table.
		Localization.instance.currentLanguage = "Chinese";
		GameObject scene = Resources.Load("Scenes/Logo", typeof(GameObject)) as GameObject;
		UnityEngine.Object.Instantiate(scene).name = scene.name;
	}

	// Delivers a line's touch or message; returns an error text, or null when delivered.
	public static string Touch(string line)
	{
		string[] parts = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
		if (parts[0] == "screen") {
			UICamera.lastHit = new RaycastHit();
			FingerGestures.Tap(Vector2.zero);
			return null;
		}
		if (parts[0] == "wait" && parts.Length > 1) {
			// Frames for that many seconds of real time (the game's real-time waits, e.g. the data download's rounds).
			var clock = Stopwatch.StartNew();
			while (clock.Elapsed.TotalSeconds < double.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture)) {
				Engine.Step();
				System.Threading.Thread.Sleep(5);
			}
			return null;
		}
		if (parts[0] == "load" && parts.Length > 1) {
			SequenceManager.ChangeSequence(parts[1]);
			return null;
		}
		if (parts[0] == "gui" && parts.Length > 1) {
			// An immediate-mode GUI panel (OnGUI): "gui <n> <keys>" types into its n-th text field (0 the first, "\b" erases),
			// "gui <text>" presses its button of that text.
			int field;
			if (parts.Length == 3 && int.TryParse(parts[1], out field))
				return Engine.TypeGUI(field, parts[2].Replace("\\b", "\b")) ? null : "no GUI text field " + field + "\n";
			string button = line.Trim().Substring(3).Trim();
			return Engine.PressGUI(button) ? null : "no GUI button " + button + "\n";
		}
		GameObject go = Find(parts[0]);
		if (go == null) return "no active object " + parts[0] + "\n";
		float value;
		if (parts.Length == 3 && parts[1] == "=" && go.GetComponent<UISlider>() != null && float.TryParse(parts[2], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value))
			go.GetComponent<UISlider>().sliderValue = value;
		else if (parts.Length == 1 || parts[1] == "OnClick") UICamera.Tap(go);
		else UICamera.Notify(go, parts[1], parts.Length == 3 ? parts[2].Replace("\\n", "\n").Replace("\\b", "\b") : null);
		return null;
	}

	public static GameObject Find(string nameOrPath)
	{
		GameObject go = GameObject.Find(nameOrPath);
		if (go != null) return go;
		foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
			if (t.gameObject.activeInHierarchy && ("/" + PathOf(t)).EndsWith("/" + nameOrPath)) return t.gameObject;
		return null;
	}

	// Runs frames until idle and returns the screen.
	public static string RunUntilIdle(int idleMilliseconds = IdleMilliseconds)
	{
		string screen = ScreenText();
		int still = 0;
		var clock = Stopwatch.StartNew();
		for (int i = 0; i < MaxFrames; i++) {
			Engine.Step();
			string now = ScreenText();
			if (now != screen || Engine.PendingRequests > 0) { screen = now; still = 0; clock.Restart(); continue; }
			if (Connecting()) { still = 0; clock.Restart(); System.Threading.Thread.Sleep(5); continue; }
			if (++still >= IdleFrames && clock.ElapsedMilliseconds >= idleMilliseconds) break;
			if (still >= IdleFrames) System.Threading.Thread.Sleep(5);
		}
		return screen;
	}

	// The game's connecting icon (a login, a download, an answer its own threads still read) blocks touches
	// but for a dialog's: the game is not idle while it shows without one.
	static bool Connecting()
	{
		LoadingTransition loading = UnityEngine.Object.FindObjectOfType<LoadingTransition>();
		return loading != null && loading._connectingIcon.activeInHierarchy && UnityEngine.Object.FindObjectOfType<PanelCommonDialog>() == null;
	}

	public static string ScreenText()
	{
		var sb = new StringBuilder("== " + Application.loadedLevelName + "\n");
		foreach (UILabel label in UnityEngine.Object.FindObjectsOfType<UILabel>())
			if (label.gameObject.activeInHierarchy && !string.IsNullOrEmpty(label.text))
				sb.Append(PathOf(label.transform)).Append(": ").Append(label.text.Replace("\n", "\\n")).Append('\n');
		foreach (UISlider slider in UnityEngine.Object.FindObjectsOfType<UISlider>())
			if (slider.gameObject.activeInHierarchy)
				sb.Append(PathOf(slider.transform)).Append(" = ").Append(slider.sliderValue.ToString("0.00")).Append('\n');
		foreach (string control in Engine.GUIControls)
			sb.Append(control).Append('\n');
		return sb.ToString();
	}

	static string PathOf(Transform t)
	{
		return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
	}
}
