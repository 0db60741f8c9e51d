/// <summary>
/// Small helpers for the battle characters.
/// </summary>
public class chUtils
{
	/// <summary>
	/// A character paired with a value measured from it (the near-enemy list pairs each enemy with
	/// its distance).
	/// </summary>
	public class Pair<TChara, TValue>
	{
		public TChara Chara;
		public TValue Value;

		public Pair( TChara chara, TValue value )
		{
			Chara = chara;
			Value = value;
		}
	}
}
