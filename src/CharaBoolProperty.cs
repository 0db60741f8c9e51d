/// <summary>
/// The yes/no properties the card list can be filtered by ("CardFilter_" + value keys); Max is the
/// count. No list here filters by one yet.
/// </summary>
public enum CharaBoolProperty
{
	Max
}
