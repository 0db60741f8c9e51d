/// <summary>
/// The player's side of the cover (map) event: points and the next reward's, the fever running,
/// and a notice still to show. point is -1 until the event data has been loaded.
/// </summary>
public class daCover
{
	public int point = -1;
	public int next;
	public string text;
	public CoverFever fever = new CoverFever();

	int _shownFeverEnd;

	public bool isOpen
	{
		get { return DataManager.gameinfo.cover != null && DataManager.gameinfo.cover.isOpen; }
	}

	public bool isPlayable
	{
		get { return DataManager.gameinfo.cover != null && DataManager.gameinfo.cover.isPlayable; }
	}

	/// <summary>
	/// The fever running at the server time, else None.
	/// </summary>
	public FeverType feverMode
	{
		get { return (fever != null && fever.end > DataManager.getServerTime()) ? fever.type : FeverType.None; }
	}

	public string feverText
	{
		get { return (fever == null) ? string.Empty : fever.text; }
	}

	public string timeLeft
	{
		get { return DataManager.getDiffTime(fever.end, true); }
	}

	/// <summary>
	/// A fever runs whose start effect has not been shown yet.
	/// </summary>
	public bool hasFeverEffect()
	{
		return feverMode != FeverType.None && fever.end != _shownFeverEnd;
	}

	public void clearFeverModeEffect()
	{
		_shownFeverEnd = (fever == null) ? 0 : fever.end;
	}
}
