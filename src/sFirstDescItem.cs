/*
 * Pairs a title and a message string with one USER_FLAGS value.
 */
using UnityEngine;

public struct sFirstDescItem
{
	public string title;

	public string message;

	public USER_FLAGS flag;
}
