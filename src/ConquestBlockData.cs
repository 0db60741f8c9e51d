/// <summary>
/// A block of expeditions: its title and picture, and the expedition it starts at.
/// </summary>
public class ConquestBlockData
{
	public string title;
	public int stage_img_id;
	public int start_expedition_cnt;
}
