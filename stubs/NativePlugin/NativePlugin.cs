// Stands in for the game's bridge to its native plugin (NativePlugin). HMACSHA1 and the UUID are
// computed for real; alert, clipboard, idle timer, break key, network check, registration id and
// user info are plain stand-ins that keep what they are given.
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public static class NativePlugin
{
	/// <summary>Set by AppInit from the revision file; empty when none is known.</summary>
	public static string svnRevision = string.Empty;

	/// <summary>What SetClipBoard last copied.</summary>
	public static string ClipBoard { get; private set; }

	/// <summary>True while the game asks the device not to sleep.</summary>
	public static bool IdleTimerAvoided { get; private set; }

	/// <summary>The alert on screen (null when none): its receiver object and method.</summary>
	public static string[] PendingAlert { get; private set; }

	/// <summary>HMAC-SHA1 of data under key (both UTF-8), as lower-case hex.</summary>
	public static string HMACSHA1(string key, string data)
	{
		using (var hmac = new System.Security.Cryptography.HMACSHA1(Encoding.UTF8.GetBytes(key)))
			return Convert.ToHexString(hmac.ComputeHash(Encoding.UTF8.GetBytes(data))).ToLowerInvariant();
	}

	/// <summary>Answers (0, uuid) at once: the device's id, the one DataManager.IssueUUID keeps (PlayerPrefs "UUID"), a new one when renew is set or none is kept.</summary>
	public static void GetUUID(bool renew, Action<int, string> cb)
	{
		if (renew || !PlayerPrefs.HasKey("UUID"))
			PlayerPrefs.SetString("UUID", Guid.NewGuid().ToString());
		cb(0, PlayerPrefs.GetString("UUID"));
	}

	public static string GetSVNResivison() { return svnRevision; }

	/// <summary>The push registration id: the stand-in has no push service, so none.</summary>
	public static string GetGCMRegistrationId() { return string.Empty; }

	public static bool IsConnectNetwork() { return true; }

	public static void SetClipBoard(string text) { ClipBoard = text; }

	public static void AvoidIdleTimer(bool avoid) { IdleTimerAvoided = avoid; }

	public static void InitBreakKey() { }

	public static void TerminateBreakKey() { }

	public static void SetUserInfo(int areaID, string name, string extend) { }

	/// <summary>Shows a two-button alert; AnswerAlert sends the chosen button ("Index0"/"Index1") to objectName's method.</summary>
	public static void ShowAlert2(string title, string message, string button0, string button1, string objectName, string method)
	{
		PendingAlert = new string[] { objectName, method, title, message, button0, button1 };
	}

	/// <summary>For the host and tests: presses button 0 or 1 of the pending alert.</summary>
	public static void AnswerAlert(int button)
	{
		string[] alert = PendingAlert;
		if (alert == null)
			return;
		PendingAlert = null;
		GameObject receiver = GameObject.Find(alert[0]);
		if (receiver != null)
			receiver.SendMessage(alert[1], "Index" + button, SendMessageOptions.DontRequireReceiver);
	}
}
