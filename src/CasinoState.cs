/*
 * Shows a ticket count in a label, capped at 999, and shows or hides an info button. Tapping the
 * info button opens a single web dialog built from a prefab. The dialog's close callback dismisses
 * it and allows it to be opened again.
 */
using UnityEngine;

public class CasinoState : MonoBehaviour {

    public GameObject _btnInfo;
    public UILabel _tickeNumLabel;

    private int _ticketNum;
    private string _time;
    private bool _isInfoOpen;

    /// <summary>
    /// SetTicketNum caps the value here, so a count of 1500 is shown as "999枚".
    /// </summary>
    static private int _TicketMaxNum = 999;

    void Awake()
    {
    }

    public void Initialize()
    {
        _tickeNumLabel.text = "0";
        _ticketNum = 0;
        _time = string.Empty;
        _isInfoOpen = false;
    }

    public void SetTicketNum(int ticket_num)
    {
        // The stored value may be capped, so passing 1500 again still compares unequal to 999 and
        // rewrites the same label.
        if (_ticketNum != ticket_num)
        {
            _ticketNum = ticket_num;
            if (_ticketNum > _TicketMaxNum)
            {
                _ticketNum = _TicketMaxNum;
            }
            _tickeNumLabel.text = _ticketNum + "枚";
        }
    }

    public void HideInfoButton(bool hide)
    {
        _btnInfo.SetActive(!hide);
    }

    void OnTapInfo()
    {
        // Stops a second dialog from opening until the callback resets this flag.
        if (_isInfoOpen) { return; }
        SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
        _isInfoOpen = true;
        Object resource = Resources.Load("2D/Prefab/Common/Panel_Web");
        GameObject obj = Instantiate(resource) as GameObject;
        obj.name = "Panel_Web";
        var webDialog = obj.GetComponent<PanelWebDialog>();
        string title = "【限时轮盘情报！】";
        webDialog.SetWebViewDialog((bool sel) =>
        {
            DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
            // Unity's == reports a destroyed component as null, so the callback returns early
            // instead of touching fields on a dead object.
            if (this == null)
            {
                return;
            }
            webDialog.Dismiss(true);
            webDialog = null;
            _isInfoOpen = false;
            DataManager.session.setNewsShown();
        }, title, DataManager.accessor.getWebURL("web/time_attack"));
    }
}
