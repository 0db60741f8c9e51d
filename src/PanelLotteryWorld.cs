/*
 * Builds one world's tab and panel on the gacha bar selection screen. Init sets the index, starts
 * loading the banner texture and names the sprites. It then builds a grid of BarIconItem buttons
 * for each place in the world's areas that has a gacha, reusing items from earlier builds. The
 * world counts as enabled when any icon is open; otherwise its name shows as ？？？ and its tab is
 * disabled. Update polls the asset bundle until the banner arrives. The parent drives
 * ActivatePanel and ActivateBarCursor and receives tab clicks directly and bar clicks through the
 * icons.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PanelLotteryWorld : MonoBehaviour {
    public Transform _nullItems;
    public UISprite _spriteBase;
    public UISprite _spriteTab;
    public Transform _transTab;
    public UIButton _btnTab;
    public UILabel[] _worldName;
    public UITexture _bannerTex;
    public UISprite _cursor;

    public GameObject _nullIcons;

    private bool _bInitDone;
    private bool _bBannerDone;
    private bool _bEnableWorld;
    private string _bannerTexName;
    private GameObject _parentObj;
    private List<BarIconItem> _iconBarList;
    private int _index;

    private void Awake() {
        _iconBarList = new List<BarIconItem>();
    }

    public void ActivatePanel(bool b) {        
        GameObject nullPanel = FindGameObjectInChildren("Null_Panel");
        Transform trans = nullPanel.transform;
        Vector3 pos = trans.localPosition;
        // The active panel moves to z -4 and its tab to x 0; an inactive panel stays at z 0 with
        // its tab shifted to x 30.
        pos.z = (b) ? -4f : 0f;
        trans.localPosition = pos;

        Vector3 tabPos = _transTab.localPosition;
        tabPos.x = (b) ? 0f : 30f;
        _transTab.localPosition = tabPos;
    }

    /// <summary>
    /// The cursor is hidden first and shown only beside an icon that matches both area and place,
    /// offset 35 right and 5 down. Ids that match no icon, such as the -1 pair, leave it hidden.
    /// </summary>
    public void ActivateBarCursor(int areaId, int placeId) {
        _cursor.enabled = false;
        for (int i = 0; i < _iconBarList.Count; ++i) {
            if (_iconBarList[i].GetAreaID() == areaId && _iconBarList[i].GetPlaceID() == placeId) {
                _cursor.enabled = true;
                Vector3 pos = _iconBarList[i].GetIconPositionLocal();
                pos.x += 35f;
                pos.y -= 5f;
                pos.z = 0.3f;
                _cursor.cachedTransform.localPosition = pos;

                break;
            }
        }
    }

    public void Init(int idx, daWorldInfo worldInfo, GameObject parent) {
        _index = idx;
        _parentObj = parent;


        // World id 3 gives Home_BannerPic_03. A blank banner is shown until Update finds the
        // bundle texture.
        _bannerTexName = string.Format("Home_BannerPic_{0:D2}", worldInfo.id);
        Texture tmpTex = Resources.Load("2D/Texture/Common/banner_Blank") as Texture2D;
        _bannerTex.mainTexture = tmpTex;
        _bannerTex.MarkAsChangedLite();
        AssetBundleManager.Get().LoadRequest(typeof(Texture2D), "Bundle/HomeSelect", _bannerTexName);


        // Sprites are numbered from 1, so index 0 uses main_gui_Box_01 and main_gui_tag_01.
        string spriteName = (idx + 1).ToString("d2");
        _spriteBase.spriteName = "main_gui_Box_" + spriteName;
        _spriteTab.spriteName = "main_gui_tag_" + spriteName;

        // アイコン作る
        MakeIcons(worldInfo.id);

        _worldName[0].text = (_bEnableWorld) ? worldInfo.name : "？？？";
        _worldName[1].text = (_bEnableWorld) ? worldInfo.name : "？？？";

        Vector3 tabPos = _transTab.localPosition;
        // Tabs stack downward 80 units per index, so index 2 sits at y -160.
        tabPos.y = _index * -80f;
        _transTab.localPosition = tabPos;
        _btnTab.isEnabled = _bEnableWorld;

        _bInitDone = true;
    }

    public int GetIndex() {
        return _index;
    }

    private void MakeIcons(int worldID) {
        // The grid has three columns with cells 150 wide and 158 tall. Item i sits at column i % 3
        // and row i / 3, so i = 4 lands at (150, -158).
        int iconWidthNum = 3;
        int iconWidth = 150;
        int iconHeight = 158;
        float baseX = 0.0f;
        float baseY = 0.0f;

        daAreaInfo[] areaInfos = DataManager.map.getAreas();
        List<daPlaceInfo> pList = new List<daPlaceInfo>();
        foreach (daAreaInfo ai in areaInfos) {
            if (ai.worldId == worldID) {
                foreach (daPlaceInfo pi in ai.places) {
                    if (pi.gacha > 0) {
                        pList.Add(pi);
                    }
                }
            }
        }

        // Places are sorted ascending by gacha number. List.Sort is not stable, so places that
        // share a number have no set order.
        pList.Sort((daPlaceInfo p0, daPlaceInfo p1) => {
            if(p0.gacha > p1.gacha) {
                return 1;
            }
            else if(p0.gacha < p1.gacha) {
                return -1;
            }

            return 0;
        });
                    
        GameObject prefab = Resources.Load("2D/Prefab/Lottery/BarIconItem") as GameObject;

        // ガチャがオープンしているエリア存在する
        _bEnableWorld = false;

        int barListSize = _iconBarList.Count;
        Transform tempTrans = FindGameObjectInChildren("UIGrid").transform;
        List<GameObject> goList = new List<GameObject>();

        BarIconItem bar = null;
        GameObject instanceGo = null;
        for (int i = 0; i < pList.Count; ++i) {            
            daPlaceInfo placeInfo = pList[i];
            Vector3 pos = new Vector3(baseX + (i % iconWidthNum) * iconWidth, baseY - (i / iconWidthNum) * iconHeight, 0f);

            // Items beyond the existing pool are created under _nullIcons, and existing ones are
            // reused and reactivated. The loop at the end hides leftover items when this world has
            // fewer places than before.
            if (i >= barListSize) {
                instanceGo = NGUITools.AddChild(_nullIcons, prefab);
                bar = instanceGo.GetComponent<BarIconItem>();
                _iconBarList.Add(bar);
            }
            else {
                bar = _iconBarList[i];
                bar.gameObject.SetActive(true);
            }

            bar.gameObject.name = "btnBarIcon_" + i.ToString();
            bar.Initialize(placeInfo, _parentObj, pos);

            // Setting transform.parent keeps the world position and scale, so the local scale and
            // position are set again after the item moves under the UIGrid child.
            bar.gameObject.transform.parent = tempTrans;
            bar.gameObject.transform.localScale = Vector3.one;
            bar.gameObject.transform.localPosition = new Vector3(baseX + (i % iconWidthNum) * iconWidth, baseY - (i / iconWidthNum) * iconHeight, 0f);

            if (!_bEnableWorld) {
                _bEnableWorld = bar.IsGachaOpen();
            }
        }

        for (int i = barListSize - 1; i >= pList.Count; --i) {
            _iconBarList[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Searches goBase itself and all its descendants, inactive ones included, and returns the
    /// first object with exactly that name, or null if none matches.
    /// </summary>
    private GameObject FindGameObjectInChildren(string szName, GameObject goBase = null) {
        if (goBase == null) {
            goBase = this.gameObject;
        }

        Transform[] transforms = goBase.GetComponentsInChildren<Transform>(true);
        foreach (Transform transform in transforms) {
            if (transform.name == szName) {
                return transform.gameObject;
            }
        }

        return null;
    }

    private void Update() {
        if (!_bInitDone) {
            return;
        }

        if (_bBannerDone) {
            return;
        }

        // After Init, this runs each frame until the requested texture is available; _bBannerDone
        // then stops further lookups.
        AssetBundleManager abm = AssetBundleManager.Get();
        Texture2D tex = abm.GetObject(typeof(Texture2D), _bannerTexName, null) as Texture2D;
        if (tex == null) {
            return;
        }

        _bannerTex.mainTexture = tex;
        _bannerTex.MarkAsChangedLite();
        _bBannerDone = true;
    }

    private void OnClickTab() {
        _parentObj.SendMessage("SelectWorldTab", this, SendMessageOptions.DontRequireReceiver);
    }
}
