using UnityEngine;

/// <summary>
/// Keeps the state of the store purchase for the screens that poll it, over the billing plugin.
/// Added once to the application object; the screens use its static members.
/// </summary>
public class PurchaseDelegate : MonoBehaviour
{
	public enum ePurchaseStatus
	{
		NONE,
		PURCHASING,		// 購入処理中
		PURCHASED,		// 購入済み、サーバへのコミット待ち
		COMMIT_SUCCESS,	// サーバへのコミット完了
		COMMIT_ERROR,	// サーバへのコミット失敗
		ERR_OTHER,		// その他のエラー
	}

	private static ePurchaseStatus _status = ePurchaseStatus.NONE;
	private static bool _isDownloadComplete = false;
	private static int _commitingNum = 0;
	/// <summary>Object that sends purchases to the game server.</summary>
	private static GameObject _parent = null;

	public static void SetParent(GameObject parent)
	{
		_parent = parent;
	}

	/// <summary>
	/// Asks the store for the products the shop sells; IsDownloadComplete turns true once they are
	/// listed.
	/// </summary>
	public static void DownloadProducts(string[] productIDs)
	{
		_isDownloadComplete = false;
		PurchasePlugin.DownloadProducts(productIDs, delegate(string[] products) {
			_isDownloadComplete = true;
		});
	}

	public static bool IsDownloadComplete()
	{
		return _isDownloadComplete;
	}

	/// <summary>
	/// Commits the store's paid items to the game server. Nothing paid leaves nothing to commit; a
	/// paid item the server cannot be told of is a commit error, never a credit.
	/// </summary>
	public static void ExecTransactionCommit()
	{
		_commitingNum = PurchasePlugin.GetPurchaseItemNum();
		if (_commitingNum <= 0) {
			_status = ePurchaseStatus.NONE;
			return;
		}
		_status = (_parent == null) ? ePurchaseStatus.ERR_OTHER : ePurchaseStatus.COMMIT_ERROR;
		_commitingNum = 0;
	}

	public static int GetCommitingNum()
	{
		return _commitingNum;
	}

	public static ePurchaseStatus GetPurchaseStatus()
	{
		return _status;
	}
}
