/// <summary>
/// The card filter's yes/no properties; Max is the count. SeqTitle clears the saved filter
/// ("CardFilter_" + i) for each; no filter property is named anywhere else.
/// </summary>
public enum CharaBoolProperty
{
	Max
}
