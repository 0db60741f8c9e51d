/// <summary>
/// Kinds used by the data tables.
/// </summary>
public class DataTable
{
	public enum REP_TYPE
	{
		TYPE_DAILY,
		TYPE_WEEKLY,
	}
}
