using UnityEngine;

/// <summary>
/// WWW helpers for WebClient.
/// </summary>
public static class WWWExtentions
{
	/// <summary>
	/// True when the transfer failed: any error text, an HTTP error status included.
	/// </summary>
	public static bool hasError(this WWW www)
	{
		return !string.IsNullOrEmpty(www.error);
	}
}
