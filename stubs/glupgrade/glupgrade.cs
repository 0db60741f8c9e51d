// Stands in for the self-update SDK (glupgrade): the network is up and there is never an update,
// so InitUpgrade answers 0 at once and no download callback fires.
using System;

public static class glupgrade
{
	public class Callback
	{
		public Action<string> _onDownloadStart;
		public Action<string> _onDownloadChange;
		public Action<string> _onDownloadFinish;
		public Action<string> _onDownloadCancel;
		public Action<string> _onMD5CheckStart;
		public Action<string> _onMD5CheckFinish;
		public Action<string> _onError;
	}

	static readonly Callback _callback = new Callback();

	public static void gluInit() { }

	public static Callback getCallback() { return _callback; }

	/// <summary>Non-zero: a network is available.</summary>
	public static int checkNetworkStatus() { return 1; }

	/// <summary>0: the update information was read and no update is needed.</summary>
	public static int InitUpgrade() { return 0; }

	public static void startUpdate() { }

	public static void stopUpdate() { }
}
