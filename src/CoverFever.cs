/// <summary>
/// A fever of the cover event: its kind, until when it runs, and the text its effect shows.
/// </summary>
public class CoverFever
{
	public FeverType type;
	public int end;
	public string text;
}
