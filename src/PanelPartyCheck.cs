/*
 * Shows the party-confirmation panel that comes up before a battle or conquest fight and lets the
 * player flick or tap through their party forms. Initialize must run first: it loads icon
 * textures, builds one PartyCheckItem per eligible form and fills _listIdx, which maps each form
 * index to its position in the grid. BringIn then picks the starting form, shows the panel and
 * raises any warning. After that, drags and arrow taps go through FlickPartyList, which moves the
 * spring panel and re-checks warnings. Decide, cancel and party-edit clicks hand the chosen form
 * index back to the parent object or to SeqParty.
 */
using System.Collections.Generic;
using UnityEngine;

public class PanelPartyCheck : MonoBehaviour
{
	public SpringPanel _springPanel;
	public UIGrid _gridPartyItems;

	public UILabel _titleLabel;
	public UITweener _tweener;
	public UILabel _startLabel;
	public UIButton _startButton;
	public UIButton _backButton;
	public UIButton _partyButton;
	
	public GameObject _nullQuestInfo;
	public UITexture _questIcon;
	public TweenScale _tweenText;
	public GameObject _nullLv;
	public UILabel _txtQuestName;
	public UILabel _txtQuestLv;
	public UILabel _txtField;
	
	public UILabel _txtEdit;
	
	public GameObject[] _arrowLeft;
	public GameObject[] _arrowRight;
	
	public PanelPartyWarning _panelPartyWarning;
	
	/// <summary>
	/// One entry per form that got a grid cell, in grid order, so a list index times cellSizeX is
	/// that cell's offset.
	/// </summary>
	List<PartyCheckItem> _partyCheckItems;
	GameObject _parent;
	float cellSizeX;
	
	/// <summary>
	/// Form index to list index in _partyCheckItems, or -1 when the form was skipped because it has
	/// no main members.
	/// </summary>
	int[] _listIdx;
	/// <summary>
	/// Form index (not list index) of the party now in focus; this value is saved to PlayerPrefs
	/// and sent to the parent.
	/// </summary>
	int _curPartyIdx;
	
	/// <summary>
	/// Set only by a drag that begins on the InfoPanel collider, and cleared after one flick, so a
	/// single drag moves at most one cell.
	/// </summary>
	bool _enableFlick;
	Vector2 _flickStartPos;
	
	/// <summary>
	/// Raised by Dismiss and by the click handlers so that drags and arrow taps are ignored while
	/// the panel is closing.
	/// </summary>
	bool _disableInput;
	
	/// <summary>
	/// Entry restriction of the selected quest; when it is non-null, each focus change checks the
	/// focused item against it.
	/// </summary>
	LimitBattleData _limitEntry;
	/// <summary>
	/// Toggled between 0 and 1 by TweenTxt to alternate between the level display and the field
	/// name.
	/// </summary>
	int _curTxtIdx;

    //新拡張
    bool _isConquestParty;

	void Awake()
	{
		// Starts hidden; BringIn activates it after Initialize has filled the list.
		gameObject.SetActive(false);
		
		_parent = null;
		// The capacity comes from the maximum party-set count, which is also the size of _listIdx.
		_partyCheckItems = new List<PartyCheckItem>(PartyManager._maxPartySetNum);
		_curPartyIdx = 0;
		
		_enableFlick = false;
		_flickStartPos = Vector2.zero;
		
		_disableInput = false;
		
		_listIdx = new int[PartyManager._maxPartySetNum];
		
		// The party-edit button is hidden during the tutorial, and the other handlers check
		// activeSelf before they touch it.
		if(SequenceManager.IsTutorial())
		{
			_partyButton.gameObject.SetActive(false);
		}
		else
		{
			_partyButton.gameObject.SetActive(true);
		}
		
		_panelPartyWarning.Hide();
		_limitEntry = null;
	}
	
	void OnEnable()
	{
		// Subscriptions are paired with OnDisable, so gestures reach this panel only while it is
		// active.
		FingerGestures.OnFingerDragBegin += PartyCheck_OnFingerDragBegin;
		FingerGestures.OnFingerDragMove += PartyCheck_OnFingerDragMove;
	}
	
	void OnDisable()
	{
		FingerGestures.OnFingerDragBegin -= PartyCheck_OnFingerDragBegin;
		FingerGestures.OnFingerDragMove -= PartyCheck_OnFingerDragMove;
	}

    //新拡張
    public void Initialize(MapTextureManager texManager, GameObject parent, QuestDigest selectedQuest, BossParam selectedRaid, ConquestParam selectedConquest)
	{
		_parent = parent;
        // Any conquest argument switches the whole panel to conquest party forms and conquest
        // warnings.
        if (selectedConquest != null)
        {
            _isConquestParty = true;
        }
		
		_titleLabel.text = "确认队伍";
		_txtEdit.text = "队伍编成";

        //新拡張
        if (selectedQuest != null || selectedRaid != null || selectedConquest != null)
		{
			_nullQuestInfo.SetActive(true);
			
			Texture2D icon = texManager.GetSelectedQuestIcon();
			// An icon with the blank placeholder name counts as no icon.
			if(icon != null && icon.name != "cha_2d_icon_Blank")
			{
				_questIcon.enabled = true;
				_questIcon.mainTexture = icon;
				_questIcon.MarkAsChangedLite();
			}
			else
			{
				_questIcon.enabled = false;
			}
			
			string bgName = string.Empty;
			if(selectedRaid != null)
			{
				_txtQuestName.text = selectedRaid.name;
				_txtQuestLv.text = selectedRaid.lv.ToString();
			}
            else if (selectedConquest != null)
            {
                _txtQuestName.text = selectedConquest.name;
                _txtQuestLv.text = selectedConquest.level.ToString();
                bgName = DataManager.battleinfo.GetBgName(selectedConquest.bg);
                _questIcon.enabled = false;
            }
			else if(selectedQuest != null)
			{
				if(selectedQuest.kind == QuestKind.Route)
				{
					_txtQuestName.text = Localization.instance.Get("ID_UI_ROUTE_BATTLE");
					_questIcon.enabled = false;
				}
				else
				{
					_txtQuestName.text = selectedQuest.name;
				}
				_txtQuestLv.text = selectedQuest.difficulty.ToString();
				
				// The field name comes from the background of the current step, and only when that
				// step index is inside bg_list.
				if(selectedQuest.stepCurrent >= 0 && selectedQuest.bg_list != null)
				{
					int step = selectedQuest.stepCurrent;
					if(step < selectedQuest.bg_list.Length)
					{
						bgName = DataManager.battleinfo.GetBgName(selectedQuest.bg_list[step]);
					}
				}
			}
			
			// Squeezes the name horizontally to fit a 345-unit width. For example, a printed width
			// of 15 at y-scale 30 gives 450, so x becomes 30 × 345 / 450 = 23; otherwise x equals
			// y.
			Vector2 nameSize = _txtQuestName.font.CalculatePrintedSize(_txtQuestName.text, true, UIFont.SymbolStyle.None);
			Vector3 qNameScale = _txtQuestName.cachedTransform.localScale;
			float proNameSize = qNameScale.y * nameSize.x;
			if(proNameSize > 345.0f)
			{
				qNameScale.x = qNameScale.y * (345.0f / proNameSize);
			}
			else
			{
				qNameScale.x = qNameScale.y;
			}
			_txtQuestName.cachedTransform.localScale = qNameScale;
			
			// The level display shows first; if a field name exists, the text tween starts after 2
			// s and TweenTxt alternates the two.
			_txtField.text = bgName;
			_nullLv.SetActive(true);
			_txtField.cachedGameObject.SetActive(false);
			_curTxtIdx = 0;
			if(bgName.Length > 0)
			{
				_tweenText.enabled = true;
				_tweenText.ResetForward();
				_tweenText.delay = 2.0f;
				_tweenText.Play(true);
			}
			else
			{
				_tweenText.enabled = false;
			}
			
			_limitEntry = null;
			if(selectedQuest != null && selectedQuest.entry_limited != null)
			{
				_limitEntry = selectedQuest.entry_limited;
			}
		}
		else
		{
			_nullQuestInfo.SetActive(false);
		}
		
		// Supporter card icons are collected and loaded only when the supporter skill is open.
		bool spOpen = PartyManager.IsSupporterSkillOpen();
		
		int texNum = 7;
		List<int> list = new List<int>(texNum);
		List<int> supList = new List<int>(texNum);
		
		// charaNum counts the filled main slots of each form; a form with zero is left out of the
		// grid unless this is a conquest party.
		int formCount = DataManager.user.player.forms.Length;
		int[] charaNum = new int[formCount];
		
		// IN
		PartyForm partyForm = null;
		CardInfo cInfo = null;
		CardInfo spCInfo = null;
		int cardId = -1;
		int supCardId = -1;
		// Gathers the distinct card IDs used by every form, so that each icon texture is created
		// once. Negative slot values mean an empty slot and are skipped.
		for(int i = 0; i < formCount; i++)
		{
			//新拡張
			if (_isConquestParty)
			{
				partyForm = DataManager.conquest.GetPartyForm(i);
			}
			else
			{
				partyForm = DataManager.user.player.GetPartyForm(i);
			}
			
			charaNum[i] = 0;
			for(int j = 0; j < partyForm.mainForm.Length; j++)
			{
				if(partyForm.mainForm[j] < 0)
				{
					continue;
				}
				
				cInfo = DataManager.user.player.GetCardInfoByIndex(partyForm.mainForm[j]);
				if(cInfo != null)
				{
					cardId = cInfo.ID;
					if(list.Contains(cardId) == false)
					{
						list.Add(cardId);
					}
				}
				
				if(spOpen)
				{
					// The supporter arrays are read with the same slot index as the main slot.
					spCInfo = DataManager.user.player.GetCardInfoByIndex(partyForm.supMainForm[j]);
					if(spCInfo != null)
					{
						supCardId = spCInfo.ID;
						if(supCardId > 0 && supList.Contains(supCardId) == false)
						{
							supList.Add(supCardId);
						}
					}
				}
				
				charaNum[i]++;
			}
			
			for(int j = 0; j < partyForm.subForm.Length; j++)
			{
				if(partyForm.subForm[j] < 0)
				{
					continue;
				}
				
				cInfo = DataManager.user.player.GetCardInfoByIndex(partyForm.subForm[j]);
				if(cInfo != null)
				{
					cardId = cInfo.ID;
					if(list.Contains(cardId) == false)
					{
						list.Add(cardId);
					}
				}
				
				if(spOpen)
				{
					spCInfo = DataManager.user.player.GetCardInfoByIndex(partyForm.supSubForm[j]);
					if(spCInfo != null)
					{
						supCardId = spCInfo.ID;
						if(supCardId > 0 && supList.Contains(supCardId) == false)
						{
							supList.Add(supCardId);
						}
					}
				}
			}
		}
		
		// 助っ人・固定ヘルパー情報
		int questHelperCardId = -1;
		int questHelperSupCardId = -1;
		// A fixed helper takes precedence over the player-selected helper and brings no supporter
		// card ID.
		if(selectedQuest != null && selectedQuest.isExistFixedHelper)
		{
			FixedHelperData fixHelp = selectedQuest.getFixedHelperData();
			questHelperCardId = fixHelp.cid;
		}
		else if(DataManager.battle.selectedHelper != null)
		{
			questHelperCardId = DataManager.battle.selectedHelper.card.ID;
			questHelperSupCardId = DataManager.battle.selectedHelper.sup_cid;
		}
		
		if(questHelperCardId > 0 && list.Contains(questHelperCardId) == false)
		{
			list.Add(questHelperCardId);
		}
		
		if(spOpen && questHelperSupCardId > 0 && supList.Contains(questHelperSupCardId) == false)
		{
			supList.Add(questHelperSupCardId);
		}
		
		// Old textures are unloaded before new ones are made, so the items created below can use
		// only icons from these lists.
		texManager.UnloadResources();
		texManager.CreateLongIconTextures(list);
		if(spOpen && supList != null && supList.Count > 0)
		{
			texManager.CreateIconTextures(supList);
		}
		
		// パーティ選択アイテム
		GameObject obj = null;
		PartyCheckItem item = null;
		int itemIdx = 0;
		
		GameObject parentObj = _gridPartyItems.gameObject;
		GameObject bundledObj = Resources.Load("2D/Prefab/Map/PartyCheckItem") as GameObject;
		
		bool isNoQuest = false;
		// isNoQuest is true when the current step has a positive field_type; it is passed on to
		// every item.
		if(selectedQuest != null && 
		   selectedQuest.field_type != null && 
		   selectedQuest.stepCurrent >= 0 &&
		   selectedQuest.field_type.Length > selectedQuest.stepCurrent && 
		   selectedQuest.field_type[selectedQuest.stepCurrent] > 0)
		{
			isNoQuest = true;
		}
		
		for(int i = 0; i < formCount; i++)
		{
			// Example: with forms 0 and 2 filled and form 1 empty, _listIdx becomes {0, -1, 1}.
			if(charaNum[i] == 0 && !_isConquestParty)
			{
				_listIdx[i] = -1;
			}
			else
			{
				obj = NGUITools.AddChild(parentObj, bundledObj);
				obj.name = "PartySelItem_" + i;
				item = obj.GetComponent<PartyCheckItem>();
				
				if(selectedQuest != null && selectedQuest.isExistFixedHelper)
				{
					item.Initialize(texManager, i, selectedQuest.getFixedHelperData(), selectedQuest.entry_limited, isNoQuest, _isConquestParty);
				}
				else
				{
					LimitBattleData limitEntry = null;
					if(selectedQuest != null && selectedQuest.entry_limited != null)
					{
						limitEntry = selectedQuest.entry_limited;
					}
					item.Initialize(texManager, i, DataManager.battle.selectedHelper, limitEntry, isNoQuest, _isConquestParty);
				}
				
				_partyCheckItems.Add(item);
				
				_listIdx[i] = itemIdx;
				itemIdx++;
			}
		}
		
		// Reposition lays out the new children before cellWidth is read for the scroll offsets.
		_gridPartyItems.Reposition();
		cellSizeX = _gridPartyItems.cellWidth;
		
		// With a single item the arrows stay hidden, and SetFocus changes them only when there is
		// more than one item.
		if(_partyCheckItems.Count == 1)
		{
			for(int i = 0; i < 2; i++)
			{
				_arrowLeft[i].SetActive(false);
				_arrowRight[i].SetActive(false);
			}
		}
		
		//新拡張
		if (_isConquestParty)
		{
			if (DataManager.conquest.fullAttack == 1)
			{
				_startLabel.text = "全力进攻！";
				_startLabel.color = new Color(0.84f, 1.0f, 0.16f, 0.89f);
				_startLabel.effectColor = new Color(0.65f, 0.0f, 0.0f, 1.0f);
			}
			else
			{
				_startLabel.text = "攻略开始！";
				_startLabel.color = new Color(1.0f, 1.0f, 1.0f, 0.89f);
				_startLabel.effectColor = new Color(0.0f, 0.39f, 0.29f, 1.0f);
			}
		}
		else
		{
			_startLabel.text = Localization.instance.Get("ID_UI_START_BATTLE");
			_startLabel.color = new Color(1.0f, 1.0f, 1.0f, 0.89f);
			_startLabel.effectColor = new Color(0.0f, 0.39f, 0.29f, 1.0f);
		}
		
		// The selection is reset here, and BringIn then replaces it with the remembered or default
		// form.
		_curPartyIdx = 0;
		_enableFlick = false;
		_flickStartPos = Vector2.zero;
	}
	
	public void BringIn()
	{
		gameObject.SetActive(true);
		//新拡張
		if (_isConquestParty)
		{
			SetupConquestPartySelect();
		}
		else
		{
			SetupPartySelect();
		}
		
		_tweener.Play(true);
		
		_startButton.isEnabled = true;
		_backButton.isEnabled = true;
		if(_partyButton.gameObject.activeSelf)
		{
			_partyButton.isEnabled = true;
		}
		_disableInput = false;
		
		// Warnings are checked in a fixed order: entry limit first, then the conquest states. Only
		// the final branch clears the warning and re-enables the start button.
		int idx = _listIdx[_curPartyIdx];
		
		//新拡張
		if (_limitEntry != null && !_partyCheckItems[idx].IsLimitEntryOK())
		{
			SetLimitWarning(true);
		}
		else if (_isConquestParty && DataManager.conquest.isExpeditionOtherField(_curPartyIdx))
		{
			SetConquestWarning(true, ConquestWarningType.ExpeditionParty);
		}
		else if (_isConquestParty && DataManager.conquest.isExpenditionPartyMember(_curPartyIdx))
		{
			SetConquestWarning(true, ConquestWarningType.ExpeditionMember);
		}
		else if (_isConquestParty && !DataManager.conquest.GetPartyForm(_curPartyIdx).isEnable)
		{
			SetConquestWarning(true, ConquestWarningType.EmptyParty);
			// The warning call already disables the start button; it is set again here.
			_startButton.isEnabled = false;
			_startButton.UpdateColor(false, true);
		}
		else
		{
			SetLimitWarning(false);
			SetConquestWarning(false, ConquestWarningType.ExpeditionParty);
		}
	}
	
	public void Dismiss()
	{
		// Ignored once a reverse tween has started, so repeated dismissals do nothing.
		if(_tweener.direction != AnimationOrTween.Direction.Forward)
		{
			return;
		}
		
		_startButton.isEnabled = false;
		_backButton.isEnabled = false;
		if(_partyButton.gameObject.activeSelf)
		{
			_partyButton.isEnabled = false;
		}
		_disableInput = true;
		
		// Clears the remembered form, so the next opening falls back to PlayerPrefs.
		SeqParty._targetPartyIdx = -1;
		
		_tweener.Play(false);
	}
	
	public bool IsExitBtnActive()
	{
		return(gameObject.activeSelf && _backButton.isEnabled);
	}
	
	void SetupPartySelect()
	{
		// In the tutorial the stored index is not restored, and _curPartyIdx keeps its value from
		// Initialize.
		if(SequenceManager.IsTutorial() == false)
		{
			// A form index handed back from the party-edit sequence wins over the saved
			// PlayerPrefs choice.
			if(SeqParty._targetPartyIdx >= 0)
			{
				_curPartyIdx = SeqParty._targetPartyIdx;
			}
			else
			{
				_curPartyIdx = PlayerPrefs.GetInt("BattlePartyIdx" + TalrorixPlugin.PlayerPref);
			}
			
			PartyForm pForm = DataManager.user.player.GetPartyForm(_curPartyIdx);
			// If the chosen form is disabled, the first enabled form is used; if none is enabled,
			// the choice stays as it was.
			if(pForm.isEnable == false)
			{
				for(int i = 0; i < DataManager.user.player.PartyFormMax; ++i)
				{
					if(DataManager.user.player.GetPartyForm(i).isEnable)
					{
						_curPartyIdx = i;
						break;
					}
				}
			}
		}
		
		int listIdx = _listIdx[_curPartyIdx];
		// The chosen form has no grid cell, so the player's current form is used instead and saved
		// as the new default.
		if(listIdx < 0)
		{
			int usualIdx = DataManager.user.player.nowFormIdx;
			PlayerPrefs.SetInt("BattlePartyIdx" + TalrorixPlugin.PlayerPref, usualIdx);
			_curPartyIdx = usualIdx;
			
			listIdx = _listIdx[usualIdx];
		}
		
		SetFocus(listIdx);
		
		for(int i = 0; i < _partyCheckItems.Count; i++)
		{
			_partyCheckItems[i].SetCharaIcon();
		}
	}
	
	void SetFocus(int listIdx)
	{
		Vector3 target = _springPanel.target;
		// Cells are laid out left to right, so the panel is shifted left by one cell width per
		// index: index 2 with width 400 gives x = -800.
		target.x = -1.0f * listIdx * cellSizeX;
		_springPanel.target = target;
		_springPanel.enabled = true;
		
		if(_partyCheckItems.Count > 1)
		{
			bool enableLeftArrow = true;
			bool enableRightArrow = true;
			
			// The left arrow is hidden on the first cell and the right arrow on the last; with
			// more than one item, a cell cannot be both.
			if(listIdx == 0)
			{
				enableLeftArrow = false;
			}
			else if(listIdx == _partyCheckItems.Count - 1)
			{
				enableRightArrow = false;
			}
			
			for(int i = 0; i < 2; i++)
			{
				_arrowLeft[i].SetActive(enableLeftArrow);
				_arrowRight[i].SetActive(enableRightArrow);
			}
		}
	}

    //新拡張
    void SetupConquestPartySelect()
    {
        _titleLabel.text = "讨伐队确认";
        
		// A non-negative current conquest party locks the panel to that form: SetFocusConquest
		// then hides both arrows, and flicks and taps are ignored.
		_curPartyIdx = DataManager.conquest.CurrentPartyIdx();
		if (_curPartyIdx >= 0)
		{
			_txtEdit.text = "讨伐队确认";
		}
		else
		{
			if (SeqParty._targetPartyIdx >= 0)
			{
				_curPartyIdx = SeqParty._targetPartyIdx;
			}

			if (_curPartyIdx < 0)
			{
				int otherIdx = -1;
				// Prefers the first enabled form that is neither on an expedition nor holding
				// expedition members; otherwise it falls back to the first form not on an
				// expedition, and then to form 0.
				for (int i = 0; i < DataManager.user.player.PartyFormMax; ++i)
				{
					if (DataManager.conquest.GetPartyForm(i).isEnable && !DataManager.conquest.isExpeditionParty(i) && !DataManager.conquest.isExpenditionPartyMember(i))
					{
						_curPartyIdx = i;
						break;
					}
					else if (!DataManager.conquest.isExpeditionParty(i) && otherIdx < 0)
					{
						otherIdx = i;
					}
				}

				if (_curPartyIdx < 0 && otherIdx >= 0)
				{
					_curPartyIdx = otherIdx;
				}
			}
			if (_curPartyIdx < 0)
			{
				_curPartyIdx = 0;
			}
			
			if (DataManager.conquest.isExpeditionOtherField(_curPartyIdx))
			{
				_txtEdit.text = "讨伐队确认";
			}
			else
			{
				_txtEdit.text = "讨伐队编成";
			}
		}
		
		int listIdx = _listIdx[_curPartyIdx];
		// Every form gets a cell in conquest mode, so this fallback is only a safeguard; it still
		// writes the normal battle preference.
		if(listIdx < 0)
		{
			int usualIdx = DataManager.conquest.nowFormIdx;
			PlayerPrefs.SetInt("BattlePartyIdx" + TalrorixPlugin.PlayerPref, usualIdx);
			_curPartyIdx = usualIdx;
			
			listIdx = _listIdx[usualIdx];
		}
		
		SetFocusConquest(listIdx);
		
		for(int i = 0; i < _partyCheckItems.Count; i++)
		{
			_partyCheckItems[i].SetCharaIcon();
		}
	}
	
	void SetFocusConquest(int listIdx)
	{
		Vector3 target = _springPanel.target;
		target.x = -1.0f * listIdx * cellSizeX;
		_springPanel.target = target;
		_springPanel.enabled = true;

		bool enableLeftArrow = false;
        bool enableRightArrow = false;

        // Arrows stay off when there is one item or when a current conquest party is set;
        // otherwise they follow the same edge rule as SetFocus.
        if (_partyCheckItems.Count > 1 && DataManager.conquest.CurrentPartyIdx() < 0)
		{
			if(listIdx == 0)
			{
				enableRightArrow = true;
			}
			else if(listIdx == _partyCheckItems.Count - 1)
			{
				enableLeftArrow = true;
			}
			else
			{
				enableLeftArrow = true;
				enableRightArrow = true;
			}
		}
		
		for(int i = 0; i < 2; i++)
		{
			_arrowLeft[i].SetActive(enableLeftArrow);
			_arrowRight[i].SetActive(enableRightArrow);
		}
    }
	
	void TweenEventReceiver()
	{
		// Runs when _tweener finishes; after a reverse play from Dismiss, the panel is destroyed
		// rather than kept.
		if(_tweener.direction != AnimationOrTween.Direction.Forward)
		{
			gameObject.SetActive(false);
			Destroy(gameObject);
		}
	}
	
	void OnClickDecide()
	{
		_startButton.isEnabled = false;
		_backButton.isEnabled = false;
		if(_partyButton.gameObject.activeSelf)
		{
			_partyButton.isEnabled = false;
		}
		// All inputs are locked before the parent is told, so a second tap cannot send the
		// decision twice.
		_disableInput = true;
		
		SeqParty._targetPartyIdx = -1;
		
		//新拡張
		if (!_isConquestParty)
		{
			// Only normal battles remember the chosen form in PlayerPrefs; conquest selections are
			// not saved here.
			PlayerPrefs.SetInt("BattlePartyIdx" + TalrorixPlugin.PlayerPref, _curPartyIdx);
		}
		_parent.SendMessage("OnClickPartyDecide", _curPartyIdx);
	}
	
	void OnClickCancel()
	{
		_startButton.isEnabled = false;
		_backButton.isEnabled = false;
		if(_partyButton.gameObject.activeSelf)
		{
			_partyButton.isEnabled = false;
		}
		_disableInput = true;
		
		SeqParty._targetPartyIdx = -1;
		
		_parent.SendMessage("OnClickPartyCancel");
	}
	
	void OnClickParty()
	{
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		
		// Hands the focused form and mode to the party sequence, and SetupPartySelect or
		// SetupConquestPartySelect reads the index back on return.
		SeqParty._targetPartyIdx = _curPartyIdx;
        SeqParty._isConquestParty = _isConquestParty; //新拡張
		SequenceManager.ChangeSequence("Party");
	}
	
	void PartyCheck_OnFingerDragBegin(int fingerIndex, Vector2 fingerPos, Vector2 startPos)
	{
		if(_partyCheckItems.Count <= 1 || _disableInput)
		{
			_enableFlick = false;
			return;
		}
		
		RaycastHit raycastHit = UICamera.lastHit;
		// A flick may start only on the InfoPanel collider, so drags that begin on buttons or
		// elsewhere do not scroll.
		if(raycastHit.collider == null || raycastHit.collider.name != "InfoPanel")
		{
			_enableFlick = false;
			return;
		}
		
		_enableFlick = true;
		_flickStartPos = fingerPos;
	}
	
	void PartyCheck_OnFingerDragMove(int fingerIndex, Vector2 fingerPos, Vector2 delta)
	{
		if(_enableFlick == false)
		{
			return;
		}

        //新拡張
		if (_isConquestParty && DataManager.conquest.CurrentPartyIdx() >= 0)
		{
			return;
		}

		float distance = fingerPos.x - _flickStartPos.x;
		// Fires after more than 10 pixels of horizontal movement; the sign of the distance sets
		// the direction, and positive (rightward) moves to the previous cell.
		if(Mathf.Abs(distance) > 10)
		{
			FlickPartyList((int)distance);
			_enableFlick = false;
		}
	}
	
	void OnTapArrow(GameObject obj)
	{
		if(_partyCheckItems.Count <= 1 || _disableInput)
		{
			return;
		}

        //新拡張
		if (_isConquestParty && DataManager.conquest.CurrentPartyIdx() >= 0)
		{
			return;
		}
		
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		
		// The right collider moves to the next cell (-1), and any other arrow moves to the
		// previous one.
		int selectDir = 1;
		if(obj.name == "Collider_R")
		{
			selectDir = -1;
		}
		
		FlickPartyList(selectDir);
	}
	
	void FlickPartyList(int direction)
	{
		int nextListIdx = 0;
		// Moves by one list position rather than one form index, so forms without a cell are
		// skipped; a move past either end does nothing.
		int curListIdx = _listIdx[_curPartyIdx];
		
		if(direction > 0)
		{
			nextListIdx = curListIdx - 1;
		}
		else
		{
			nextListIdx = curListIdx + 1;
		}
		
		if(nextListIdx < 0 || nextListIdx >= _partyCheckItems.Count)
		{
			return;
		}
		
		// The item gives back its own form index, which keeps _curPartyIdx a form index.
		_curPartyIdx = _partyCheckItems[nextListIdx].GetPartyIdx();
		
		Vector3 target = _springPanel.target;
		target.x = -1.0f * nextListIdx * cellSizeX;
		_springPanel.target = target;
		_springPanel.enabled = true;
		
		if(_partyCheckItems.Count > 1)
		{
			bool enableLeftArrow = true;
			bool enableRightArrow = true;
			
			if(nextListIdx == 0)
			{
				enableLeftArrow = false;
			}
			else if(nextListIdx == _partyCheckItems.Count - 1)
			{
				enableRightArrow = false;
			}
			
			for(int i = 0; i < 2; i++)
			{
				_arrowLeft[i].SetActive(enableLeftArrow);
				_arrowRight[i].SetActive(enableRightArrow);
			}
		}
		
		//新拡張
		if (_limitEntry != null && !_partyCheckItems[nextListIdx].IsLimitEntryOK())
		{
			SetLimitWarning(true);
		}
		else if (_isConquestParty && DataManager.conquest.isExpeditionOtherField(_curPartyIdx))
		{
			_txtEdit.text = "讨伐队确认";
			SetConquestWarning(true, ConquestWarningType.ExpeditionParty);
		}
		else if (_isConquestParty && DataManager.conquest.isExpenditionPartyMember(_curPartyIdx))
		{
			_txtEdit.text = "讨伐队编成";
			SetConquestWarning(true, ConquestWarningType.ExpeditionMember);
		}
		else if (_isConquestParty && !DataManager.conquest.GetPartyForm(_curPartyIdx).isEnable)
		{
			_txtEdit.text = "讨伐队编成";
			SetConquestWarning(true, ConquestWarningType.EmptyParty);
			_startButton.isEnabled = false;
			_startButton.UpdateColor(false, true);
		}
		else
		{
			if (_isConquestParty)
			{
				_txtEdit.text = "讨伐队编成";
			}
			SetLimitWarning(false);
			SetConquestWarning(false, ConquestWarningType.ExpeditionParty);
		}
	}
	
	void SetLimitWarning(bool set)
	{
		if(set)
		{
			// Each warning setter shows or hides the shared warning panel and disables or
			// re-enables the start button to match.
			_panelPartyWarning.SetLimitedWarning(_limitEntry);
			_startButton.isEnabled = false;
			_startButton.UpdateColor(false, true);
		}
		else
		{
			_panelPartyWarning.Hide();
			_startButton.isEnabled = true;
			_startButton.UpdateColor(true, true);
		}
	}
	
	void SetConquestWarning(bool set, ConquestWarningType type = ConquestWarningType.ExpeditionParty)
	{
		if(set)
		{
			_panelPartyWarning.SetConquestWarning(type);
			_startButton.isEnabled = false;
			_startButton.UpdateColor(false, true);
		}
		else
		{
			_panelPartyWarning.Hide();
			_startButton.isEnabled = true;
			_startButton.UpdateColor(true, true);
		}
	}
	
	void TweenTxt()
	{
		// Each call alternates direction: at the end of a forward play, it swaps the level and
		// field displays and plays back at once; at the end of a backward play, it replays forward
		// after 2 s.
		if(_tweenText.direction == AnimationOrTween.Direction.Forward)
		{
			_curTxtIdx++;
			_curTxtIdx %= 2;
			if(_curTxtIdx == 0)
			{
				_nullLv.SetActive(true);
				_txtField.cachedGameObject.SetActive(false);
			}
			else
			{
				_nullLv.SetActive(false);
				_txtField.cachedGameObject.SetActive(true);
			}
			
			_tweenText.ResetForward(false);
			_tweenText.delay = 0.0f;
			_tweenText.Play(false);
		}
		else
		{
			_tweenText.ResetForward();
			_tweenText.delay = 2.0f;
			_tweenText.Play(true);
		}
	}
}
