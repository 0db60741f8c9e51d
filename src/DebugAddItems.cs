/*
 * Debug screen that lets a developer pick characters, character reinforce entries, weapon evolve,
 * reinforce and smelt entries, other items or player exp, and send them to development server
 * endpoints. A tab click sets the current add type, clears the selection and counts, and calls
 * InitFilterList. InitFilterList collects IDs from the DataManager tables, sets which panels show,
 * and filters by job, weapon kind and rarity. InitListBySort then turns the IDs into sorted name,
 * ID and rarity entries, and InitList shows them in a pooled grid. Clicking an entry stores its ID
 * and loads a card image in a coroutine, and the send handlers build query strings for
 * DataManager.accessor.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The private On... handlers receive the clicked UI GameObject and branch on its name with no
/// default case, so a renamed UI object simply stops matching and changes nothing.
/// </summary>
public class DebugAddItems : MonoBehaviour
{

    /// <summary>
    /// Order matters: the numeric value indexes _panelOpenFlag and _addTypeTxt, and
    /// SetTabItemBgSprite compares it with the index of each tab background. Max is the count used
    /// to size _panelOpenFlag.
    /// </summary>
    private enum ADD_TYPE
    {
        Character,
        CharaReinforce,
        WeaponEvolve,
        WeaponReinforce,
        WeaponSmelt,
        EtcItems,
		AddExp,

        Max
    }

    /// <summary>
    /// Each value is a bit index in a _panelOpenFlag row and an index into _objPanelList, so the
    /// panels in that array must be in this order and there must be at least Max of them.
    /// </summary>
    private enum PANEL_FLAG
    {
        Character_List,
        General_Sort,
        Rarity_Filter,
        JobType_Filter,
        WeaponKind_Filter,
        ItemSelector,
        Card_OrgImg,
        Card_Count,
        EtcItem_Count,
        Market_Basket,
        Add_Exp,

        Max
    }

    /// <summary>
    /// OnSortType picks a value and the end of InitListBySort applies it. Each inverse variant
    /// sorts with the same comparer as its plain one and then reverses the list, so it is always
    /// the exact reverse of the plain order.
    /// </summary>
    private enum SORT_TYPE
    {
        Name,
        NameInverse,
        ID,
        IDInverse,

        Max
    }

    /// <summary>
    /// SortByRarity compares the numeric value directly with the entry's rarity. ALL (0) turns the
    /// filter off, and FourStar (4), for example, keeps only entries whose rarity is 4.
    /// </summary>
    private enum RARITY_FILTER
    {
        ALL,
        OneStar,
        TwoStar,
        ThreeStar,
        FourStar,
        FiveStar,

        Max
    }

    /// <summary>
    /// SortByJobType compares the value with jobtype + 1, so Warrior (1) keeps entries with jobtype
    /// 0 and Shield (5) keeps jobtype 4. ALL (0) turns the filter off.
    /// </summary>
    private enum JOB_FILTER
    {
        ALL,
        Warrior,
        Archery,
        Wizard,
        Healer,
        Shield,

        Max
    }

    /// <summary>
    /// The current tab. It chooses the data table, the visible panels, the send endpoint and the
    /// highlighted tab background.
    /// </summary>
    ADD_TYPE _type = ADD_TYPE.Character;
    SORT_TYPE _sortType = SORT_TYPE.ID;
    RARITY_FILTER _rarityType = RARITY_FILTER.ALL;
    JOB_FILTER _jobType = JOB_FILTER.ALL;
    /// <summary>
    /// Only the WeaponReinforce tab reads this value, in SortByWeaponKind. Like the other filters
    /// it keeps its value across tab changes.
    /// </summary>
    WeaponKind _weaponKind = WeaponKind.ALL;
    /// <summary>
    /// Stays UNDEFINED until an item checkbox is chosen, and IsCallSendFunc blocks EtcItems sends
    /// while it is UNDEFINED. OnTabClick and OnItemClick leave it unchanged.
    /// </summary>
    ItemCode _itemCode = ItemCode.UNDEFINED;

    /// <summary>
    /// Indexed by (int)_type in OnSendToPresentClick and sent as the present type. The six entries
    /// follow ADD_TYPE order from Character to EtcItems.
    /// </summary>
    readonly string[] _addTypeTxt = new string[]
    {
        "card",
        "chara_rf",
        "weapon_ev",
        "weapon_rf",
        "weapon_sk",

        "item"
    };
    /// <summary>
    /// Digits typed on the keypad, kept as text. Empty means nothing has been typed and is shown as
    /// 0. AddEtcItemCount keeps the value below int.MaxValue, so int.Parse on it cannot overflow.
    /// </summary>
    string _etcItemCount = string.Empty;
	/// <summary>
	/// Same digit entry as _etcItemCount, but for the player exp amount. AddCharExpCount caps it
	/// the same way.
	/// </summary>
	string _charaExpCount = string.Empty;

    /// <summary>
    /// The ID of the clicked list entry. OnTabClick resets it to 0, and IsCallSendFunc treats 0 as
    /// "nothing selected".
    /// </summary>
    int _cid
        = 0;
    /// <summary>
    /// Quantity built up with the +1, +5 and +10 buttons. OnSendToPresentClick sends it as the
    /// present value on every tab except EtcItems.
    /// </summary>
    int _cardCount
        = 0;
    
    /// <summary>
    /// Indexed by PANEL_FLAG in SetActivePanel.
    /// </summary>
    public GameObject [] _objPanelList;
    public UICheckbox[] _filterCheckBox;
    public UICheckbox[] _rarityCheckBox;
    public UICheckbox[] _jobCheckBox;
    public UICheckbox[] _weaponKindCheckBox;
    public UICheckbox[] _itemSelectCheckBox;
    /// <summary>
    /// Shows the card loaded by LoadCharaCard. Its starting texture is stored in _orgTexture and
    /// put back on each tab change.
    /// </summary>
    public UITexture _cardTex;
    /// <summary>
    /// One background per tab, in ADD_TYPE order, so that SetTabItemBgSprite can match index i with
    /// _type.
    /// </summary>
    public UISprite [] _tabBGList;
    public UILabel _cardCountLabel;
    public UILabel _etcItemLabel;
    /// <summary>
    /// Disabled by Start, OnTabClick and OnItemClick, and enabled again by any press of a count or
    /// digit button.
    /// </summary>
    public UIButton _sendPresentBtn;

    /// <summary>
    /// Captured in Start before any card texture replaces it, so that OnTabClick can restore the
    /// empty card look.
    /// </summary>
    private Texture _orgTexture;
    /// <summary>
    /// Pool of list entry components in display order. InitList reuses them by index, adds new ones
    /// when the list grows and destroys the extras when it shrinks.
    /// </summary>
    List<debugAddListItem> _addListItem = new List<debugAddListItem>();

    public UILabel _levelLabel;
    public UILabel _expLabel;
    public UILabel _charaExpCountLabel;

    /// <summary>
    /// One row per ADD_TYPE, each with PANEL_FLAG.Max bits that all start false. InitFilterList
    /// rewrites every bit of the current tab's row before SetActivePanel reads that row.
    /// </summary>
    public BitArray[] _panelOpenFlag = new BitArray[(int)ADD_TYPE.Max]{
        new BitArray((int)PANEL_FLAG.Max),  // Character
        new BitArray((int)PANEL_FLAG.Max),  // CharacterRein
        new BitArray((int)PANEL_FLAG.Max),  // WeaponEvol
        new BitArray((int)PANEL_FLAG.Max),  // WeaponRein
        new BitArray((int)PANEL_FLAG.Max),  // WeaponSk
        new BitArray((int)PANEL_FLAG.Max),
        new BitArray((int)PANEL_FLAG.Max)
    };
    /// <summary>
    /// Runs before any handler, so _orgTexture holds the card widget's own texture. Start itself
    /// does not build the list: that first happens when a tab, sort or filter handler, or an
    /// outside caller, runs InitFilterList.
    /// </summary>
    public void Start()
    {
        _orgTexture = _cardTex.mainTexture;

        SetItemCountText();
        SetLevelExpInfoText();
        _sendPresentBtn.isEnabled = false;
    }
    /// <summary>
    /// A name that matches no case leaves _type as it was, but the counts and selection are still
    /// cleared. Clearing _cid makes IsCallSendFunc fail until a new entry is clicked on the new
    /// tab. The sort and filter choices are kept.
    /// </summary>
    private void OnTabClick( GameObject tabObj )
    {
        switch (tabObj.name)
        {
            case "Add_Character":       _type = ADD_TYPE.Character; break;
            case "Add_CharaReinforce":  _type = ADD_TYPE.CharaReinforce; break;
            case "Add_WeaponEvolve":    _type = ADD_TYPE.WeaponEvolve; break;
            case "Add_WeaponReinforce": _type = ADD_TYPE.WeaponReinforce; break;
            case "Add_WeaponSmelt":     _type = ADD_TYPE.WeaponSmelt; break;
            case "Add_Items":           _type = ADD_TYPE.EtcItems; break;
            case "Add_Exp":             _type = ADD_TYPE.AddExp; break;
        }
        // init
        _cid = 0;
        _etcItemCount = string.Empty;
		_charaExpCount = string.Empty;
        _cardCount = 0;
        SetItemCountText();
        SetLevelExpInfoText();
        _sendPresentBtn.isEnabled = false;
        // panel setting
        _cardTex.mainTexture = _orgTexture;
        // Marks the widget as changed after its texture swap, so the restored image is used.
        _cardTex.MarkAsChangedLite();

        // Runs last, so it sees the new _type and the cleared state.
        InitFilterList();
    }
    /// <summary>
    /// ConstValue.UI_NAME_BASE joined to a literal is a compile-time constant, which is why it can
    /// be a case label. Any change to the sort order rebuilds the list straight away.
    /// </summary>
    private void OnSortType(GameObject sortObj)
    {
        switch (sortObj.name)
        {
            case ConstValue.UI_NAME_BASE+"Checkbox_NameFilter":         _sortType = SORT_TYPE.Name; break;
            case ConstValue.UI_NAME_BASE+"Checkbox_NameInverseFilter":  _sortType = SORT_TYPE.NameInverse; break;
            case ConstValue.UI_NAME_BASE+"Checkbox_IDFilter":           _sortType = SORT_TYPE.ID; break;
            case ConstValue.UI_NAME_BASE+"Checkbox_IDInverseFilter":    _sortType = SORT_TYPE.IDInverse; break;
        }

        InitFilterList();
    }
    /// <summary>
    /// One handler serves all three filter groups. Each case changes only its own field, so
    /// choosing Sword, for example, keeps the rarity and job choices. The list is rebuilt after
    /// every click.
    /// </summary>
    private void OnFilterType(GameObject filterObj)
    {
        switch( filterObj.name )
        {
            case ConstValue.UI_NAME_BASE+"Checkbox_AllRarity":  _rarityType = RARITY_FILTER.ALL; break;
            case ConstValue.UI_NAME_BASE+"Checkbox_5Star":      _rarityType = RARITY_FILTER.FiveStar; break;
            case ConstValue.UI_NAME_BASE+"Checkbox_4Star":      _rarityType = RARITY_FILTER.FourStar; break;
            case ConstValue.UI_NAME_BASE+"Checkbox_3Star":      _rarityType = RARITY_FILTER.ThreeStar; break;
            case ConstValue.UI_NAME_BASE+"Checkbox_2Star":      _rarityType = RARITY_FILTER.TwoStar; break;
            case ConstValue.UI_NAME_BASE+"Checkbox_1Star":      _rarityType = RARITY_FILTER.OneStar; break;

            case ConstValue.UI_NAME_BASE+"Checkbox_AllJob":     _jobType = JOB_FILTER.ALL; break;
            case ConstValue.UI_NAME_BASE+"Checkbox_Warrior":    _jobType = JOB_FILTER.Warrior; break;
            case ConstValue.UI_NAME_BASE+"Checkbox_Shield":     _jobType = JOB_FILTER.Shield; break;
            case ConstValue.UI_NAME_BASE+"Checkbox_Archery":    _jobType = JOB_FILTER.Archery; break;
            case ConstValue.UI_NAME_BASE+"Checkbox_Wizard":     _jobType = JOB_FILTER.Wizard; break;
            case ConstValue.UI_NAME_BASE+"Checkbox_Healer":     _jobType = JOB_FILTER.Healer; break;

            case ConstValue.UI_NAME_BASE+"Checkbox_AllWeaponKind":  _weaponKind = WeaponKind.ALL; break;
            case ConstValue.UI_NAME_BASE+"Checkbox_Sword":          _weaponKind = WeaponKind.SWORD; break;
            case ConstValue.UI_NAME_BASE+"Checkbox_Axe":            _weaponKind = WeaponKind.AXE; break;
            case ConstValue.UI_NAME_BASE+"Checkbox_Mace":           _weaponKind = WeaponKind.MACE; break;
            case ConstValue.UI_NAME_BASE+"Checkbox_Bow":            _weaponKind = WeaponKind.BOW; break;
            case ConstValue.UI_NAME_BASE+"Checkbox_Evil":           _weaponKind = WeaponKind.EVIL; break;
            case ConstValue.UI_NAME_BASE+"Checkbox_Holy":           _weaponKind = WeaponKind.HOLY; break;
            case ConstValue.UI_NAME_BASE+"Checkbox_Fist":           _weaponKind = WeaponKind.FIST; break;
            case ConstValue.UI_NAME_BASE + "Checkbox_Gun":          _weaponKind = WeaponKind.GUN; break;
            case ConstValue.UI_NAME_BASE + "Checkbox_Rifle":        _weaponKind = WeaponKind.RIFLE; break;
        }

        InitFilterList();
    }
    /// <summary>
    /// Only records the item type. It does not rebuild the list or enable the send button. The
    /// Bless_00 checkbox maps to STATUE_01 as written.
    /// </summary>
    private void OnItemSelect(GameObject selectObj)
    {
        switch (selectObj.name)
        {
            case ConstValue.UI_NAME_BASE + "Checkbox_stamina_01":	_itemCode = ItemCode.STAMINA_01;		break;
            case ConstValue.UI_NAME_BASE + "Checkbox_guts_01":		_itemCode = ItemCode.GUTS_01;			break;
            case ConstValue.UI_NAME_BASE + "Checkbox_revival_01":	_itemCode = ItemCode.REVIVAL_01;		break;
            case ConstValue.UI_NAME_BASE + "Checkbox_stamina_02":	_itemCode = ItemCode.STAMINA_02;		break;
            case ConstValue.UI_NAME_BASE + "Checkbox_guts_02":		_itemCode = ItemCode.GUTS_02;			break;
            case ConstValue.UI_NAME_BASE + "Checkbox_revival_02":	_itemCode = ItemCode.REVIVAL_02;		break;
            case ConstValue.UI_NAME_BASE + "Checkbox_ticket_01":	_itemCode = ItemCode.TICKET_01;			break;
            case ConstValue.UI_NAME_BASE + "Checkbox_ticket_02":	_itemCode = ItemCode.TICKET_02;			break;
            case ConstValue.UI_NAME_BASE + "Checkbox_ticket_03":	_itemCode = ItemCode.TICKET_03;			break;
            case ConstValue.UI_NAME_BASE + "Checkbox_coin_01":		_itemCode = ItemCode.COIN_01;			break;
            case ConstValue.UI_NAME_BASE + "Checkbox_coin_02":		_itemCode = ItemCode.COIN_02;			break;
            case ConstValue.UI_NAME_BASE + "Checkbox_coin_03":		_itemCode = ItemCode.COIN_03;			break;
            case ConstValue.UI_NAME_BASE + "Checkbox_ring_01":		_itemCode = ItemCode.RING_01;			break;
			case ConstValue.UI_NAME_BASE + "Checkbox_Bless_00":		_itemCode = ItemCode.STATUE_01;			break;
        }
    }
    /// <summary>
    /// Every panel from index 0 to PANEL_FLAG.Max - 1 is set either active or inactive from the
    /// current tab's bits. No panel keeps its state from the previous tab.
    /// </summary>
    private void SetActivePanel()
    {
        for( int i = 0; i < (int)PANEL_FLAG.Max; i++ )
        {
            bool isActive = _panelOpenFlag[(int)_type].Get(i);
            _objPanelList[i].SetActive(isActive);
        }
    }

    /// <summary>
    /// Collects the IDs for the current tab and filters them into outIDList, and sets all panel
    /// bits for that tab. For Character, only entries where IsPlayer is true are collected.
    /// EtcItems and AddExp collect nothing, so their list ends up empty and InitList destroys every
    /// entry.
    /// </summary>
    public void InitFilterList()
    {
        List<int> inIDList = new List<int>();
        List<int> outIDList = new List<int>();

        switch (_type)
        {
            case ADD_TYPE.Character:
                foreach (charaParameter param in DataManager.chara.charainfo)
                {
                    if (param.IsPlayer())
                    {
                        inIDList.Add(param.cid);
                    }
                }
                _panelOpenFlag[(int)_type].Set((int)PANEL_FLAG.Character_List, true);   // character list
                _panelOpenFlag[(int)_type].Set((int)PANEL_FLAG.General_Sort, true);     // name id sort
                _panelOpenFlag[(int)_type].Set((int)PANEL_FLAG.Rarity_Filter, true);    // rarity filter
                _panelOpenFlag[(int)_type].Set((int)PANEL_FLAG.JobType_Filter, true);   // jobtype filter
                _panelOpenFlag[(int)_type].Set((int)PANEL_FLAG.WeaponKind_Filter, false);
                _panelOpenFlag[(int)_type].Set((int)PANEL_FLAG.ItemSelector, false);
                _panelOpenFlag[(int)_type].Set((int)PANEL_FLAG.Card_OrgImg, true);
                _panelOpenFlag[(int)_type].Set((int)PANEL_FLAG.Card_Count, true);
                _panelOpenFlag[(int)_type].Set((int)PANEL_FLAG.EtcItem_Count, false);
                _panelOpenFlag[(int)_type].Set((int)PANEL_FLAG.Market_Basket, false);
                _panelOpenFlag[(int)_type].Set((int)PANEL_FLAG.Add_Exp, false);		// add exp

                // jobtype filtering
                List<int> jobIDList = new List<int>();
                // Filters by job first into a temporary list, then by rarity into outIDList. Each
                // step drops IDs whose lookup returns null.
                SortByJobType(inIDList, jobIDList);
                
                // rarity filtering
                SortByRarity(jobIDList, outIDList);

                break;
            case ADD_TYPE.CharaReinforce:
                foreach (charaReinParam param in DataManager.chara.chararein)
                {
                    inIDList.Add(param.id);
                }

                _panelOpenFlag[(int)_type].Set((int)PANEL_FLAG.Character_List, true);   // character list
                _panelOpenFlag[(int)_type].Set((int)PANEL_FLAG.General_Sort, true);     // name id sort
                _panelOpenFlag[(int)_type].Set((int)PANEL_FLAG.Rarity_Filter, true);    // rarity filter
                _panelOpenFlag[(int)_type].Set((int)PANEL_FLAG.JobType_Filter, true);   // jobtype filter
                _panelOpenFlag[(int)_type].Set((int)PANEL_FLAG.WeaponKind_Filter, false);
                _panelOpenFlag[(int)_type].Set((int)PANEL_FLAG.ItemSelector, false);
                _panelOpenFlag[(int)_type].Set((int)PANEL_FLAG.Card_OrgImg, true);
                _panelOpenFlag[(int)_type].Set((int)PANEL_FLAG.Card_Count, true);
                _panelOpenFlag[(int)_type].Set((int)PANEL_FLAG.EtcItem_Count, false);
                _panelOpenFlag[(int)_type].Set((int)PANEL_FLAG.Market_Basket, false);
                _panelOpenFlag[(int)_type].Set((int)PANEL_FLAG.Add_Exp, false);		// add exp

                // jobtype filtering
                List<int> jobIDList2 = new List<int>();
                SortByJobType(inIDList, jobIDList2);

                // rarity filtering
                SortByRarity(jobIDList2, outIDList);
                break;
            case ADD_TYPE.WeaponEvolve:
                foreach (weaponEvolve param in DataManager.weapon.evolve)
                {
                    inIDList.Add(param.id);
                }
                _panelOpenFlag[(int)_type].Set((int)PANEL_FLAG.Character_List, true);   // character list
                _panelOpenFlag[(int)_type].Set((int)PANEL_FLAG.General_Sort, true);     // name id sort
                _panelOpenFlag[(int)_type].Set((int)PANEL_FLAG.Rarity_Filter, true);    // rarity filter
                _panelOpenFlag[(int)_type].Set((int)PANEL_FLAG.JobType_Filter, false);
                _panelOpenFlag[(int)_type].Set((int)PANEL_FLAG.WeaponKind_Filter, false);
                _panelOpenFlag[(int)_type].Set((int)PANEL_FLAG.ItemSelector, false);
                _panelOpenFlag[(int)_type].Set((int)PANEL_FLAG.Card_OrgImg, true);
                _panelOpenFlag[(int)_type].Set((int)PANEL_FLAG.Card_Count, true);
                _panelOpenFlag[(int)_type].Set((int)PANEL_FLAG.EtcItem_Count, false);
                _panelOpenFlag[(int)_type].Set((int)PANEL_FLAG.Market_Basket, false);
                _panelOpenFlag[(int)_type].Set((int)PANEL_FLAG.Add_Exp, false);		// add exp
                // Evolve entries are filtered by rarity only, so the job and weapon kind choices
                // have no effect here.
                SortByRarity(inIDList, outIDList);
                break;
            case ADD_TYPE.WeaponReinforce:
                foreach( weaponReinforce param in DataManager.weapon.reinforce)
                {
                    inIDList.Add(param.id);
                }
                _panelOpenFlag[(int)_type].Set((int)PANEL_FLAG.Character_List,      true);   // character list
                _panelOpenFlag[(int)_type].Set((int)PANEL_FLAG.General_Sort,        true);   // name id sort
                _panelOpenFlag[(int)_type].Set((int)PANEL_FLAG.Rarity_Filter,       true);   // rarity filter
                _panelOpenFlag[(int)_type].Set((int)PANEL_FLAG.JobType_Filter,      false);   // jobtype filter
                _panelOpenFlag[(int)_type].Set((int)PANEL_FLAG.WeaponKind_Filter,   true);   // weapon kind filter
                _panelOpenFlag[(int)_type].Set((int)PANEL_FLAG.ItemSelector,        false);
                _panelOpenFlag[(int)_type].Set((int)PANEL_FLAG.Card_OrgImg,         true);
                _panelOpenFlag[(int)_type].Set((int)PANEL_FLAG.Card_Count,          true);
                _panelOpenFlag[(int)_type].Set((int)PANEL_FLAG.EtcItem_Count,       false);
                _panelOpenFlag[(int)_type].Set((int)PANEL_FLAG.Market_Basket,       false);
                _panelOpenFlag[(int)_type].Set((int)PANEL_FLAG.Add_Exp, false);		// add exp

                // weapon kind filtering
                List<int> weaponTypeIDList = new List<int>();
                // Filters by weapon kind first, then by rarity. The job choice has no effect on
                // this tab.
                SortByWeaponKind(inIDList, weaponTypeIDList);

                // rarity filtering
                SortByRarity(weaponTypeIDList, outIDList);
                break;
            case ADD_TYPE.WeaponSmelt:
                foreach (weaponSmelt param in DataManager.weapon.weaponSk)
                {
                    inIDList.Add(param.id);
                }
                _panelOpenFlag[(int)_type].Set((int)PANEL_FLAG.Character_List,      true);   // character list
                _panelOpenFlag[(int)_type].Set((int)PANEL_FLAG.General_Sort,        true);   // name id sort
                _panelOpenFlag[(int)_type].Set((int)PANEL_FLAG.Rarity_Filter,       true);   // rarity filter
                _panelOpenFlag[(int)_type].Set((int)PANEL_FLAG.JobType_Filter,      false);
                _panelOpenFlag[(int)_type].Set((int)PANEL_FLAG.WeaponKind_Filter,   false);
                _panelOpenFlag[(int)_type].Set((int)PANEL_FLAG.ItemSelector,        false);
                _panelOpenFlag[(int)_type].Set((int)PANEL_FLAG.Card_OrgImg,         true);
                _panelOpenFlag[(int)_type].Set((int)PANEL_FLAG.Card_Count,          true);
                _panelOpenFlag[(int)_type].Set((int)PANEL_FLAG.EtcItem_Count,       false);
                _panelOpenFlag[(int)_type].Set((int)PANEL_FLAG.Market_Basket,       false);
                _panelOpenFlag[(int)_type].Set((int)PANEL_FLAG.Add_Exp, false);		// add exp
                // Smelt entries are filtered by rarity only.
                SortByRarity(inIDList, outIDList);
                break;
            // Only the item selector and the count panels are shown. No IDs are collected, so the
            // entry list is emptied.
            case ADD_TYPE.EtcItems:
                _panelOpenFlag[(int)_type].Set((int)PANEL_FLAG.Character_List,      false);   // character list
                _panelOpenFlag[(int)_type].Set((int)PANEL_FLAG.General_Sort,        false);   // name id sort
                _panelOpenFlag[(int)_type].Set((int)PANEL_FLAG.Rarity_Filter,       false);   // rarity filter
                _panelOpenFlag[(int)_type].Set((int)PANEL_FLAG.JobType_Filter,      false);   // jobtype filter
                _panelOpenFlag[(int)_type].Set((int)PANEL_FLAG.WeaponKind_Filter,   false);   // weapon kind filter
                _panelOpenFlag[(int)_type].Set((int)PANEL_FLAG.ItemSelector,        true);
                _panelOpenFlag[(int)_type].Set((int)PANEL_FLAG.Card_OrgImg,         false);
                _panelOpenFlag[(int)_type].Set((int)PANEL_FLAG.Card_Count,          false);
                _panelOpenFlag[(int)_type].Set((int)PANEL_FLAG.EtcItem_Count,       true);
                _panelOpenFlag[(int)_type].Set((int)PANEL_FLAG.Market_Basket,       false);
                _panelOpenFlag[(int)_type].Set((int)PANEL_FLAG.Add_Exp, false);		// add exp
                break;
			// Only the exp panel is shown. No IDs are collected, so the entry list is emptied.
			case ADD_TYPE.AddExp:
				_panelOpenFlag[(int)_type].Set((int)PANEL_FLAG.Character_List,      false);   // character list
				_panelOpenFlag[(int)_type].Set((int)PANEL_FLAG.General_Sort,        false);   // name id sort
				_panelOpenFlag[(int)_type].Set((int)PANEL_FLAG.Rarity_Filter,       false);   // rarity filter
				_panelOpenFlag[(int)_type].Set((int)PANEL_FLAG.JobType_Filter,      false);   // jobtype filter
				_panelOpenFlag[(int)_type].Set((int)PANEL_FLAG.WeaponKind_Filter,   false);   // weapon kind filter
				_panelOpenFlag[(int)_type].Set((int)PANEL_FLAG.ItemSelector,        false);	// select item
				_panelOpenFlag[(int)_type].Set((int)PANEL_FLAG.Card_OrgImg,         false); // character card icon
				_panelOpenFlag[(int)_type].Set((int)PANEL_FLAG.Card_Count,          false);
				_panelOpenFlag[(int)_type].Set((int)PANEL_FLAG.EtcItem_Count,       false);
				_panelOpenFlag[(int)_type].Set((int)PANEL_FLAG.Market_Basket,       false);
				_panelOpenFlag[(int)_type].Set((int)PANEL_FLAG.Add_Exp,				true);
			break;
        }

        // Must follow the switch, because it reads the bits that the switch just wrote for _type.
        SetActivePanel();

        // Each entry holds a name, an ID and a rarity. InitListBySort fills this list and InitList
        // displays it.
        List<debugAddInfo<string, int, int>> list = new List<debugAddInfo<string, int, int>>();
        InitListBySort(ref outIDList, ref list);
        InitList(ref list);

        inIDList.Clear();
        outIDList.Clear();
        list.Clear();       
    }
    /// <summary>
    /// Looks up each filtered ID again in the same table used for filtering, and skips it if the
    /// lookup returns null. EtcItems and AddExp add nothing. The sort is applied only after all
    /// entries are collected, so the final order does not depend on table order.
    /// </summary>
    private void InitListBySort(ref List<int> sortIdList, ref List<debugAddInfo<string, int, int>> sortInfoList)
    {
        for (int i = 0; i < sortIdList.Count; i++)
        {
            switch (_type)
            {
                case ADD_TYPE.Character:
                    {
                        charaParameter param = DataManager.chara.get(sortIdList[i]);
                        if (param != null)
                        {
                            sortInfoList.Add(new debugAddInfo<string, int, int>(param.name, param.cid, param.rarity));
                        }
                    }
                    break;
                case ADD_TYPE.CharaReinforce:
                    {
                        charaReinParam param = DataManager.chara.getReinforce(sortIdList[i]);
                        if (param != null)
                        {
                            sortInfoList.Add(new debugAddInfo<string, int, int>(param.name, param.id, param.rarity));
                        }
                    }
                    break;
                case ADD_TYPE.WeaponEvolve:
                    {
                        weaponEvolve param = DataManager.weapon.getEvolve(sortIdList[i]);
                        if (param != null)
                        {
                            sortInfoList.Add(new debugAddInfo<string, int, int>(param.name, param.id, param.rarity));
                        }
                    }
                    break;
                case ADD_TYPE.WeaponReinforce:
                    {
                        weaponReinforce param = DataManager.weapon.getReinforce(sortIdList[i]);
                        if (param != null)
                        {
                            sortInfoList.Add(new debugAddInfo<string, int, int>(param.name, param.id, param.rarity));
                        }
                    }
                    break;
                case ADD_TYPE.WeaponSmelt:
                    {
                        weaponSmelt param = DataManager.weapon.getSmelt(sortIdList[i]);
                        if (param != null)
                        {
                            sortInfoList.Add(new debugAddInfo<string, int, int>(param.name, param.id, param.rarity));
                        }
                    }
                    break;
                case ADD_TYPE.EtcItems:
                    break;
            }
        }
        // For NameInverse and IDInverse, the list is sorted with the same comparer as the plain
        // choice and then reversed.
        switch (_sortType)
        {
            case SORT_TYPE.Name:        sortInfoList.Sort(new CompareByName()); break;
            case SORT_TYPE.NameInverse: sortInfoList.Sort(new CompareByName()); sortInfoList.Reverse(); break;
            case SORT_TYPE.ID:          sortInfoList.Sort(new CompareByID()); break;
            case SORT_TYPE.IDInverse:   sortInfoList.Sort(new CompareByID()); sortInfoList.Reverse(); break;
        }
    }
    /// <summary>
    /// Finds the grid and the scroll panel by name on every call. An empty input destroys all
    /// pooled entries. Otherwise each index reuses a pooled entry or creates a new one, and then
    /// the extras are destroyed. The grid is reinitialised in both cases.
    /// </summary>
    private void InitList(ref List<debugAddInfo<string, int, int>> sortIdList)
    {       
        SetTabItemBgSprite();

        GameObject gridObj = FindGameObjectInChildren("Grid", this.gameObject);
        NGUIGridClipping grid = gridObj.GetComponent<NGUIGridClipping>();
        GameObject draggablePanel = FindGameObjectInChildren("Panel_CharacterList", this.gameObject);
        UIDraggablePanel draggable = draggablePanel.GetComponent<UIDraggablePanel>();
     

        int nInCount = sortIdList.Count;
        int nCurCount = _addListItem.Count;
        // Nothing to show: every pooled entry is destroyed and the pool is cleared before the grid
        // is reset.
        if (nInCount == 0)
        {
            for (int i = 0; i < nCurCount; i++)
            {
                NGUITools.Destroy(_addListItem[i].gameObject);
            }
            _addListItem.Clear();

            draggable.DisableSpring();
            grid.Initialize(true);
            return;
        }

        GameObject listItemObj = null;
        for( int idx = 0; idx < nInCount; idx++ )
        {
            // The pool is shorter than the list, so a new entry is created from the prefab in
            // Resources. The name pads the index to 4 digits and the ID to 6: index 7 with ID 1234
            // becomes "0007_001234".
            if( idx >= nCurCount)
            {
                listItemObj = NGUITools.AddChild(gridObj, Resources.Load("2D/Prefab/Debug/debugAddListItem") as GameObject);
                listItemObj.name = string.Format("{0:D4}_{1:D6}", idx, sortIdList[idx].ID);
                // init
                var debugAddListItem = listItemObj.GetComponentInChildren<debugAddListItem>();
                debugAddListItem.InitListItem(sortIdList[idx].Name, sortIdList[idx].ID, sortIdList[idx].Rarity, this.gameObject );
                // item list
                _addListItem.Add(debugAddListItem);
            }
            else
            {
                // item list
                _addListItem[idx].name = string.Format("{0:D4}_{1:D6}", idx, sortIdList[idx].ID);
                // The pooled entry is reused in place. Its GameObject is renamed and it is filled
                // with the new name, ID and rarity.
                _addListItem[idx].InitListItem(sortIdList[idx].Name, sortIdList[idx].ID, sortIdList[idx].Rarity, this.gameObject);
            }
        }

        int nRemoveItemCount = _addListItem.Count;
        // Walks from the end, so removing an entry does not shift the indices still to be visited.
        // For example, 10 pooled entries and 6 new ones destroy indices 9, 8, 7 and 6.
        for( int idx = (nRemoveItemCount-1); idx >= nInCount; idx-- )
        {
            NGUITools.Destroy(_addListItem[idx].gameObject);
            _addListItem.Remove(_addListItem[idx]);
        }

        // After the children change, stops any spring motion of the scroll panel and runs the
        // grid's Initialize again.
        draggable.DisableSpring();
        grid.Initialize(true);
    }
    /// <summary>
    /// The current tab gets the main_gui_tag_02 sprite and every other tab gets main_gui_tag_01.
    /// This relies on _tabBGList being in ADD_TYPE order.
    /// </summary>
    private void SetTabItemBgSprite()
    {
        for (int i = 0; i < _tabBGList.Length; i++)
        {
            string nameBase = ConstValue.UI_NAME_BASE + "main_gui_tag_01";

            if (i == (int)_type)
                nameBase = ConstValue.UI_NAME_BASE + "main_gui_tag_02";

            _tabBGList[i].spriteName = nameBase;
        }
    }

    /// <summary>
    /// Receives the clicked list entry. It stores the entry's ID, clears both counts and disables
    /// the present button. _itemCode and _charaExpCount's label are left as they were, and the card
    /// image is loaded for every tab except EtcItems.
    /// </summary>
    public void OnItemClick(debugAddListItem item)
    {       
        _cid = item._id;
        // reset
        _cardCount = 0;
        _etcItemCount = string.Empty;
		_charaExpCount = string.Empty;

        SetItemCountText();
        _sendPresentBtn.isEnabled = false;
        if (_type != ADD_TYPE.EtcItems)
        {
            // Smelt cards are named by rarity and not by ID: an entry with rarity 3 loads
            // "cha_2d_card_smelt_00003".
            int addCardID = _type == ADD_TYPE.WeaponSmelt ? item._rarity : item._id;
            StartCoroutine(LoadCharaCard(addCardID));
        }
    }

	/// <summary>
	/// Sends nothing unless IsCallSendFunc passes. When the request returns, the callback hides the
	/// progress icon. On OK it asks for all data to be refreshed and ignores the result of that
	/// refresh.
	/// </summary>
	private void OnSendClick()
    {
        if (!IsCallSendFunc())
            return;

        string param = string.Empty;
        switch (_type)
        {
            // Each add type has its own endpoint and its own query parameter name for the same
            // selected _cid.
            case ADD_TYPE.Character:        param = string.Format("/dev/debug_user/add_card?uid={0}&cid={1}", DataManager.session.uid, _cid); break;
            case ADD_TYPE.CharaReinforce:   param = string.Format("/dev/debug_user/add_c_reinforce?uid={0}&id={1}", DataManager.session.uid, _cid); break;
            case ADD_TYPE.WeaponEvolve:     param = string.Format("/dev/debug_user/add_w_evolve?uid={0}&eid={1}", DataManager.session.uid, _cid); break;
            case ADD_TYPE.WeaponReinforce:  param = string.Format("/dev/debug_user/add_w_reinforce?uid={0}&rfid={1}", DataManager.session.uid, _cid); break;
            case ADD_TYPE.WeaponSmelt:      param = string.Format("/dev/debug_user/add_w_skill?uid={0}&rfid={1}", DataManager.session.uid, _cid); break;
            // _etcItemCount is inserted as typed (never empty: IsCallSendFunc refuses that).
            case ADD_TYPE.EtcItems:         param = string.Format("/dev/debug_user/add_item?uid={0}&item_id={1}&add_cnt={2}", DataManager.session.uid, (int)_itemCode, _etcItemCount); break;
        }
        // The request path in param is passed to the accessor together with the completion
        // callback.
        DataManager.accessor.debugAddItem((DP_RESULT res) =>
        {
            SequenceManager.ShowProgressIcon(false);
            if (res == DP_RESULT.OK)
            {
                DataManager.accessor.updateAllData((DP_RESULT result) => { return; });
            }
        }, param);
    }
	/// <summary>
	/// Sends one present, at index 0, made of a type taken from _addTypeTxt, an ID and a value. The
	/// title and text are empty, reason is 0 and from_admin is false. The callback only hides the
	/// progress icon.
	/// </summary>
	private void OnSendToPresentClick()
    {
        if (!IsCallSendFunc())
            return;

        int id = _type == ADD_TYPE.EtcItems ? (int)_itemCode : _cid;
        // EtcItems sends the typed count and every other tab sends the card count. An empty
        // count never gets here (IsCallSendFunc), so int.Parse has digits to read.
        int val = _type == ADD_TYPE.EtcItems ? int.Parse(_etcItemCount) : _cardCount;

        string param = string.Format("/dev/debug/present?uid={0}&title=&text=&reason=0&from_admin=false", DataManager.session.uid);
        // For example, type "card", ID 1001 and value 5 give
        // "&present[0][type]=card&present[0][id]=1001&present[0][val]=5".
        param += string.Format("&present[0][type]={0}&present[0][id]={1}&present[0][val]={2}", _addTypeTxt[(int)_type], id, val);

        DataManager.accessor.debugAddItemToPresent((DP_RESULT res) =>
        {
            SequenceManager.ShowProgressIcon(false);
        }, param);
	}
	/// <summary>
	/// Sends the typed exp amount as add_val through debugAddItemToPresent, and does not call
	/// IsCallSendFunc. On OK it reads the player's level and exp again from DataManager.user.player
	/// to update the labels.
	/// </summary>
	private void OnSendCharaExpClick()
	{
		string param = string.Format("/dev/debug_user/add_user_exp?add_val={0}", _charaExpCount);
		DataManager.accessor.debugAddItemToPresent((DP_RESULT res) =>
		{
			SequenceManager.ShowProgressIcon(false);

			if (res == DP_RESULT.OK)
			{
				SetLevelExpInfoText();
			}
		}, param);
	}

	/// <summary>
	/// A _cid of 0 means no entry has been clicked yet, because OnTabClick resets it to 0. On the
	/// EtcItems tab an item type and a count must be given.
	/// </summary>
	private bool IsCallSendFunc()
	{
		// Every other tab, AddExp included, needs only a selected entry.
		if (_type == ADD_TYPE.EtcItems)
			return _itemCode != ItemCode.UNDEFINED && _etcItemCount != string.Empty;
		else
			return _cid != 0;
	}
	/// <summary>
	/// Only WeaponReinforce has a case here. For any other type outIDList stays empty. An ID is
	/// kept when ALL is chosen or when its reinforce entry's type equals _weaponKind. IDs whose
	/// lookup is null are dropped.
	/// </summary>
	private void SortByWeaponKind( List<int> inIDList, List<int> outIDList )
    {
        switch( _type )
        {
            case ADD_TYPE.WeaponReinforce:
                {
                    inIDList.ForEach((int id) => {
                        var param = DataManager.weapon.getReinforce(id);
                        if(param != null)
                        {
                            if (_weaponKind == WeaponKind.ALL || _weaponKind == param.type)
                            {
                                outIDList.Add(id);
                            }
                        }
                    });
                }
                break;
        }
    }
    /// <summary>
    /// Handles Character and CharaReinforce, each with its own table lookup. For other types
    /// nothing is added. An ID is kept when ALL is chosen or when _jobType equals jobtype + 1.
    /// </summary>
    private void SortByJobType( List<int> inIDList, List<int> outIDList )
    {
        switch( _type )
        {
            case ADD_TYPE.Character:
                {
                    inIDList.ForEach((int id) =>
                    {
                        var param = DataManager.chara.get(id);
                        if(param != null)
                        {
                            if(_jobType == JOB_FILTER.ALL || (int)_jobType == (param.jobtype + 1))
                            {
                                outIDList.Add(id);
                            }
                        }
                    });
                }
                break;
            case ADD_TYPE.CharaReinforce:
                {
                    inIDList.ForEach((int id) =>
                    {
                        var param = DataManager.chara.getReinforce(id);
                        if(param != null)
                        {
                            if (_jobType == JOB_FILTER.ALL || (int)_jobType == (param.jobtype + 1))
                            {
                                outIDList.Add(id);
                            }
                        }
                    });
                }
                break;
        }
    }
    /// <summary>
    /// Looks up each ID in the table for the current type and keeps it when ALL is chosen or when
    /// its rarity equals the filter's number. For example, ThreeStar keeps only rarity 3. IDs with
    /// a null lookup are dropped, and the EtcItems and AddExp cases add nothing.
    /// </summary>
    private void SortByRarity( List<int> inIDList, List<int> outIDList )
    {
        switch (_type)
        {
            case ADD_TYPE.Character:
                {
                    inIDList.ForEach((int id) =>
                    {
                        var param = DataManager.chara.get(id);
                        if(param != null)
                        {
                            if (_rarityType == RARITY_FILTER.ALL || (int)_rarityType == param.rarity)
                            {
                                outIDList.Add(id);
                            }
                        }
                    });
                }             
                break;
            case ADD_TYPE.CharaReinforce:
                {
                    inIDList.ForEach((int id) =>
                    {
                        var param = DataManager.chara.getReinforce(id);
                        if (param != null)
                        {
                            if (_rarityType == RARITY_FILTER.ALL || (int)_rarityType == param.rarity)
                            {
                                outIDList.Add(id);
                            }
                        }
                    });
                }
                break;
            case ADD_TYPE.WeaponEvolve:
                {
                    inIDList.ForEach((int id) =>
                    {
                        var param = DataManager.weapon.getEvolve(id);
                        if (param != null)
                        {
                            if (_rarityType == RARITY_FILTER.ALL || (int)_rarityType == param.rarity)
                            {
                                outIDList.Add(id);
                            }
                        }
                    });
                }
                break;
            case ADD_TYPE.WeaponReinforce:
                {
                    inIDList.ForEach((int id) =>
                    {
                        var param = DataManager.weapon.getReinforce(id);
                        if (param != null)
                        {
                            if (_rarityType == RARITY_FILTER.ALL || (int)_rarityType == param.rarity)
                            {
                                outIDList.Add(id);
                            }
                        }
                    });
                }
                break;
            case ADD_TYPE.WeaponSmelt:
                {
                    inIDList.ForEach((int id) =>
                    {
                        var param = DataManager.weapon.getSmelt(id);
                        if (param != null)
                        {
                            if (_rarityType == RARITY_FILTER.ALL || (int)_rarityType == param.rarity)
                            {                               
                                outIDList.Add(id);
                            }
                        }
                    });
                }
                break;
            case ADD_TYPE.EtcItems:
                break;
        }
    }

    /// <summary>
    /// Adds 1, 5 or 10 to the card count: pressing +1 and then +10 gives 11. Any button, including
    /// one whose name matches no case, enables the present button.
    /// </summary>
    private void OnCardCountAdd(GameObject obj)
	{
        switch (obj.name)
        {
            case "Button_Add_1": _cardCount++; break;
            case "Button_Add_5": _cardCount += 5; break;
            case "Button_Add_10": _cardCount += 10; break;
        }
        SetItemCountText();
        _sendPresentBtn.isEnabled = true;
    }
    /// <summary>
    /// Each digit goes through AddEtcItemCount, which may refuse it. Back removes the last
    /// character. A leading zero is kept as text, so "05" parses as 5. The present button is
    /// enabled even when the text is empty, but IsCallSendFunc still blocks the send.
    /// </summary>
    private void OnEtcItemCountAdd( GameObject obj )
    {
        switch( obj.name )
        {
            case "Button_1": _etcItemCount = AddEtcItemCount("1"); break;
            case "Button_2": _etcItemCount = AddEtcItemCount("2"); break;
            case "Button_3": _etcItemCount = AddEtcItemCount("3"); break;
            case "Button_4": _etcItemCount = AddEtcItemCount("4"); break;
            case "Button_5": _etcItemCount = AddEtcItemCount("5"); break;
            case "Button_6": _etcItemCount = AddEtcItemCount("6"); break;
            case "Button_7": _etcItemCount = AddEtcItemCount("7"); break;
            case "Button_8": _etcItemCount = AddEtcItemCount("8"); break;
            case "Button_9": _etcItemCount = AddEtcItemCount("9"); break;
            case "Button_0": _etcItemCount = AddEtcItemCount("0"); break;
            case "Button_Back":
                if (_etcItemCount.Length > 0)
                {
                    _etcItemCount = _etcItemCount.Substring(0, _etcItemCount.Length - 1);
                }
                break;
        }
        SetItemCountText();
        _sendPresentBtn.isEnabled = true;
    }
	/// <summary>
	/// The same keypad logic as OnEtcItemCountAdd, applied to the exp amount. It updates the level
	/// and exp labels instead of the item count labels, and does not touch the send button.
	/// </summary>
	private void OnCharaExpAdd( GameObject obj )
	{
		switch( obj.name )
		{
			case "Button_1": _charaExpCount = AddCharExpCount("1"); break;
			case "Button_2": _charaExpCount = AddCharExpCount("2"); break;
			case "Button_3": _charaExpCount = AddCharExpCount("3"); break;
			case "Button_4": _charaExpCount = AddCharExpCount("4"); break;
			case "Button_5": _charaExpCount = AddCharExpCount("5"); break;
			case "Button_6": _charaExpCount = AddCharExpCount("6"); break;
			case "Button_7": _charaExpCount = AddCharExpCount("7"); break;
			case "Button_8": _charaExpCount = AddCharExpCount("8"); break;
			case "Button_9": _charaExpCount = AddCharExpCount("9"); break;
			case "Button_0": _charaExpCount = AddCharExpCount("0"); break;
			case "Button_Back":
				if (_charaExpCount.Length > 0)
				{
					_charaExpCount = _charaExpCount.Substring(0, _charaExpCount.Length - 1);
				}
				break;
		}
		SetLevelExpInfoText();
	}
	/// <summary>
	/// Parses the candidate as a long so that it cannot overflow, and refuses the digit if the
	/// result would reach int.MaxValue. For example, "214748364" followed by "7" gives 2147483647
	/// and is refused, so the text stays "214748364".
	/// </summary>
	private string AddEtcItemCount(string strAddValue)
    {
        string strCount = _etcItemCount + strAddValue;
        if (long.Parse(strCount) >= int.MaxValue)
        {
            return _etcItemCount;
        }

        return strCount;
	}
	/// <summary>
	/// The same cap as AddEtcItemCount, applied to _charaExpCount, so the exp text always parses as
	/// an int.
	/// </summary>
	private string AddCharExpCount(string strAddValue)
	{
		string strCount = _charaExpCount + strAddValue;
		if (long.Parse(strCount) >= int.MaxValue)
		{
			return _charaExpCount;
		}

		return strCount;
	}
    /// <summary>
    /// Clears both the card count and the typed item count. The selection, _itemCode and the send
    /// button state are left as they were.
    /// </summary>
    private void OnCountCancel()
	{
        _cardCount = 0;
        _etcItemCount = string.Empty;
        SetItemCountText();
	}
	/// <summary>
	/// Clears only the typed exp amount and refreshes the labels.
	/// </summary>
	private void OnCharaExpCountCancel()
	{
		_charaExpCount = string.Empty;
		SetLevelExpInfoText();
	}
    
    /// <summary>
    /// Coroutine that checks the asset bundle manager once per frame for the card texture and
    /// issues another load request on each pass until it gets one. It then shows the texture on
    /// _cardTex. Card 123 becomes "cha_2d_card_00123", or "cha_2d_card_smelt_00123" on the smelt
    /// tab.
    /// </summary>
    private IEnumerator LoadCharaCard( int cardId )
    {
        string texFormat = _type == ADD_TYPE.WeaponSmelt ? "cha_2d_card_smelt_{0:D5}" : "cha_2d_card_{0:D5}";
        string cardTexName = string.Format(texFormat, cardId);
        
        AssetBundleManager bundleManager = AssetBundleManager.Get();
        
        Texture2D tex = null;
        while (tex == null)
        {
            tex = bundleManager.GetObject(typeof(Texture2D), cardTexName, null) as Texture2D;

            string bundlePath = "Bundle/Card_OrgSize";
            bundleManager.LoadRequest(typeof(Texture2D), bundlePath, cardTexName, AssetBundleManager.ePriority.Low, false, true);

            yield return null;
        }

        _cardTex.mainTexture = tex;
        _cardTex.MarkAsChangedLite();

        yield return null;
    }

    /// <summary>
    /// Searches goBase and all of its descendants, including inactive ones, and returns the first
    /// Transform with an exactly matching name, or null if there is none. A null goBase means this
    /// object.
    /// </summary>
    private GameObject FindGameObjectInChildren(string szName, GameObject goBase = null)
    {
        if (goBase == null)
            goBase = this.gameObject;

        Transform[] transforms = goBase.GetComponentsInChildren<Transform>(true);
        foreach (Transform tr in transforms)
        {
            if (tr.name == szName)
            {
                return tr.gameObject;
            }
        }

        return null;
    }
    /// <summary>
    /// "#,###" groups thousands with the current culture's separator: 1234 shows as "1,234". A zero
    /// shows as an empty label, because every "#" placeholder is optional.
    /// </summary>
    private void SetItemCountText()
    {
        _cardCountLabel.text  = string.Format("{0:#,###}", _cardCount);
        _etcItemLabel.text    = string.Format("{0:#,###}", (_etcItemCount == string.Empty ? 0 : int.Parse(_etcItemCount)));
    }
    /// <summary>
    /// Reads the exp, next-level exp and level from DataManager.user.player each time it runs. The
    /// typed exp amount uses the same "#,###" format, so an empty or zero amount shows as a blank
    /// label.
    /// </summary>
    private void SetLevelExpInfoText()
    {
		_expLabel.text = string.Format("{0} / {1}", DataManager.user.player.disp_exp, DataManager.user.player.next_exp);

		int playerLevel = DataManager.user.player.lv;
		_levelLabel.text = playerLevel.ToString();
		
        _charaExpCountLabel.text = string.Format("{0:#,###}", (_charaExpCount == string.Empty ? 0 : int.Parse(_charaExpCount)));
    }
}
