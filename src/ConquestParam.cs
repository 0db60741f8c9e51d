/// <summary>
/// An enemy stronghold (base) of a conquest field and how the fight at it stands. status holds a
/// ConquestBaseState; deck_id is the party fighting there (-1: none).
/// </summary>
public class ConquestParam
{
	public int base_id;
	public string name;
	public string town_name;
	public string info;
	public int level;
	public int bg;
	public int field_type;			// 1: a big field
	public int status;
	public bool formidable_flag;	// a strong base
	public int deck_id = -1;
	public int wave;				// wave reached, 0: not fought yet
	public int max_wave;
	public int turn;				// turns fought
	public bool turn_end;

	public bool isCleared()
	{
		return status == (int)ConquestBaseState.ConquestBaseState_Smashed;
	}
}
