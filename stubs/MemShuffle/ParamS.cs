// Stands in for the MemShuffle library's ParamS_* holders (which kept values shuffled in memory):
// here a plain holder of the value, read and written through Value as the game does.
namespace MemShuffle
{
	public class ParamS_int
	{
		public int Value;
		public ParamS_int() { }
		public ParamS_int(int value) { Value = value; }
	}

	public class ParamS_long
	{
		public long Value;
		public ParamS_long() { }
		public ParamS_long(long value) { Value = value; }
	}

	public class ParamS_float
	{
		public float Value;
		public ParamS_float() { }
		public ParamS_float(float value) { Value = value; }
	}

	public class ParamS_string
	{
		public string Value;
		public ParamS_string() { }
		public ParamS_string(string value) { Value = value; }
	}
}
