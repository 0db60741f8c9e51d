/// <summary>
/// Describes one tip: an index, seven bool flags, four int arrays (disp_block, eneset, town, area)
/// and its text.
/// </summary>
public struct sTipsInfo
{
	public int index;

	public bool raid;

	public bool cover;

	public bool mission;

	public bool fixedhelper;

	public bool casino;

	public bool conquest;

	public bool bigfield;

	public int[] disp_block;

	public int[] eneset;

	public int[] town;

	public int[] area;

	public string text;
}
