/*
 * Runs the defeat screen and the continue flow. SetResult stores the run's revival item and stone
 * counts and the raid-boss settings, then starts a coroutine that shows the lose plate and, two
 * seconds later, the continue dialog. Dialog buttons call ContinueGame, QuitGame or CoinShop by
 * name with the pressed button's label, and each handler moves _state or opens the next dialog. A
 * revive request goes to the server, and its callback settles the state. The caller polls IsGiveUp
 * and IsContinue to learn the final outcome.
 */
using UnityEngine;
using System.Collections;

public class PanelResultLose : MonoBehaviour {
	public GameObject _nullLosePlate;
	public GameObject _nullContinuePanel;

	private enum ContinueState {
		None,

		SelectContinue,

		ConfirmQuit,

		SelectShop,
		
		BattleGiveUp,

		BattleContinue,
		
		Max,
	};
	/// <summary>
	/// Starts at Max in Awake. IsGiveUp and IsContinue read BattleGiveUp and BattleContinue; the
	/// other values only track which dialog is showing.
	/// </summary>
	private ContinueState _state;

	private PanelCommonDialog _commonDialog;
	/// <summary>
	/// One dialog shared by the quit confirmation and the not-enough-stones prompt, created lazily
	/// by whichever is needed first.
	/// </summary>
	private PanelCommonDialog _checkDialog;
	private PanelCoinShop _panelCoinShop;

	private bool _overLine;
	private int _numStone;
	private int _numRevival;
	/// <summary>
	/// Chosen in InitContinueSelect: revival items take priority over stones. ContinueGame reads it
	/// for its zero-stone check and sends it with the revive request.
	/// </summary>
	private ITEMUSE_TYPE _continueMode;
	private	bool	_bCanContinue	= true;

	private bool _bRaidBoss;
	private float _fAddRaidBossTime;

	void Awake()
	{
		_nullLosePlate.SetActive( false );
		_nullContinuePanel.SetActive( false );

		_numStone = 0;
		_numRevival = 0;
		_continueMode = ITEMUSE_TYPE.USE_STONE;

		_state = ContinueState.Max;
		_commonDialog = null;
		_checkDialog = null;

		_bRaidBoss = false;
		_fAddRaidBossTime = 0.0f;

		_bCanContinue	= true;
	}

	public void SetResult(bool overLine, int numRevival, int numStone, bool bRaidBoss, float addTime, bool bCanContinue)
	{
		// The coroutine runs synchronously only up to its first yield, which just shows the plate.
		// The fields assigned below are therefore already set when InitContinueSelect reads them
		// two seconds later.
		StartCoroutine( AnimatePanel() );

		_overLine = overLine;
		_numRevival = numRevival;
		_numStone = numStone;

		_bRaidBoss = bRaidBoss;
		_fAddRaidBossTime = addTime;


		_bCanContinue	= bCanContinue;
	}

	/// <summary>
	/// Receives the label of the pressed button and matches it against the localized strings, so
	/// the branches depend on the button text InitContinueSelect assigned. The check for a run that
	/// cannot continue comes first because that dialog's button is also labelled OK, like the
	/// tutorial's.
	/// </summary>
	private void ContinueGame(string buttnName)
	{
		bool isTutorial = SequenceManager.IsTutorial();

		if(!_bCanContinue && buttnName == Localization.instance.Get("ID_UI_OK"))
		{
			_commonDialog.Dismiss();
			_state = ContinueState.BattleGiveUp;
			SoundManager.GetSePlayer().PlaySE( "SE_TOUCH" );
		}
		else if(!isTutorial && buttnName == Localization.instance.Get("ID_UI_THE_RESURRECTION"))
		{
			// With stones selected and none owned, the player is sent to the shop prompt and no
			// request is made.
			if( _continueMode == ITEMUSE_TYPE.USE_STONE
				&& _numStone == 0 )
			{
				_commonDialog.Dismiss();
				InitShopSelect();
			}
			else
			{
				int questId = -1;
				int raidId = -1;

				// A raid sends its boss id and a quest sends the last played quest id; whichever
				// does not apply stays -1.
				if( ! _bRaidBoss
				 && DataManager.quest != null
				 && DataManager.quest.lastPlayedQuest != null )
				{
					questId = DataManager.quest.lastPlayedQuest.quest_id;
				}
				if( _bRaidBoss
				 && DataManager.raid != null )
				{
					raidId = DataManager.raid.execCurrent.boss_id;
				}

				SequenceManager.ShowProgressIcon(true);

				DataManager.accessor.battleContinue
				(
					delegate(DP_RESULT result)
					{
						// Unity's overloaded equality makes this true if the panel was destroyed
						// while the request was pending.
						DebugUtils.Assert( this != null, Localization.instance.Get("ID_DEBUG_LABMDA") );
						if(this == null)
						{
							return;
						}

						switch(result)
						{
						case DP_RESULT.OK:
							_commonDialog.Dismiss();
							_state = ContinueState.BattleContinue;
							break;
						case DP_RESULT.ERR_ITEM_LACK:
						case DP_RESULT.ERR_STONE_NOT_ENOUGH:
							// A lack of items zeroes the revival count, so the next
							// InitContinueSelect, after the shop closes, falls back to stones.
							if(result == DP_RESULT.ERR_ITEM_LACK)
							{
								_numRevival = 0;
							}
							InitShopSelect();
							break;
						default:
							_commonDialog.Dismiss();
							_state = ContinueState.BattleGiveUp;
							break;
						}

						SequenceManager.ShowProgressIcon(false);
					},
					questId,
					raidId,
					_continueMode
				);
			}

			SoundManager.GetSePlayer().PlaySE( "SE_FIX" );
		}
		else if(isTutorial && buttnName == Localization.instance.Get("ID_UI_OK"))
		{
			_commonDialog.Dismiss();
			_state = ContinueState.BattleContinue;

			SoundManager.GetSePlayer().PlaySE( "SE_FIX" );
		}
		else
		{
			// Any other label, such as give-up or cancel, asks for confirmation before giving up.
			_commonDialog.Dismiss();

			InitQuitConfirm();

			SoundManager.GetSePlayer().PlaySE( "SE_TOUCH" );
		}
	}

	/// <summary>
	/// Yes ends the battle; any other button returns to the continue choice.
	/// </summary>
	private void QuitGame(string buttnName)
	{
		if(buttnName == Localization.instance.Get("ID_UI_YES"))
		{
			_checkDialog.Dismiss();

			_state = ContinueState.BattleGiveUp;

			SoundManager.GetSePlayer().PlaySE( "SE_TOUCH" );
		}
		else
		{
			_checkDialog.Dismiss();

			InitContinueSelect();

			SoundManager.GetSePlayer().PlaySE( "SE_CANCEL" );
		}
	}

	private void OnCoinShopClose()
	{
		// Re-reads the stone count after purchases, so the rebuilt continue dialog shows the new
		// total.
		_numStone = DataManager.user.player.soulStone;
		InitContinueSelect();
	}

	private void CoinShop(string buttnName)
	{
		if(buttnName == Localization.instance.Get("ID_UI_YES"))
		{
			_checkDialog.Dismiss();

			if(_panelCoinShop == null)
			{
				// The shop is created once under the continue panel and reused on later visits.
				GameObject nullCoinShop = NGUITools.AddChild(_nullContinuePanel, Resources.Load("2D/Prefab/Shop/Null_CoinShop") as GameObject);
				_panelCoinShop = nullCoinShop.GetComponent<PanelCoinShop>();
			}

			// Calls OnCoinShopClose by name on this object when the shop closes.
			_panelCoinShop.setCloseCallback(gameObject, "OnCoinShopClose");

			_panelCoinShop.BringIn();
			
			SoundManager.GetSePlayer().PlaySE( "SE_TOUCH" );
		}
		else
		{
			_checkDialog.Dismiss();

			InitContinueSelect();

			SoundManager.GetSePlayer().PlaySE( "SE_CANCEL" );
		}
	}

	public bool IsGiveUp()
	{
		return (_state == ContinueState.BattleGiveUp);
	}

	public bool IsContinue()
	{
		return (_state == ContinueState.BattleContinue);
	}

	private void InitContinueSelect()
	{
		if(_commonDialog == null)
		{
			GameObject nullLoseDialog = NGUITools.AddChild(_nullContinuePanel, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
			_commonDialog = nullLoseDialog.GetComponent<PanelCommonDialog>();
		}

		// The title reflects how the run was lost, taken from the overLine flag passed to
		// SetResult.
		string rewardDesc = _overLine ? Localization.instance.Get("ID_UI_HAS_FALLEN") : Localization.instance.Get("ID_UI_WENT_ANNIHILATION");
		string loseMSG = "";

		if(SequenceManager.IsTutorial())
		{
			// The tutorial and cannot-continue dialogs show only an OK button (final flag false).
			// ContinueGame maps OK to continuing in the tutorial and to giving up otherwise.
			_commonDialog.SetCommonDialog(gameObject, "ContinueGame", PanelCommonDialog.TitleType.TextOnly,
			                              rewardDesc, "もう一度プレイ",
			                              true, false);
			_commonDialog.SetOKButtonTxt(Localization.instance.Get("ID_UI_OK"));

			_state = ContinueState.SelectContinue;
		}
		else if( ! _bCanContinue)
		{
			loseMSG	= Localization.instance.Get("ID_MSG_QUEST_NOT_CONTINUE_STR_PARTY");
			_commonDialog.SetCommonDialog(gameObject, "ContinueGame", PanelCommonDialog.TitleType.TextOnly,
			                              rewardDesc, loseMSG,
			                              true, false);
			_commonDialog.SetOKButtonTxt(Localization.instance.Get("ID_UI_OK"));

			_state = ContinueState.SelectContinue;
		}
		else
		{
			if(_numRevival > 0)
			{
				// Each message lists the count of whichever resource will be spent, for example
				// the revival item count when any are held.
				loseMSG = Localization.instance.Get("ID_MSG_REVIVAL_USE_HP_FULL") + AddContinueBonus() +
					StrFormat.Replace( Localization.instance.Get("ID_DESC_ITEM_COUNT2"), new string[]{_numRevival.ToString()} );
				_continueMode = ITEMUSE_TYPE.USE_ITEM;
			}
			else	// stone
			{
				loseMSG = Localization.instance.Get("ID_MSG_STONE_USE_HP_FULL") + AddContinueBonus() +
					StrFormat.Replace( Localization.instance.Get("ID_DESC_ITEM_COUNT2"), new string[]{_numStone.ToString()} );
				_continueMode = ITEMUSE_TYPE.USE_STONE;
			}

			_commonDialog.SetCommonDialog(gameObject, "ContinueGame", PanelCommonDialog.TitleType.TextOnly,
			                              rewardDesc, loseMSG,
			                              true, true);
			_commonDialog.SetOKButtonTxt(Localization.instance.Get("ID_UI_THE_RESURRECTION"));
			_commonDialog.SetCancelButtonTxt(Localization.instance.Get("ID_UI_GIVEUP"));

			_state = ContinueState.SelectContinue;
		}
	}

	private string AddContinueBonus()
	{
		string str = Localization.instance.Get("ID_MSG_REVIVAL_AMOUNT_GET_MANA");
		
		// The extra seconds are appended only for a raid boss with a positive time bonus.
		if(_bRaidBoss && _fAddRaidBossTime > 0.0f)
		{
			str += string.Format(Localization.instance.Get("ID_MSG_SUBDUE_ADD_SECONDS"), _fAddRaidBossTime);
		}

		return str;
	}

	private void InitQuitConfirm()
	{
		if(_checkDialog == null)
		{
			GameObject nullLoseQuit = NGUITools.AddChild(_nullContinuePanel, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
			_checkDialog = nullLoseQuit.GetComponent<PanelCommonDialog>();
		}

		string quitTitle = Localization.instance.Get("ID_MSG_BATTLE_QUIT_TITLE");
		string quitMSG = Localization.instance.Get("ID_MSG_BATTLE_QUIT");

		_checkDialog.SetCommonDialog(gameObject, "QuitGame", PanelCommonDialog.TitleType.TextOnly,
			quitTitle, quitMSG,
			true, true);
		_checkDialog.SetOKButtonTxt(Localization.instance.Get("ID_UI_YES"));
		_checkDialog.SetCancelButtonTxt(Localization.instance.Get("ID_UI_NO"));

		_state = ContinueState.ConfirmQuit;
	}

	private void InitShopSelect()
	{
		if(_checkDialog == null)
		{
			GameObject nullLoseShop = NGUITools.AddChild(_nullContinuePanel, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
			_checkDialog = nullLoseShop.GetComponent<PanelCommonDialog>();
		}

		string shopTitle = Localization.instance.Get("ID_MSG_STONESOUL_LACK");

		// When purchasing is enabled, a yes/no dialog routes to CoinShop. Otherwise a single OK
		// button gives up the battle, because there is no way to get stones.
		if(DataManager.gameinfo.settings.purchase) {
			string shopMSG = Localization.instance.Get("ID_MSG_WANNA_BUY_SOULSTONE");
			
			_checkDialog.SetCommonDialog(gameObject, "CoinShop", PanelCommonDialog.TitleType.TextOnly,
				shopTitle, shopMSG,	true, true);
			_checkDialog.SetOKButtonTxt(Localization.instance.Get("ID_UI_YES"));
			_checkDialog.SetCancelButtonTxt(Localization.instance.Get("ID_UI_NO"));

			_state = ContinueState.SelectShop;
		} else {
			string shopMSG = Localization.instance.Get("ID_DESC_NOT_BE_RESURRECT");
			_checkDialog.SetOKButtonTxt(Localization.instance.Get("ID_UI_OK"));
			
			_checkDialog.SetCommonDialog(
				delegate(bool res) {
					DebugUtils.Assert( this != null, Localization.instance.Get("ID_DEBUG_LABMDA") );
					if(this == null)
					{
						return;
					}
                    _checkDialog.Dismiss();
                    _state = ContinueState.BattleGiveUp;
				},
				PanelCommonDialog.TitleType.TextOnly,
			    shopTitle, shopMSG,	true, false);
		}
	}

	private IEnumerator AnimatePanel()
	{
		_nullLosePlate.SetActive(true);

		// Leaves the lose plate on its own for two seconds before the continue choice appears.
		yield return new WaitForSeconds(2.0f);

		_nullContinuePanel.SetActive(true);
		InitContinueSelect();
		
		yield return null;
	}
}
