/*
 * Runs the bottom main menu: a panel slid by a SpringPosition between a hidden stand-by position
 * and a shown position, plus badges for gacha points and friend requests. StandBy, BringIn and
 * Dismiss set the spring target and the _isMenuIn and _dismissed flags; DoneSpringPosition reads
 * those flags when the slide ends. SelectMenu maps a button's name suffix onto _menuSeqName to
 * open the news web view or change the game sequence.
 */
using UnityEngine;

/*
 * メインメニュー
 */
public class PanelMainMenu : MonoBehaviour 
{
	public enum MainMenuType
	{
		Information =0,
		Party,
		Compose,
		Lottery,
		Friend,
		Shop,
		Menu,
		Max
	}

	public Camera		_guiCam;
	public GameObject	_nullItems;			// メニュー全体枠
	public UIButton[]	_menuButtons;		// メニューの配列
	public UISprite		_pullTab;

	/// <summary>
	/// Indexed by the number parsed from a menu button's name; slot 6 is "Option", where
	/// MainMenuType names it Menu.
	/// </summary>
	private static readonly string[] _menuSeqName = new string[]{
		"Information",
		"Party",
		"Compose",
		"Lottery",
		"Friend",
		"Shop",
		"Option"
	};

	public GameObject	_lotteryCounter;
	public UILabel		_lotteryNum;
	public	GameObject	_friendReqCounter;	// フレンド申請通知
	public	UILabel		_friendReqNum;

	public GameObject	_shopSaleIcon;

	// popup
	public Collider _touchBlock;

	/// <summary>
	/// Only the y coordinate differs: the panel rests at 83 when shown and at -82 when on stand-by.
	/// </summary>
	private static readonly Vector3 _targetIn  = new Vector3(0f,  83, 0f);	// ウィンドウインするとき
	private static readonly Vector3 _targetOut = new Vector3(0f, -82, 0f);	// ウィンドウアウトするとき
	private SpringPosition _springPos;
	private bool	_isMenuIn;
	private bool	_dismissed;

	private int		_reqNum;
	private int		_arcanaPt;	// アルカナ回数

	void Awake()
	{
		_springPos = this.gameObject.GetComponent<SpringPosition>();
		this.transform.localPosition = _targetOut;
		_springPos.target = _targetOut;
		_springPos.enabled = false;
		_isMenuIn = false;
		_dismissed = false;
		
		// Starting at -1 makes the first Update redraw both badges for any count of zero or more.
		_reqNum = -1;
		_arcanaPt = -1;
	}

	void Start()
	{
		foreach(UIButton button in _menuButtons) {
			// During the tutorial every menu button is disabled and redrawn in its disabled
			// colour.
			if (SequenceManager.IsTutorial()) {
				button.isEnabled = false;
				button.UpdateColor(false, true);
			} else {
				button.isEnabled = true;
			}
		}
	}

	void Update()
	{

		int newArcanaPt = DataManager.user.player.gachaPt;
		if (_arcanaPt != newArcanaPt) {
			// Counts whole draws affordable, e.g. 250 points at a rate of 100 gives 2; above 10
			// the badge reads "10+".
			int arcanaNum = newArcanaPt / DataManager.config.normalgacha_rate;
			if (arcanaNum > 0) {
				_lotteryCounter.SetActive(true);
				if (arcanaNum > 10) {
					_lotteryNum.text = "10+";
				} else {
					_lotteryNum.text = arcanaNum.ToString();
				}
			} else {
				_lotteryCounter.SetActive(false);
			}
			_arcanaPt = newArcanaPt;
		}

		int newReqNum = 0;
		if (DataManager.user.offeredCount != null) {
			newReqNum = DataManager.user.offeredCount.cnt;
		}
		// A count of zero hides the badge; above 99 it reads "99+".
		if (_reqNum != newReqNum) {
			if (newReqNum == 0) {
				_friendReqCounter.SetActive(false);
			} else {
				_friendReqCounter.SetActive(true);
				
				if (newReqNum > 99) {
					_friendReqNum.text = "99+";
				} else {
					_friendReqNum.text = newReqNum.ToString();
				}
			}
		}

		bool doneSale = false;
		// SetActive is called only when the state differs, and this keeps the sale icon hidden.
		if (_shopSaleIcon.activeSelf != doneSale) {
			_shopSaleIcon.SetActive(doneSale);
		}
	}

	public void StandBy()
	{
		if (_nullItems.activeSelf == false) {
			_nullItems.SetActive(true);
		}
		
		_springPos.target = _targetOut;
		_springPos.enabled = true;
		
		_pullTab.cachedGameObject.SetActive(true);
		_pullTab.enabled = true;
		_isMenuIn = false;
		_dismissed = false;
	}

	public void BringIn()
	{
		if (_nullItems.activeSelf == false) {
			_nullItems.SetActive(true);
		}
		
		_springPos.target = _targetIn;
		_springPos.enabled = true;
		
		_pullTab.cachedGameObject.SetActive(true);
		_pullTab.enabled = false;
		_isMenuIn = true;
		_dismissed = false;
	}

	/// <summary>
	/// Sends the panel 100 units below the stand-by position, to y -182, and hides the pull tab
	/// instead of only disabling it.
	/// </summary>
	public void Dismiss()
	{
		_pullTab.cachedGameObject.SetActive(false);
		
		Vector3 dismissPos = _targetOut;
		dismissPos.y -= 100.0f;
		_springPos.target = dismissPos;
		_springPos.enabled = true;
		
		_isMenuIn = false;
		_dismissed = true;
	}

	public bool IsMenuIn()
	{
		return _isMenuIn;
	}

	public bool	IsMenuStandBy()
	{
		return _isMenuIn == false && _dismissed == false;
	}

	/// <summary>
	/// Returns the button's position as it will be once the menu is shown, by adding the shown
	/// offset of 83 to the button's local y.
	/// </summary>
	public Vector3 GetMenuPos(MainMenuType type)
	{
		Vector3 menuPos = _menuButtons[(int)type].transform.localPosition;
		menuPos.y += _targetIn.y;
		return menuPos;
	}

	public GameObject GetMenuBtnObj(MainMenuType type)
	{
		return _menuButtons[(int)type].gameObject;
	}

	/// <summary>
	/// The touch sound plays only when the menu comes in, not when it goes back to stand-by.
	/// </summary>
	void OnTapPullTab()
	{
		if (_isMenuIn) {
			StandBy();
		} else {
			SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
			BringIn();
		}
	}

	private void SelectMenu(GameObject obj)
	{
		SoundManager.GetSePlayer().PlaySE("SE_FIX");
		string name = obj.name;
		string indexStr = name.Substring(name.LastIndexOf('_') + 1);
		int index = 0;
		int.TryParse(indexStr, out index);

		// Out-of-range indexes are ignored before any sequence change.
		if (index < 0 || index >= _menuSeqName.Length) {
			return;
		}

		if (_menuSeqName[index] == "Information") {
			SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
			string url = DataManager.accessor.getWebURL("web/info");
			ShowWebDialog("【お知らせ】", url);
		} else {
			// Background music fades out unless the menu track is already playing.
			if (SoundManager.GetBgmPlayer().GetPlayName() != "BGM_MENU") {
				SoundManager.GetBgmPlayer().FadeOut(0.5f);
			}
			if (_menuSeqName[index] == "Lottery") {
				SeqLottery.SetGlobalMode();
			}
			StopAllCoroutines();
			SequenceManager.ChangeSequence(_menuSeqName[index]);
		}

		if (_menuSeqName[index] == "Party") {
			SeqParty._isConquestParty = false;
		}
	}

	private void DoneSpringPosition()
	{
		// After a dismiss the whole item frame is switched off; otherwise the pull tab is enabled
		// only while the menu is not shown.
		if (_dismissed) {
			// アウトお疲れ様
			
			// 停止しましょ
			_nullItems.SetActive(false);
		} else {
			// プルタブ有効化制御
			_pullTab.enabled = !_isMenuIn;
		}
	}

	/// <summary>
	/// Only retracts a shown menu; it never brings the menu in.
	/// </summary>
	private void Tap()
	{
		if (_isMenuIn) {
			StandBy();
		}
	}

	private void ShowWebDialog(string header, string src)
	{
		GameObject webDialogObj = Instantiate(Resources.Load("2D/Prefab/Common/Panel_Web")) as GameObject;
		webDialogObj.name = "Panel_Web";
		PanelWebDialog webDialog = webDialogObj.GetComponent<PanelWebDialog>();
		string url = src;
		// Only sources without an http or https scheme are passed through getWebURL.
		if (!src.Contains("http://") && !src.Contains("https://")) {
			url = DataManager.accessor.getWebURL(src);
		}
		webDialog.SetWebViewDialog((bool sel) => {
			DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
			// Unity's overloaded equality makes a destroyed component compare equal to null, so a
			// callback arriving after this menu is gone returns early.
			if (this == null) {
				return;
			}
			webDialog.Dismiss(true);
			DataManager.session.setNewsShown();	// 見せました
			
		}, header, url);
	}
}
