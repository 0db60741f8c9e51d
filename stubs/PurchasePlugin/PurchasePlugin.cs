// Stands in for the store billing plugin (PurchasePlugin). Products are listed from the ids the
// game passes; a purchase never goes through: it answers unpaid and records an IAP error, which
// the game reads through isIAPError/getIAPError*.
using System;

public static class PurchasePlugin
{
	public const int UnpaidErrorCode = -1;

	static bool _iapError;
	static int _iapErrorCode;
	static string _iapErrorMessage = string.Empty;
	static int _iapErrorTotal;

	/// <summary>Installs the plugin for the named object; the stand-in answers through callbacks instead.</summary>
	public static void Install(string objectName) { }

	/// <summary>Lists the products named by the ids the game passes, in that order.</summary>
	public static void DownloadProducts(string[] productIDs, Action<string[]> onDone)
	{
		onDone(productIDs == null ? new string[0] : (string[])productIDs.Clone());
	}

	/// <summary>Answers false (unpaid) and records the IAP error.</summary>
	public static void Buy(string productID, Action<bool> onDone)
	{
		_iapError = true;
		_iapErrorCode = UnpaidErrorCode;
		_iapErrorMessage = "Purchase is not available (stand-in).";
		_iapErrorTotal++;
		onDone(false);
	}

	/// <summary>Purchased items waiting to be committed: none, as nothing is ever paid.</summary>
	public static int GetPurchaseItemNum() { return 0; }

	public static bool isIAPError() { return _iapError; }
	public static int getIAPErrorCode() { return _iapErrorCode; }
	/// <summary>The store server's response code; the stand-in has no server, so 0.</summary>
	public static int getIAPErrorCodeResponse() { return 0; }
	public static string getIAPErrorMessage() { return _iapErrorMessage; }
	public static int getIAPErrorTotal() { return _iapErrorTotal; }

	public static void clearIAPError()
	{
		_iapError = false;
		_iapErrorCode = 0;
		_iapErrorMessage = string.Empty;
		_iapErrorTotal = 0;
	}
}
