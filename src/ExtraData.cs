/*
 * Shows one-time help dialogs and drives the treasure-box reward display. FirstDesc keeps a table
 * of title, message and user flag entries; ShowFirstDesc picks an entry by id, asks
 * DataManager.accessor to update that entry's flag, opens a common dialog with the entry's text,
 * and runs the caller's callback when the dialog's button is pressed. ItemTreasureBox turns reward
 * data (kind, id, value) into a sprite name and display name through the static GetIconName. As a
 * component, its Initialize sets up the sprites, count labels and fever or bravely markers and
 * picks an animation clip. StartAnimation then arms a delayed start that Update counts down, and
 * callers poll IsAnimationEnd; taps or SkipAnimation can shorten the clip.
 */
using System;
using System.Linq;
using UnityEngine;

public class FirstDesc
{
	/// <summary>
	/// Entries are looked up as _itemList[(int)id], so an entry's position is the integer value of
	/// the eFirstDescID that shows it. Inserting or reordering entries changes which text and flag
	/// each id uses. Spans wrapped in NGUIFontColorTag.red and end are shown in red.
	/// </summary>
	public static readonly sFirstDescItem[] _itemList = 
	{	
		new sFirstDescItem(){	title =   		"■关于邂逅任务■",
								message = 		"新任务已开启！去邂逅新的伙伴吧！\n"
												+ "任务过关的话，就会增加能成为新伙伴的角色哦！" + "\n\n"
												+ NGUIFontColorTag.red
												+ "如果能成为伙伴的话，" + "\n"
												+ "或许会比其他伙伴更强！？"
												+ NGUIFontColorTag.end,
								flag = 			USER_FLAGS.READ_MEET_QUEST	},
									
		new sFirstDescItem(){	title = 		"■关于任务■",
								message = 		"伙伴增加时，将会有新的任务开放！"+ "\n"
												+ NGUIFontColorTag.red + "任务过关的话，就能获取各式宝物或"+ "\n"
												+ "特殊的奖励哦！" + NGUIFontColorTag.end + "\n\n"
												+ "逐渐增加伙伴，来完成任务吧！",
								flag = 			USER_FLAGS.READ_CHARA_QUEST	},
		
		new sFirstDescItem(){	title = 		"■关于羁绊任务■",
								message = 		"伙伴的等级提升时，将会有新的任务开放！"+ "\n"
												+ "任务过关的话，会加深与伙伴之间的羁绊，"+ "\n"
												+ NGUIFontColorTag.red + "伙伴的技能也会随之觉醒！？" + NGUIFontColorTag.end,
								flag = 			USER_FLAGS.READ_LVUP_QUEST	},

		new sFirstDescItem(){	title = 		"■关于新手引导■",
								message = 		"当故事中的重要人物成为伙伴时，" + "\n"
												+ "会开放特别的任务。"+ "\n"
												+ NGUIFontColorTag.red + "锁链故事过关时，"+ "\n"
												+ "可能会有好事发生！？" + NGUIFontColorTag.end + "\n\n"
												+ "任务的开放条件可以在菜单的"+ "\n"
												+ "故事一览中查看。",
								flag = 			USER_FLAGS.READ_CHAIN_QUEST	},
		
		new sFirstDescItem(){	title = 		"■关于魔神袭来■", 
								message = 		"游戏中，黑之军团的强大将领"+ "\n"
												+ "『魔神』也会侵袭过来哟。" + "\n"
												+ "与好友齐心协力，去击败魔神吧！" + "\n\n"
												+ NGUIFontColorTag.red
												+ "※详细请看活动信息！"
												+ NGUIFontColorTag.end,
								flag = 			USER_FLAGS.READ_RAID_SYSTEM	},

		new sFirstDescItem(){	title = 		"■关于突破界限■",
								message = 		"使用与基础卡片相同的卡片作为素材"+ "\n"
												+ "合成之后，会突破原有的界限哦！" + "\n"
												+ NGUIFontColorTag.red + "突破了界限的角色，" + "\n"
												+ "最高等级会有所提升！"
												+ NGUIFontColorTag.end + "\n"
												+ "另外，HP和ATK也会在突破界限时得到提升" + "\n"
												+ "属性会进一步提升！",
								flag = 			USER_FLAGS.READ_LIMIT_BREAK	},
		
		new sFirstDescItem(){	title =			"■关于武器进化■",	
								message = 		"将武器进化卡片作为合成的素材，" + "\n"
												+ "让被选为基础卡片的伙伴进行武器进化吧！" + "\n\n"
												+ NGUIFontColorTag.red
												+ "进行武器进化的同时，能力最大值也会提高！" + "\n"
												+ "还会附加特殊的能力！？"
												+ NGUIFontColorTag.end + "\n"
												+ "试着探索角色与武器间最强的组合吧！",
								flag = 			USER_FLAGS.READ_WEAPON_EVOLVE	},
		
		new sFirstDescItem(){	title =			"■关于武器强化■",	 
								message = 		"将武器进化卡片作为合成的素材，" + "\n"
												+ "强化伙伴的武器吧！\n\n"
												+ "・武器强化存在成功率，所以有时候也会失败\n"
												+ "・只要成功，攻击伤害等就会提升！\n"
												+ "・使用多张一起合成后，可以提高成功率",
								flag = 			USER_FLAGS.READ_WEAPON_REINFORCE	},
		
		new sFirstDescItem(){	title =			"■■",	 
								message = 		string.Empty,
								flag = 			USER_FLAGS.READ_CHAIN_COMBO	},

		new sFirstDescItem(){	title =			"■关于商店■",	 
								message = 		"在商店中，可以买到精灵石或恢复道具"+ "\n"
												+ "哦！" + "\n\n"
												+ "请在公告中查找商品优惠信息。",
								flag = 			USER_FLAGS.READ_SHOP_GUIDE	},

		new sFirstDescItem(){	title =  		"■关于故事一览■",
								message =		NGUIFontColorTag.red
												+ "至今发生过的故事情节，" + "\n"
												+ "均可回放观看哦！"
												+ NGUIFontColorTag.end + "\n\n"
												+ "也可以确认未开放任务的必要条件，"+ "\n"
												+ "或查看活动的结果。",
								flag = 			USER_FLAGS.READ_SCENARIO_GUIDE},

		new sFirstDescItem(){	title =			"■玩家升级■",	 
								message = 		"玩家经验值积累到一定程度之后，"+ "\n"
												+ "玩家等级会提升！"+ "\n"
												+ "\n"
												+ NGUIFontColorTag.red
												+ "等级提升之后，AP将全部恢复！"
												+ NGUIFontColorTag.end + "\n"
												+ "还有，AP最大值和团队COST" + "\n"
												+ "以及最大好友数会增加。",
								flag = 			USER_FLAGS.READ_USER_LVUP	},
		
		new sFirstDescItem(){	title = 		"■关于聊天■",	
								message = 		NGUIFontColorTag.red
												+ "使用聊天室，来增进沟通吧！"
												+ NGUIFontColorTag.end + "\n"
												+ "除了可在官方群组上与其他玩家交流，" + "\n"
												+ "也可以建立自己的群组，与好友交流哦。",
								flag = 			USER_FLAGS.READ_NAKAMAP	},
		
		new sFirstDescItem(){	title =			"■关于戒指交换所■",
								message =		"可使用幸运戒指交换稀有级卡片或"+ "\n"
												+ "宝物哦！"+ "\n"
												+ "\n"
												+ NGUIFontColorTag.red
												+ "幸运戒指可在卖出稀有级以上的卡片" + "\n"
												+ "时获取。"
												+ NGUIFontColorTag.end,
								flag = 			USER_FLAGS.READ_FORTUNE_RING				},
		
		
		
		new sFirstDescItem(){	title = 		"■关于一键下载■",
								message = 		"事先下载游戏数据，"+ "\n"
												+ "可减少联机通讯，让游戏进行得更顺畅。",
								flag = 			USER_FLAGS.READ_DATA_DOWNLOAD				},
		
		new sFirstDescItem(){	title = 		"■武器强化的成功率■",
								message = 		"成功率超过100%时，可针对超出的部分，" + "\n"
												+ "汇总进行强化！" + "\n"
												+ "\n"
												+ "※例如，成功率为２００％的话" + "\n"
												+ "请务必分2次强化武器！",
								flag = 			USER_FLAGS.READ_WEAPON_REIN_OVER_100		},
		
		new sFirstDescItem(){	title = 		"■关于超气合果实■",
								message = 		"使用超气合之果后，"+ "\n"
												+ "可在不消耗魂力，攻击力提升的状态下，\n"
												+ "全力进行攻击！",
								flag = 			USER_FLAGS.READ_SUPER_GUTS				},
		
		new sFirstDescItem(){	title = 		"■关于邂逅物语■",
								message = 		"这是能体验到与已成为伙伴的角色间邂逅情节" + "\n"
												+ "的任务！\n\n"
												+ NGUIFontColorTag.red
												+ "过关时，伙伴的技能也会随之觉醒！？"
												+ NGUIFontColorTag.end,
						 		 flag = 		USER_FLAGS.READ_MEET_EVENT				},
		
		new sFirstDescItem(){	title = 		"■关于复活果实■",
				message = 		NGUIFontColorTag.red
								+ "游戏结束时使用的话，" + "\n"
								+ "可当场复活哦！"
								+ NGUIFontColorTag.end + "\n"
								+ "被强敌打败时，" + "\n"
								+ "就放胆地使用看看吧！",
	 		 flag = 		USER_FLAGS.READ_REVIVAL_ITEM				},

		new sFirstDescItem(){	title =			"■关于武器锻造■",
								message =		"将武器锻造的阿卡那作为合成材料" + "\n"
												+ "将选为base的同伴武器进行锻造吧!" + "\n"
												+ "锻造武器后武器会具有ability哦!"
												+ NGUIFontColorTag.end + "\n"
												+ "\n"
												+ "但进行武器锻造后之前的ability" + "\n"
												+ "会消失，请注意!"
												,
								flag = 			USER_FLAGS.READ_WEAPON_SMELT	},	
		
    };

    /// <summary>
    /// The id must convert to an index inside _itemList, or the lookup throws before the dialog is
    /// set up. The flag update is requested as soon as the panel is created, so it does not wait
    /// for the player to close the dialog.
    /// </summary>
    public static void ShowFirstDesc(System.Action resultCallBack, eFirstDescID id, GameObject parent, bool resetPosition = false)
    {
        // The common dialog prefab is loaded from Resources and created under parent on every
        // call, so each call adds a new panel.
        GameObject go = NGUITools.AddChild(parent, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
		go.name = "Panel_Common";
		
		SequenceManager.ShowProgressIcon(true);
		// The result res is ignored, so the progress icon is hidden whether the flag update
		// succeeds or fails.
		DataManager.accessor.updateUserFlag((DP_RESULT res) => {
			SequenceManager.ShowProgressIcon(false);
		}, _itemList[(int)id].flag );
		
		// The world-origin reset happens before the z change below, so x and y keep that placement
		// while z is still overwritten.
		if (resetPosition)
		{
			go.transform.position = Vector3.zero;
		}
		
		// Only the local z is changed, to -5, which sets the panel's depth apart from siblings
		// left at z 0.
		Vector3 pos = go.transform.localPosition;
		pos.z = -5;
		go.transform.localPosition = pos;
		
		PanelCommonDialog dialog = go.GetComponent<PanelCommonDialog>();
		// The bool passed to the callback is ignored, so any button result plays the touch sound,
		// dismisses the dialog and then calls resultCallBack. resultCallBack must be non-null.
		System.Action<bool> commonCallback = (ret) => {
			DebugUtils.Assert( dialog != null , Localization.instance.Get("ID_DEBUG_LABMDA"));
			if( dialog == null )
				return;
			SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
			dialog.Dismiss(true);
			resultCallBack();
		};

		// The title and message come from the same table entry whose flag was just sent.
		dialog.SetCommonDialog(commonCallback, 
		                       PanelCommonDialog.TitleType.TextOnly,
		                       _itemList[(int)id].title,
		                       _itemList[(int)id].message, 
		                       true, false
		                     );
		
		dialog.SetOKButtonTxt(Localization.instance.Get("ID_UI_OK"));
    }

}


/// <summary>
/// One reward slot in a treasure-box result screen. The sprite and label references below are
/// assigned on the prefab. Call Initialize before StartAnimation or SkipAnimation, because
/// Initialize chooses _animName and Awake leaves it empty.
/// </summary>
public class ItemTreasureBox : MonoBehaviour
{
	public static readonly string _fairyStone = "main_gui_icon_stone_01";
	public static readonly string _achievePt = "main_gui_icon_achievement_01";
	
	/// <summary>
	/// Indexed directly by item id. Slot 0 is empty because GetIconName only reads indices 1 to
	/// Length-1, which is 1 to 19 here. Some ids share a sprite, for example 3 and 6.
	/// </summary>
	public static readonly string[] _itemIconName = new string[] {
		string.Empty,
		"main_gui_icon_stamina_01",			// ItemCode.POTION_SMALL = 1,
		"main_gui_icon_guts_01",			// ItemCode.GUTS_01			 = 2,
		"main_gui_icon_revival_01",			// ItemCode.REVIVE_01		 = 3,
		"main_gui_icon_stamina_02",			// ItemCode.POTION_MEDIUM    = 4,
		"main_gui_icon_guts_02",			// ItemCode.GUTS_02			 = 5,
		"main_gui_icon_revival_01",			// ItemCode.REVIVE_02		 = 6,
		"main_gui_icon_ticket_01",			// ItemCode.TICKET_01		 = 7,   Attack
		"main_gui_icon_ticket_03",			// ItemCode.TICKET_02		 = 8,   Defense
		"main_gui_icon_ticket_03",			// ItemCode.TICKET_03		 = 9,   Hp
		"main_gui_icon_coin_01",			// ItemCode.COIN_01		 	 = 10,
		"main_gui_icon_coin_02",			// ItemCode.COIN_02		 	 = 11,
		"main_gui_icon_coin_03",			// ItemCode.COIN_03		 	 = 12,
		"main_gui_icon_ring_01",			// ItemCode.RING_01		 	 = 13,
		"main_gui_icon_Bless_00",			// ItemCode.BLESS_00		 = 14,
		"main_gui_icon_coin_04",			// ItemCode.COIN_04		 	 = 15,
		"main_gui_icon_cutstamina_01",		// ItemCode.CUT_STAMUINA_01	 = 16,
		"main_gui_icon_hornor",				// ItemCode.NOBLESSE_OBLIGER = 17,
		"main_gui_icon_awake",				// ItemCode.AWAKE_CELL		 = 18,
		"main_gui_icon_awakegold",			// ItemCode.AWAKE_GCELL		 = 19,
		};
	
	/// <summary>
	/// Used for every item id of 1001 or more, whatever that id is.
	/// </summary>
	public static readonly string _spTicketIconName = "main_gui_icon_ticket_03";	// ItemCode.TICKET_03=9
	public static readonly string _fairyStoneName = "精灵石";
	public static readonly string _achievePtName = "战功获得";
	public static readonly string[] _jobTypeName = new string[] {
		"战",  
		"弓",  
		"魔", 
		"僧",  
		"骑",  	
		"ALL"};
	
	public GameObject _nullItem;
	public UISprite _itemSprite;
	public UISprite _coinType;
	public UILabel _getNum;
	public UILabel _itemNum;
	public GameObject _getPt;
	public GameObject _getNumTxt;
	/// <summary>
	/// Parent of the fever and bravely markers. hideFeverBravely deactivates only this object, so
	/// the children keep their own active state for the next show.
	/// </summary>
	public GameObject _nullFever;
	public GameObject _Fever;
	public GameObject _greatFever;
	public GameObject _nullBravely;
	public Animation _animation;
	public GameObject _fadeBG;
	
	/// <summary>
	/// Holds the item from the last Initialize, returned unchanged by GetTreasureItem.
	/// </summary>
	private ItemDetail _getItem;
	/// <summary>
	/// Remembered so the delayed start in Update and SkipAnimation can reapply the background
	/// choice made in Initialize.
	/// </summary>
	private bool _setBG;
	
	//-------------------------
	private bool	_playAnim;
	/// <summary>
	/// Allows a single tap-skip per StartAnimation; the tap handler clears it once it has jumped.
	/// </summary>
	private bool	_stopOnTap;
	private	string  _animName;
	/// <summary>
	/// Seconds left before a pending animation starts. It keeps decreasing below zero while idle,
	/// which does no harm because StartAnimation resets it.
	/// </summary>
	private float	_counter;
	private bool 	_isConquestFirstReward;



	// fever表示.
	private void dispFever()
	{
		// _greatFever is left alone here because Initialize sets it right after this call, based
		// on the fever value.
		_nullFever.SetActive(true);
		_Fever.SetActive(true);
		_nullBravely.SetActive(false);
	}
	
	// bravely表示.
	private void dispBravely()
	{
		_nullFever.SetActive(true);
		_Fever.SetActive(false);
		_greatFever.SetActive(false);
		_nullBravely.SetActive(true);
	}
	
	// fever/bravely非表示
	private void hideFeverBravely()
	{
		_nullFever.SetActive(false);
	}

	// Use this for initialization
	public void Awake()
	{
		// The item visuals stay hidden until the animation actually starts in Update or
		// SkipAnimation.
		_nullItem.SetActive(false);
		_getItem = null;
		_setBG = false;
		
		_playAnim = false;
		_stopOnTap = false;
		_animName = string.Empty;
		_counter = 0f;
		
		_isConquestFirstReward = false;
	}

	// Update is called once per frame
	public void Update()
	{
		// The check runs before the decrement, so a delay of 0 plays on the first Update. A delay
		// of 0.5 at about 60 frames per second plays after roughly 30 frames. This path also plays
		// the opening sound, which SkipAnimation does not.
		if( _playAnim && _counter <= 0.0f ) {
			_nullItem.SetActive(true);
			_fadeBG.SetActive(_setBG);
			
			_animation.Play(_animName);
			_playAnim = false;
			SoundManager.GetSePlayer().PlaySE("SE_TAKARA_OPEN");
		} else {
			_counter -= Time.deltaTime;
		}
	}

	// OnEnable is called when the object becomes enabled and active
	public void OnEnable()
	{
		// The handler is tied to the enabled state, so a disabled box ignores taps and leaves no
		// handler on the static event.
		FingerGestures.OnFingerTap += TreasureBox_OnFingerTap;
	}

	// OnDisable is called when the behaviour becomes disabled or inactive.
	public void OnDisable()
	{
		FingerGestures.OnFingerTap -= TreasureBox_OnFingerTap;
	}
	
	/// <summary>
	/// Builds a temporary ItemDetail with Normal treasure, not closed and zero fever, so callers
	/// that only have kind, id and value get the same lookup as the ItemDetail overload.
	/// </summary>
	public static void GetIconName( TreasureKind type, int id, int val, out string iconName, out string itemName  )
	{
		iconName = string.Empty;
		itemName = string.Empty;
		
		ItemDetail item = new ItemDetail();
		item.treasure	= TreasureType.Normal;	
		item.type 		= type;
		item.id			= id;
		item.val		= val;
		item.isClosed	= false;
		item.fever		= 0.0f;
		
		GetIconName( item, out iconName, out itemName );
	}
	
	
	/// <summary>
	/// Both outputs start empty, and a case that finds nothing leaves them that way. Initialize
	/// uses an empty icon name to hide the sprite.
	/// </summary>
	public static void GetIconName( ItemDetail item, out string iconName, out string itemName  )
	{
		iconName = string.Empty;
		itemName = string.Empty;
	
		switch(item.type) {
		// Every arcana-type case follows one rule. The rarity index plus one must be 1 to 3 to
		// produce "main_gui_icon_arcana_0N" and the record's name. For example, index 0 gives
		// arcana_01, while index 3 gives 4, so there is no icon and only the generic localized
		// name. A missing record has the same result.
		case TreasureKind.card:
			itemName = Localization.instance.Get("ID_UI_ARCANA");
			charaParameter cp = DataManager.chara.get(item.id);
			if( cp != null ) {
				int rarity = cp.GetRarityIndex() + 1;				// レアリティのインデックス.
				if( rarity > 0 && rarity < 4 ) {
					iconName = "main_gui_icon_arcana_0" + rarity;
					itemName = cp.name;
				}
			}
			break;
		case TreasureKind.chara_rf:
			itemName = Localization.instance.Get("ID_UI_CHAR_GROWTH_ARCANA");
			charaReinParam crp = DataManager.chara.getReinforce(item.id);
			if( crp != null ) {
				int rarity = crp.GetRarityIndex() + 1;				// レアリティのインデックス.
				if( rarity > 0 && rarity < 4 ) {
					iconName = "main_gui_icon_arcana_0" + rarity;
					itemName = crp.name;
				}
			}
			break;
		case TreasureKind.weapon_rf:
			itemName = Localization.instance.Get("ID_UI_WEAPON_ENHAN_ARCANA");
			weaponReinforce wrp = DataManager.weapon.getReinforce(item.id);
			if( wrp != null ) {
				int rarity = wrp.GetRarityIndex() + 1;				// レアリティのインデックス.
				if( rarity > 0 && rarity < 4 ) {
					iconName = "main_gui_icon_arcana_0" + rarity;
					itemName = wrp.name;
				}
			}
			break;
		case TreasureKind.weapon_ev:
			itemName = Localization.instance.Get("ID_UI_WEAPON_EVOLUTION_ARCANA");
			weaponEvolve wep = DataManager.weapon.getEvolve(item.id);
			if( wep != null ) {
				int rarity = wep.GetRarityIndex() + 1;				// レアリティのインデックス.
				if( rarity > 0 && rarity < 4 ) {
					iconName = "main_gui_icon_arcana_0" + rarity;
					itemName = wep.name;
				}
			}
			break;
		case TreasureKind.weapon_sk:
			itemName = Localization.instance.Get("ID_UI_WEAPON_SMELT_ARCANA");
			weaponSmelt sk = DataManager.weapon.getSmelt(item.id);
			if( sk != null ) {
				int rarity = sk.GetRarityIndex() + 1;
				if( rarity > 0 && rarity < 4 ) {
					iconName = "main_gui_icon_arcana_0" + rarity;
					itemName = sk.name;
				}
			}
			break;
		case TreasureKind.chara_lb:
			itemName = Localization.instance.Get("ID_UI_REBIRTH_ARCANA");
			charaLimitBreakParam charaLb  = DataManager.chara.getLimitBreak(item.id);
			if( charaLb != null ) {
				int rarity = charaLb.GetRarityIndex() + 1;
				if( rarity > 0 && rarity < 4 ) {
					iconName = "main_gui_icon_arcana_0" + rarity;
					itemName = charaLb.name;
				}
			}
			break;
		case TreasureKind.item:
			// Ids of 1001 and up use the special ticket icon. Ids 1 to 19 use the table. Id 0,
			// negative ids and ids 20 to 1000 leave both outputs empty.
			if(item.id >= 1001) {
				iconName = _spTicketIconName;
				itemName = DataManager.item.GetName(item.id);
			} else if(item.id > 0 && item.id < _itemIconName.Length) {
				iconName = _itemIconName[item.id];
				itemName = DataManager.item.GetName(item.id);
			}
			break;
		case TreasureKind.event_point:
			iconName = _achievePt;
			itemName = _achievePtName;			
			break;
		case TreasureKind.stone:
			iconName = _fairyStone;
			itemName = _fairyStoneName;
			break;
		case TreasureKind.gold:
			// Gold shares its sprite with the COIN_01 item but takes its name from localization.
			iconName = "main_gui_icon_coin_01";
			itemName = Localization.instance.Get("ID_UI_GOLD");
			break;
		// Unknown kinds are logged and given the literal sprite name "UNKNOWN" together with a
		// localized fallback name.
		default:
			DebugUtils.LogError("未知のアイテムが排出されたみたいです type:" + (int)item.type );
			iconName = "UNKNOWN";
			itemName = Localization.instance.Get("ID_UI_UNKNOWN_ITEMS");
			break;
		}
	}
	

	public void Initialize(ItemDetail item)
	{
		Initialize(item, false);
	}

	/// <summary>
	/// Uses one of three layouts: coin items show an amount label and a coin-type sprite; event
	/// points show points and fever markers; everything else may show an item count or bravely.
	/// Each branch sets every shared label, so reusing a box for a different kind does not leave
	/// stale labels visible.
	/// </summary>
	public void Initialize(ItemDetail item, bool setBG)
	{
		_getItem = item;
		
		string iconName;
		string itemName;
		
		// アイコン名取得
		GetIconName(item, out iconName, out itemName);
		
		// アイコン名によりアイコン表示非表示を切り替える
		if(iconName.Length == 0) {
			_itemSprite.enabled = false;
		} else {
			_itemSprite.enabled = true;
			_itemSprite.spriteName = iconName;
			_itemSprite.MakePixelPerfect();
		}
		
		// コインの場合は、獲得数を表示し、アイテムの数の表示は消す
		if(item.type == TreasureKind.item && (item.id == (int)ItemCode.COIN_01 || item.id == (int)ItemCode.COIN_02 || item.id == (int)ItemCode.COIN_03 || item.id == (int)ItemCode.COIN_04))
		{
			switch((ItemCode)item.id)
			{
			case ItemCode.COIN_01:
				_coinType.cachedGameObject.SetActive(true);
				_coinType.spriteName = "com_gui_Tbox_Text01";
				_coinType.MakePixelPerfect();
				break;
			case ItemCode.COIN_02:
				_coinType.cachedGameObject.SetActive(true);
				_coinType.spriteName = "com_gui_Tbox_Text02";
				_coinType.MakePixelPerfect();
				break;
			case ItemCode.COIN_03:
				_coinType.cachedGameObject.SetActive(true);
				_coinType.spriteName = "com_gui_Tbox_Text03";
				_coinType.MakePixelPerfect();
				break;
			case ItemCode.COIN_04:
				_coinType.cachedGameObject.SetActive(true);
				_coinType.spriteName = "com_gui_Tbox_Text07";
				_coinType.MakePixelPerfect();
				break;
			}
			_getNumTxt.SetActive(true);
			_getNum.cachedGameObject.SetActive(true);
			
			_getNum.text = item.val.ToString();
			_getPt.SetActive(false);
			hideFeverBravely();
			
			_itemNum.cachedGameObject.SetActive(false);
		}
		else if (item.type == TreasureKind.event_point)
		{
			_getPt.SetActive(true);
			_getNum.cachedGameObject.SetActive(true);
			_getNum.text = item.val.ToString();

			// A fever above the cover's normal_fever also shows the great marker. The comparison
			// is strict, so with normal_fever 1.5, a fever of 2.0 shows it and 1.5 does not. When
			// cover is null, the great marker never shows.
			if( item.fever > 0.0f ) {
				dispFever();

				if( DataManager.gameinfo.cover != null &&
				    item.fever > DataManager.gameinfo.cover.normal_fever ) {
					_greatFever.SetActive(true);
				} else {
					_greatFever.SetActive(false);
				}
			} else {
				hideFeverBravely();
			}

			_coinType.cachedGameObject.SetActive(false);
			_getNumTxt.SetActive(false);
			_itemNum.cachedGameObject.SetActive(false);
		}
		// 上記以外は今まで通り
		else
		{
			_coinType.cachedGameObject.SetActive(false);
			_getNumTxt.SetActive(false);
			_getNum.cachedGameObject.SetActive(false);
			hideFeverBravely();
			_getPt.SetActive(false);

			// アイテム数表示
			if(item.type == TreasureKind.item && item.val>1) {
				_itemNum.cachedGameObject.SetActive(true);
				if(item.id == (int)ItemCode.TICKET_01 || item.id == (int)ItemCode.TICKET_02 || item.id == (int)ItemCode.TICKET_03) {
					_itemNum.text = StrFormat.Replace(Localization.instance.Get("ID_UI_PIECE_ACQUIRED"), new string[] { item.val.ToString()});
				} else if(item.id == (int)ItemCode.HORNOR_01) {
					_itemNum.text = item.val + "pts获得";
				} else {
					_itemNum.text = item.val + "个获得";
				}
			}
			else if( _isConquestFirstReward && item.type == TreasureKind.stone && item.val > 1 ) {
				_itemNum.cachedGameObject.SetActive(true);
				_itemNum.text = StrFormat.Replace(Localization.instance.Get("ID_UI_ONE_ACQUIRED"), new string[] { item.val.ToString()});
			}
			else {
				_itemNum.cachedGameObject.SetActive(false);
			}
			
			// Bravely is only ever switched on here. The earlier hideFeverBravely call hides it
			// when the value is 0.
			if( item.bravely > 0.0f ) {
				dispBravely();
			}
		}
		
		_fadeBG.SetActive(setBG);
		_setBG = setBG;
		
		// A treasure of 0 or Max is treated as Normal, so the clip index below is never -1 or
		// taken from the Max sentinel.
		if( item.treasure == 0 || item.treasure == TreasureType.Max) {
			item.treasure = TreasureType.Normal;
		}
		// The clip index is the treasure value minus one, padded to two digits; for example, a
		// treasure value of 3 gives "TreasurBox02".
		int i = (int)item.treasure - 1;
		_animName = string.Format("TreasurBox{0:D2}", i);
		// Stopping the clip and clearing _playAnim cancels any pending or running animation, so
		// re-initializing a box starts over.
		_playAnim = false;
		_animation.Stop();
		
	}
	
	public ItemDetail GetTreasureItem()
	{
		return _getItem;
	}
	
	public void StartAnimation(float delay)
	{
		StartAnimation(delay, true);
	}
	
	/// <summary>
	/// Only arms the start. Update plays the clip when _counter reaches zero or below. stopOnTap
	/// decides whether one tap can jump ahead.
	/// </summary>
	public void StartAnimation(float delay, bool stopOnTap)
	{
		_playAnim = true;
		_counter = delay;
		_stopOnTap = stopOnTap;
	}
	
	/// <summary>
	/// A pending start is begun at once, then the clip time is set to its length and sampled, so
	/// the final pose is shown in this same frame.
	/// </summary>
	public void SkipAnimation()
	{
		if(_playAnim) {
			_nullItem.SetActive(true);
			_fadeBG.SetActive(_setBG);
			
			_animation.Play(_animName);
			_playAnim = false;
		}

		AnimationState state = _animation[_animName];
		state.time = state.length;
		_animation.Sample();
	}
	
	/// <summary>
	/// Returns false while the start delay is still counting down. Before any StartAnimation call,
	/// it returns true because nothing is pending or playing.
	/// </summary>
	public bool IsAnimationEnd()
	{
		if(_playAnim) return false;
		return !_animation.isPlaying;
	}


	/// <summary>
	/// The tap-skip only works while the clip time is strictly between 0.317 and 2.183 seconds, and
	/// it jumps to 2.183. For example, a tap at 1.0 s jumps ahead and disables further skips. A tap
	/// at 0.2 s does nothing and leaves the skip available.
	/// </summary>
	private void TreasureBox_OnFingerTap(int fingerIndex, Vector2 fingerPos)
	{
		// タップしてSkipする場合、時間判定を行う
		if(_stopOnTap && _animation.isPlaying) {
			if(_animation[_animName].time > 0.317f &&
					_animation[_animName].time < 2.183f ) {
				_animation[_animName].time = 2.183f;
				_stopOnTap = false;
			}
		}

	}

	/** 初回クエストクリア時の獲得品かを設定 */
	public void setConquestFirstReward( bool flag )
	{
		// The flag is read only by Initialize, so it must be set before Initialize to change the
		// stone count display.
		_isConquestFirstReward = flag;
	}
}
