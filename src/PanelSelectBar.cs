/*
 * Hosts one PanelLotteryWorld per world and routes selections between them and the lottery
 * sequence. Init opens the view and builds the world panels the first time building succeeds. It
 * then moves the bar cursor and shows the current world's panel. World panels and their icons send
 * SelectWorldTab and SelectBar back to this object, and a bar selection is forwarded to the
 * sequence object as OnClickBar.
 */
using System.Collections.Generic;
using UnityEngine;

public class PanelSelectBar : MonoBehaviour {
    public GameObject _nullItems;
    public GameObject _nullSelPanel;

    private List<PanelLotteryWorld> _panelLotteryWorldList;
    private GameObject _goSeqLottery;
    private bool _bInitEnd;

    private int _activePanelIdx = -1;

    public bool _IsInitEnd {
        get { return _bInitEnd; }
    }

    public void Awake() {
        _panelLotteryWorldList = new List<PanelLotteryWorld>();
    }

    public void Init(GameObject goSeqLottery, int worldID, int curAreaID, int curPlaceID) {
        Open();

        // Building is retried until it succeeds once. A null world array leaves _bInitEnd false,
        // so Refresh is skipped and the next Init tries again.
        if (!_bInitEnd) {
            InitImpl(goSeqLottery, worldID, curAreaID, curPlaceID);    
        }

        if (_bInitEnd) {
            Refresh(worldID, curAreaID, curPlaceID);
        }        
    }

    private void InitImpl(GameObject goSeqLottery, int worldID, int curAreaID, int curPlaceID) {
        _goSeqLottery = goSeqLottery;

        daWorldInfo[] worldInfos = DataManager.map.getWorlds();
        if (worldInfos == null) {
            DebugUtils.LogError("daWorldInfo array is null");
            return;
        }

        int panelListSize = _panelLotteryWorldList.Count;
        GameObject instanceGo = null;
        PanelLotteryWorld worldPanel = null;
        for (int i = 0; i < worldInfos.Length; ++i) {
            if (i >= panelListSize) {

                instanceGo = NGUITools.AddChild(_nullSelPanel, Resources.Load("2D/Prefab/Lottery/Panel_LotteryWorld") as GameObject);
                worldPanel = instanceGo.GetComponent<PanelLotteryWorld>();
                _panelLotteryWorldList.Add(worldPanel);
            }
            else {
                worldPanel = _panelLotteryWorldList[i];
                worldPanel.gameObject.SetActive(true);
            }

            instanceGo.name = "Panel_LotteryWorld" + i.ToString();
            worldPanel.Init(i, worldInfos[i], gameObject);
        }

        // Panels from an earlier build beyond the current world count are hidden, not destroyed.
        for (int i = panelListSize - 1; i >= worldInfos.Length; --i) {
            _panelLotteryWorldList[i].gameObject.SetActive(false);
        }

        _bInitEnd = true;
    }

    private void Refresh(int worldID, int curAreaID, int curPlaceID) {
        ActivateBarCursor(curAreaID, curPlaceID);    
        // World ids map to panel indices by subtracting one, so world 1 shows panel 0.
        ActivatePanel(worldID - 1);
    }

    public void Open() {
        _nullItems.SetActive(true);
    }

    public void Close() {
        _nullItems.SetActive(false);
    }

    /// <summary>
    /// The -1 ids match no icon, so every world panel hides its cursor.
    /// </summary>
    public void DisableBarCursor() {
        if (_bInitEnd) {
            ActivateBarCursor(-1, -1);
        }
    }

    private void ActivateBarCursor(int areaId, int placeId) {
        for (int i = 0; i < _panelLotteryWorldList.Count; ++i) {
            _panelLotteryWorldList[i].ActivateBarCursor(areaId, placeId);
        }
    }

    private void ActivatePanel(int idx) {
        // _activePanelIdx starts at -1, so the first call always applies; choosing the panel
        // already shown does nothing.
        if (idx == _activePanelIdx) {
            return;
        }

        _activePanelIdx = idx;
        _panelLotteryWorldList[idx].ActivatePanel(true);
        for (int i = 0; i < _panelLotteryWorldList.Count; ++i) {
            if (i != idx) {
                _panelLotteryWorldList[i].ActivatePanel(false);
            }
        }
    }

    private void SelectBar(BarIconItem barIcon) {
        ActivateBarCursor(barIcon.GetAreaID(), barIcon.GetPlaceID());
        // This uses the default SendMessage options, so Unity reports an error if nothing on the
        // sequence object handles OnClickBar.
        _goSeqLottery.SendMessage("OnClickBar", barIcon);
    }

    private void SelectWorldTab(PanelLotteryWorld lotWorld) {
        ActivatePanel(lotWorld.GetIndex());
    }
}
