/*
 * Runs the game's opening sequence: it waits for all user data, then either plays the intro
 * animation while downloading the tutorial bundles, or resumes the tutorial at the step the server
 * reports. Update moves a SeqState machine one check per frame through the intro drama, name
 * entry, a closing comment and a prompt that offers to skip the rest of the tutorial.
 * SelectRandom, DecideInput and OnSubmitName edit the name field, and confirmation dialogs send
 * the chosen name to the server. Accepting the skip hands control to SkippingTutorial, which sends
 * the remaining tutorial steps and quest results one request at a time, counted in _step.
 */
using UnityEngine;
using System.Collections.Generic;
using TutorialStep = TutorialManager.TutorialStep;

public class SeqIntro : MonoBehaviour
{
	public PanelTutorialDialog _tutorialDialog;
	public Animation _nullIntroEvent;
	public GameObject _nullCommonDialog;
	public GameObject _nullDLIcon;
	public GameObject _nullTxtInput;
	public UIButton _selectRandomName;
	public UIButton _decideName;
	public UIInput _inputName;
	public GameObject _btnSkipTutorial;

	private bool _skipTutorial;

	/// <summary>
	/// Update acts only on SkippingTutorial, Introduction, LoadingDramaData, NameEntry, Comment and
	/// GamePrologue. Every other value is a wait in which nothing runs per frame until a callback
	/// sets the next state.
	/// </summary>
	private enum SeqState
	{
		GameDataInitWait,
		GetTutorialFiles,
		Introduction,
		LoadingDramaData,
		NameEntry,
		Comment,
		GamePrologue,
		tutorialSkipSelect,
		Proceed,
		SkippingTutorial,
		Max,
	}

	private SeqState _state;
	private TextAsset _dramaTxt;
	/// <summary>
	/// Last name placed in the input field, restored by OnSubmitName when an empty text is
	/// submitted.
	/// </summary>
	private string _tmpName;
	private readonly string[] _randomNames = { "阿伦", "威利斯", "艾丽儿", "卡利克", "基尔", "克里夫", "幸", "西利露", "史坦", "塞多尔", "戴尔", "托利斯", "响", "佛雷得", "三春", "百合", "勇", "雷夫", "利特", "雷温" };
	/// <summary>
	/// Index into _randomNames. It also supplies the name sent by the skip path and the name
	/// restored after a name error.
	/// </summary>
	private int _randomNameIdx;
	/// <summary>
	/// Set by SelectRandom and cleared in LateUpdate, so repeated calls within one frame advance
	/// the name only once.
	/// </summary>
	private bool _selectRandom;
	/// <summary>
	/// True from StartDataDownload until CheckDownload sees no pending load requests.
	/// </summary>
	private bool _onDownload;
	/// <summary>
	/// Value of _step at which SkippingTutorial finishes, set to 40 when the player accepts the
	/// skip.
	/// </summary>
	private int _skipStep;
	/// <summary>
	/// Progress counter that moves two per stage: an even value means the next request is still to
	/// be sent, and an odd value means a request is waiting for its callback.
	/// </summary>
	private int _step;

	private void Start()
	{
		_step = 0;
		_nullDLIcon.SetActive(false);
		_btnSkipTutorial.SetActive(false);
		_nullTxtInput.SetActive(false);

		// The first name offered comes from index 15, and SelectRandom then walks 16, 17, 18, 19
		// and wraps to 0.
		_randomNameIdx = 15;
		_selectRandom = false;

		TutorialStep step = TutorialManager.GetCurrentTutorialStep();

		_dramaTxt = Resources.Load("Data/Drama/main0-Av01") as TextAsset;
		// A player already at IntroEnd gets drama section "2" and no intro animation. Everyone
		// else gets section "1", and only a fresh player keeps the animation visible.
		if (step == TutorialStep.IntroEnd)
		{
			_tutorialDialog.LoadDramaData(_dramaTxt.text, "2");
			_tutorialDialog.HidePanel();
			_nullIntroEvent.gameObject.SetActive(false);
		}
		else
		{
			_tutorialDialog.LoadDramaData(_dramaTxt.text, "1");
			_tutorialDialog.HidePanel();
			if (step == TutorialStep.UserNameEntry)
			{
				_nullIntroEvent.gameObject.SetActive(false);
			}
		}

		_state = SeqState.GameDataInitWait;

		// The progress icon stays up until updateAllData calls back, and the state stays
		// GameDataInitWait until then.
		SequenceManager.ShowProgressIcon(true);

		DataManager.accessor.updateAllData((result) =>
		{
			DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
			// The callback can arrive after this component is destroyed. Unity's overloaded ==
			// then reports null, and returning avoids touching destroyed objects.
			if (this == null)
			{
				return;
			}

			SequenceManager.ShowProgressIcon(false);
			SequenceManager.FinishTransition();
			int id;
			if (int.TryParse(DataManager.user.player.open_id, out id))
			{
				// The "#,0" format adds group separators, so an open_id of 1234567 is stored as
				// "ID:1,234,567" under the current culture. A non-numeric id stores nothing.
				string temp = "ID:" + id.ToString("#,0");
				PlayerPrefs.SetString("YourID" + TalrorixPlugin.PlayerPref, temp);
			}

			// _step resumes from the server tutorial step, two counts a step as in
			// SkippingTutorial. A resumed player therefore enters SkippingTutorial at that step's
			// case, and any case below it is not replayed.
			_step = (int)step * 2;
			// A step of zero or less means no tutorial progress, so only this branch plays the
			// intro and downloads bundles.
			if ((int)step <= 0)
			{
				// 未チュートリアル
				_nullIntroEvent.Play();
				SoundManager.GetBgmPlayer().Play("BGM_PROLOGUE");

				_state = SeqState.GetTutorialFiles;
				// The state is GetTutorialFiles until the file list returns, so the Introduction
				// check in Update cannot run before the downloads are queued.
				DataManager.accessor.getTutorialBundleFiles((DP_RESULT res, List<string> list) =>
				{
					StartDataDownload(list);
					_state = SeqState.Introduction;
				});
			}
			else
			{
				// A returning player starts the tutorial at the saved step and goes straight to
				// loading the drama.
				TutorialManager.StartTutorial(step, false);
				_state = SeqState.LoadingDramaData;
			}
		});
	}

	/// <summary>
	/// Queues each tutorial bundle for download. It switches the error mode to TutorialForceRetry
	/// and keeps the device awake, and OnDisable undoes both.
	/// </summary>
	private void StartDataDownload(List<string> files)
	{
		_onDownload = true;
		_nullDLIcon.SetActive(true);
		AssetBundleManager.Get().SetDownloadErrorHandle(AssetBundleManager.ErrorHandleMode.TutorialForceRetry);
		NativePlugin.AvoidIdleTimer(true);

		foreach (string file in files)
		{
			// A path such as "a/b/c.ext" gives dir "a/b" and bundlename "c". Each path needs a '/'
			// followed later by a '.', otherwise Substring throws ArgumentOutOfRangeException.
			int i = file.LastIndexOf('/');
			int j = file.LastIndexOf('.');
			string dir = file.Substring(0, i);
			string bundlename = file.Substring(i + 1, j - (i + 1));
			AssetBundleManager.Get().DownloadRequest(daFile.getTypeByPath(dir), "Bundle/" + dir + "", bundlename, AssetBundleManager.ePriority.Low, false);
		}
	}

	private void OnDisable()
	{
		// Restores the QueryRetry error mode and the idle timer whenever this object is disabled,
		// including after a skip or name entry.
		AssetBundleManager.Get().SetDownloadErrorHandle(AssetBundleManager.ErrorHandleMode.QueryRetry);
		NativePlugin.AvoidIdleTimer(false);
	}

	/// <summary>
	/// Hides the download icon once the asset bundle queue is empty. Update calls it only while
	/// _onDownload is set.
	/// </summary>
	private void CheckDownload()
	{
		if (_onDownload)
		{
			if (AssetBundleManager.Get().GetLoadRequestNum() == 0)
			{
				_nullDLIcon.SetActive(false);
				_onDownload = false;
			}
		}
	}


	void Update()
	{
		if (_onDownload)
		{
			CheckDownload();
		}

		switch (_state)
		{
		case SeqState.SkippingTutorial:
			SkippingTutorial();
			break;
		case SeqState.Introduction:
			// Proceed is set before the request so that the request is sent once. In Proceed,
			// Update does nothing until the callback moves the state on.
			if (_nullIntroEvent.isPlaying == false)
			{
				_state = SeqState.Proceed;
				DataManager.accessor.proceedTutorial((t0) =>
				{
					_nullIntroEvent.gameObject.SetActive(false);
					SoundManager.GetBgmPlayer().FadeOut(4f);
					TutorialManager.StartTutorial(TutorialStep.IntroDrama, false);
					_state = SeqState.LoadingDramaData;
					// Marks the intro stage as done, so a fresh player reaches 2 here, matching
					// case 2 of SkippingTutorial.
					_step += 2;
				}, (int)TutorialStep.IntroDrama);
			}
			break;

		case SeqState.LoadingDramaData:
			// The event starts only after the dialog's textures are ready. Players at IntroEnd
			// skip name entry and go to the prologue prompt.
			if (_tutorialDialog.IsTextureReady())
			{
				_tutorialDialog.StartEvent(gameObject);

				TutorialStep step = TutorialManager.GetCurrentTutorialStep();
				if (step == TutorialStep.IntroEnd)
				{
					_state = SeqState.GamePrologue;
				}
				else
				{
					_state = SeqState.NameEntry;
				}
			}
			break;

		case SeqState.NameEntry:
			// Lets the device sleep again once downloads finish, checked every frame while the
			// name is being chosen.
			if (AssetBundleManager.Get().GetLoadRequestNum() == 0)
			{
				NativePlugin.AvoidIdleTimer(false);
			}
			break;
		case SeqState.Comment:
			// When the comment dialog ends, push notifications are enabled both in PlayerPrefs and
			// in the player's option flags. The flags are then sent without blocking input.
			if (_tutorialDialog.IsEnd())
			{
				_state = SeqState.GamePrologue;
				PlayerPrefs.SetInt("PushEnable" + TalrorixPlugin.PlayerPref, 1);
				PlayerPrefs.SetInt("PushRaid" + TalrorixPlugin.PlayerPref, 1);
				PlayerPrefs.SetInt("PushRecover" + TalrorixPlugin.PlayerPref, 1);

				DataManager.user.player.SetOptionFlag(OPTION_FLAGS.USE_PUSH_NOTIFY, true);
				DataManager.user.player.SetOptionFlag(OPTION_FLAGS.NOTIFY_RAID_RESCUE, true);
				DataManager.user.player.SetOptionFlag(OPTION_FLAGS.NOTIFY_FULL_RECOVER, true);
				SequenceManager.ShowProgressIconNonBlock(true);
				DataManager.accessor.updateOptionFlag((DP_RESULT res) =>
				{
					SequenceManager.ShowProgressIconNonBlock(false);
				});
			}
			break;

		case SeqState.GamePrologue:
			// The skip prompt waits for both the dialog to end and every queued bundle to finish.
			if (_tutorialDialog.IsEnd() && AssetBundleManager.Get().GetLoadRequestNum() == 0)
			{
				// The state changes before the dialog is built, so only one dialog is created.
				_state = SeqState.tutorialSkipSelect;
				GameObject panel_obj = NGUITools.AddChild(_nullCommonDialog, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
				PanelCommonDialog panel = panel_obj.GetComponent<PanelCommonDialog>();
				panel.SetCommonDialog(
					(bool ret) =>
					{
					DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
					if (this == null)
					{
						return;
					}

					panel.Dismiss(true);
					panel = null;

					// Yes starts SkippingTutorial from the current _step, which is 4 for a fresh
					// player who went through the intro and name entry.
					if (ret)
					{
						_tutorialDialog._dialogTxt.text = Localization.instance.Get("ID_MSG_SKIP_TUTORIAL");
						_state = SeqState.SkippingTutorial;
						SequenceManager.ShowProgressIcon(true);
						_skipStep = 40;
					}
					else
					{
						// No sends the IntroEnd step and hands over to the next tutorial sequence.
						// Max leaves Update idle.
						_state = SeqState.Proceed;
						SequenceManager.ShowProgressIcon(true);
						DataManager.accessor.proceedTutorial((t2) =>
						{
							SequenceManager.FinishTransition();
							TutorialManager.StartTutorial(TutorialStep.IntroEnd, false);
							SequenceManager.ShowProgressIcon(false);
							TutorialManager.NextTutorialSequence(true);
							SeqReward.ClearNewCardList();
							_state = SeqState.Max;
						}, (int)TutorialStep.IntroEnd);
					}
					},
					PanelCommonDialog.TitleType.None,
					string.Empty,
					Localization.instance.Get("ID_MSG_END_TUTORIAL"),
					true,
					true
				);
				panel.SetOKButtonTxt(Localization.instance.Get("ID_UI_YES"));
				panel.SetCancelButtonTxt(Localization.instance.Get("ID_UI_NO"));
			}
			break;
		}
	}

	private void LateUpdate()
	{
		// Runs after all Update calls each frame and re-arms SelectRandom for the next frame.
		_selectRandom = false;
	}

	void OnClickSkipTutorial()
	{
		// Also hides the skip button so it can be pressed only once.
		_skipTutorial = true;
		_btnSkipTutorial.SetActive(false);
	}

	/// <summary>
	/// Maps named commands to actions. "ShowCommonDialog" opens the name info dialog,
	/// "ShowNameDialog" shows the input filled with the current random name, and "HidePanel" hides
	/// the tutorial panel. Other strings are ignored.
	/// </summary>
	void SequenceCommand(string cmd)
	{
		if(cmd == "ShowCommonDialog")
		{
			SetPlayerNameInfo();
		}
		else if(cmd == "ShowNameDialog")
		{
			_nullTxtInput.SetActive(true);
			_inputName.text = _randomNames[_randomNameIdx];
			_tmpName = _inputName.text;
		}
		else if(cmd == "HidePanel")
		{
			_tutorialDialog.HidePanel();
		}
	}

	void SelectRandom()
	{
		if(_selectRandom)
		{
			return;
		}
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		_selectRandom = true;
		_randomNameIdx++;
		// The modulo keeps the index within the 20 names, so 19 becomes 0.
		_randomNameIdx %= _randomNames.Length;
		_inputName.text = _randomNames[_randomNameIdx];
		_tmpName = _inputName.text;
	}

	void DecideInput()
	{
		SoundManager.GetSePlayer().PlaySE("SE_FIX");
		// Both buttons stay disabled until a dialog callback re-enables them, either on error or
		// on a cancelled confirmation.
		_selectRandomName.isEnabled = false;
		_decideName.isEnabled = false;
		if(isValidName(_inputName.text))
		{
			SetPlayerName(_inputName.text);
		}
		else
		{
			SetNameErrorDialog();
		}
	}

	/// <summary>
	/// Removes half-width and full-width spaces, then rejects '&amp;', '?' or '@' and requires 1 to
	/// 6 remaining characters. " ab " becomes "ab" and passes. A name of only spaces fails.
	/// </summary>
	bool isValidName(string name)
	{
		string temp = name.Replace(" ", string.Empty);
		temp = temp.Replace("　", string.Empty);
		if(temp.Contains("&") || temp.Contains("?") || temp.Contains("@"))
		{
			return false;
		}
		return temp.Length > 0 && temp.Length <= 6;
	}

	void SetPlayerName(string input)
	{
		string test = input.Replace(" ", string.Empty);
		test = test.Replace("　", string.Empty);
		// The length limit here counts the unstripped input, so "ab cd e" passes isValidName with
		// 5 characters but fails here with 7 and shows the error dialog.
		bool validName = test.Length > 0 && input.Length <= 6;
		if(validName)
		{
			// Proceed stops the NameEntry per-frame check while the confirmation dialog is open.
			_state = SeqState.Proceed;
			GameObject panel_obj = NGUITools.AddChild(_nullCommonDialog, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
			PanelCommonDialog panel = panel_obj.GetComponent<PanelCommonDialog>();
			string descTxt = StrFormat.Replace(Localization.instance.Get("ID_UI_USER_NAME"), input);
			panel.SetCommonDialog(
				(bool ret) =>
				{
				DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
				if (this == null)
				{
					return;
				}

				panel.Dismiss(true);
				panel = null;
				if (ret)
				{
					SoundManager.GetSePlayer().PlaySE("SE_FIX");
					_nullDLIcon.SetActive(false);
					SequenceManager.ShowProgressIcon(true);
					DataManager.accessor.proceedTutorialWithName((t1) =>
					{
						SequenceManager.ShowProgressIcon(false);
						// Only a successful reply advances. It moves _step by 2, cancels any
						// remaining bundle downloads, restores normal retry and the idle timer,
						// and resumes the tutorial event in the Comment state.
						if (t1 == DP_RESULT.eOK)
						{
							_state = SeqState.Comment;
							_step += 2;
							if (AssetBundleManager.Get().GetLoadRequestNum() > 0)
							{
								AssetBundleManager.Get().CancelRequestAll();
							}
							AssetBundleManager.Get().SetDownloadErrorHandle(AssetBundleManager.ErrorHandleMode.QueryRetry);
							NativePlugin.AvoidIdleTimer(false);
							_nullTxtInput.SetActive(false);
							_tutorialDialog.SetPlayerName();

							_tutorialDialog.ResumeTutorialEvent();
						}
						else
						{
							// A failed reply shows the error dialog, whose callback re-enables the
							// name buttons.
							SetNameErrorDialog();
						}
					}, (int)TutorialStep.UserNameEntry, input, input);
				}
				else
				{
					SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
					_selectRandomName.isEnabled = true;
					_decideName.isEnabled = true;
					// Cancelling returns to NameEntry with the buttons active, keeping the typed
					// name.
					_state = SeqState.NameEntry;

				}
				},
				PanelCommonDialog.TitleType.None,
				string.Empty,
				descTxt,
				true,
				true
			);
			panel.SetOKButtonTxt(Localization.instance.Get("ID_UI_YES"));
			panel.SetCancelButtonTxt(Localization.instance.Get("ID_UI_NO"));
		}
		else
		{
			SetNameErrorDialog();
		}
	}

	/// <summary>
	/// The error dialog's OK replaces whatever was typed with the current random name before
	/// re-enabling input.
	/// </summary>
	void SetNameErrorDialog()
	{
		GameObject panel_obj = NGUITools.AddChild(_nullCommonDialog, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
		PanelCommonDialog panel = panel_obj.GetComponent<PanelCommonDialog>();
		string descTxt = Localization.instance.Get("ID_MSG_NAME_ERROR");
		panel.SetCommonDialog(
			(bool ret) =>
			{
			DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
			if (this == null)
			{
				return;
			}

			SoundManager.GetSePlayer().PlaySE("SE_FIX");
			panel.Dismiss(true);
			panel = null;
			_inputName.text = _randomNames[_randomNameIdx];
			_tmpName = _inputName.text;
			_selectRandomName.isEnabled = true;
			_decideName.isEnabled = true;
			},
			PanelCommonDialog.TitleType.None,
			string.Empty,
			descTxt,
			true,
			false
		);
		panel.SetOKButtonTxt(Localization.instance.Get("ID_UI_OK"));
	}

	/// <summary>
	/// Explains the name rule. Its OK resumes the paused tutorial event, which continues the drama.
	/// </summary>
	void SetPlayerNameInfo()
	{
		GameObject panel_obj = NGUITools.AddChild(_nullCommonDialog, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
		PanelCommonDialog panel = panel_obj.GetComponent<PanelCommonDialog>();
		string descTxt = Localization.instance.Get("ID_DESC_USER_NAME");
		panel.SetCommonDialog(
			(bool ret) =>
			{
			DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
			if (this == null)
			{
				return;
			}

			SoundManager.GetSePlayer().PlaySE("SE_FIX");
			panel.Dismiss(true);
			panel = null;
			_tutorialDialog.ResumeTutorialEvent();
			},
			PanelCommonDialog.TitleType.TextOnly,
			Localization.instance.Get("ID_DESC_ABOUT_USER_NAME"),
			descTxt,
			true,
			false
		);
		panel.SetOKButtonTxt(Localization.instance.Get("ID_UI_OK"));
	}

	void OnSubmitName(string inputTxt)
	{
		// An empty submission puts the last accepted name back instead of leaving the field blank.
		if (string.IsNullOrEmpty(inputTxt))
		{
			_inputName.text = _tmpName;
		}
		else
		{
			_inputName.text = inputTxt;
			_tmpName = inputTxt;
		}
	}

	/// <summary>
	/// Called every frame in the SkippingTutorial state. An even _step sends one request and moves
	/// to odd, so later frames match no case. The callback moves to the next even value, and the
	/// next step is sent on the following frame. From a fresh skip, _step goes 4, 5, 6, and so on
	/// until case 38 sends its request (39) and its callback reaches 40.
	/// </summary>
	void SkippingTutorial()
	{
		switch(_step)
		{
		case 0:
			// 導入
			DataManager.accessor.proceedTutorial( (t0)=>
			{
				_step++;
			}, (int)TutorialStep.IntroDrama);
			_step++;
			break;
		case 2:
			// 名前決める
			string playerName = _randomNames[_randomNameIdx];
			DataManager.accessor.proceedTutorialWithName( (t1)=>
			{
				_step++;
			}, (int)TutorialStep.UserNameEntry, playerName, playerName);
			_step++;
			break;
		case 4:
			DataManager.accessor.proceedTutorial( (t2)=>
			{
				_step++;
				if(_step == _skipStep)
				{
					TutorialManager.StartTutorial(TutorialStep.IntroEnd, false);
					SequenceManager.ShowProgressIcon(false);
					TutorialManager.NextTutorialSequence(true);
					SeqReward.ClearNewCardList();
					_state = SeqState.Max;
				}
			}, (int)TutorialStep.IntroEnd);
			_step++;
			break;
		case 6:
			// チュートリアル１バトル
			DataManager.accessor.questEntry( (t3)=>
			{
				// The quest is entered locally before the battle result is reported as a win, and
				// _step moves on only after the result callback.
				DataManager.quest.enterQuest(210001);
				DataManager.accessor.battleResult((r3, e3)=>
				{
					_step++;
				}, 
				BattleResult.WIN, BattleManager.dummyMissionResult(), 0);
			}, QuestType.Main, 210001, -1, 0);
			_step++;
			break;
		case 8:
			DataManager.accessor.questEntry( (t4)=>
			{
				DataManager.quest.enterQuest(210001);
				DataManager.accessor.battleResult((r4, e4)=>
				{
					_step++;
					if(_step == _skipStep)
					{
						TutorialManager.StartTutorial(TutorialStep.TutorialQuest_2, false);
						SequenceManager.ShowProgressIcon(false);
						TutorialManager.NextTutorialSequence(true);
						SeqReward.ClearNewCardList();
						_state = SeqState.Max;
					}
				}, 
				BattleResult.WIN, BattleManager.dummyMissionResult(), 0);
			}, QuestType.Main, 210001, -1, 0);
			_step++;
			break;
		case 10:
			DataManager.accessor.proceedTutorial( (t5)=>
			{
				_step++;
			}, (int)TutorialStep.SelectRouteQuest);
			_step++;
			break;
		case 12:
			// チュートリアル２バトル
			DataManager.accessor.questEntry( (t6)=>
			{
				DataManager.quest.enterQuest(210002);
				DataManager.accessor.battleResult((r6, e6)=>
				{
					_step++;
				}, 
				BattleResult.WIN, BattleManager.dummyMissionResult(), 0);
			}, QuestType.Main, 210002, -1, 0);
			_step++;
			break;
		case 14:
			DataManager.accessor.proceedTutorial( (t7)=>
			{
				_step++;
			}, (int)TutorialStep.TownEvent_IntroToMainQuest);
			_step++;
			break;
		case 16:
			// チュートリアル３バトル
			DataManager.accessor.questEntry( (t8)=>
			{
				DataManager.quest.enterQuest(210101);
				DataManager.accessor.battleResult((r8, e8)=>
				{
					_step++;
				}, 
				BattleResult.WIN, BattleManager.dummyMissionResult(), 0);
			}, QuestType.Main, 210101, -1, 0);
			_step++;
			break;
		case 18:
			DataManager.accessor.proceedTutorial( (t9)=>
			{
				_step++;
			}, (int)TutorialStep.TownEvent_ChapterInfo);
			_step++;
			break;
		case 20:
			DataManager.accessor.questEntry( (t10)=>
			{
				DataManager.quest.enterQuest(210101);
				DataManager.accessor.battleResult((r10, e10)=>
				{
					_step++;
				}, 
				BattleResult.WIN, BattleManager.dummyMissionResult(), 0);
			}, QuestType.Main, 210101, -1, 0);
			_step++;
			break;
		case 22:
			DataManager.accessor.proceedTutorial( (t11)=>
			{
				_step++;
			}, (int)TutorialStep.TownEvent_DirectToBar);
			_step++;
			break;
		case 24:
			DataManager.accessor.proceedTutorial( (t12)=>
			{
				_step++;
				if(_step == _skipStep)
				{
					TutorialManager.StartTutorial(TutorialStep.FortuneTellerComment, false);
					SequenceManager.ShowProgressIcon(false);
					TutorialManager.NextTutorialSequence(true);
					SeqReward.ClearNewCardList();
					_state = SeqState.Max;
				}
			}, (int)TutorialStep.FortuneTellerComment);
			_step++;
			break;
		case 26:
			DataManager.accessor.questEntry( (t13)=>
			{
				DataManager.quest.enterQuest(210102);
				DataManager.accessor.battleResult((r10, e10)=>
				{
					_step++;
				}, 
				BattleResult.WIN, BattleManager.dummyMissionResult(), 0);
			}, QuestType.Main, 210102, -1, 0);
			_step++;
			break;
		case 28:
			DataManager.accessor.proceedTutorial( (t14)=>
			{
				_step++;
			}, (int)TutorialStep.TownEvnet_PartyInfo);
			_step++;
			break;
		case 30:
			DataManager.accessor.questEntry( (t15)=>
			{
				DataManager.quest.enterQuest(210102);
				DataManager.accessor.battleResult((r15, e15)=>
				{
					_step++;
				}, 
				BattleResult.WIN, BattleManager.dummyMissionResult(), 0);
			}, QuestType.Main, 210102, -1, 0);
			_step++;
			break;
		case 32:
			DataManager.accessor.proceedTutorial( (t16)=>
			{
				_step++;
			}, (int)TutorialStep.TownEvent_HelperActive);
			_step++;
			break;
		case 34:
			// サブクエスト1
			DataManager.accessor.questEntry( (t17)=>
			{
				DataManager.quest.enterQuest(215000);
				DataManager.accessor.battleResult((r17, e17)=>
				{
					_step++;
				}, 
				BattleResult.WIN, BattleManager.dummyMissionResult(), 0);
			}, QuestType.Sub, 215000, -1, 0);
			_step++;
			break;
		case 36:
			// サブクエスト2
			DataManager.accessor.questEntry( (t18)=>
			{
				DataManager.quest.enterQuest(215000);
				DataManager.accessor.battleResult((r18, e18)=>
				{
					_step++;
				}, 
				BattleResult.WIN, BattleManager.dummyMissionResult(), 0);
			}, QuestType.Sub, 215000, -1, 0);
			_step++;
			break;
		case 38:
			DataManager.accessor.proceedTutorial( (t19)=>
			{
				_step++;
				// With _skipStep at 40, this is the check that matches. It hides the progress
				// icon, starts the DirectToPresent step and sets Max so Update stops calling
				// SkippingTutorial.
				if(_step == _skipStep)
				{
					SequenceManager.ShowProgressIcon(false);
					TutorialManager.StartTutorial(TutorialStep.DirectToPresent, true);
					_state = SeqState.Max;
				}
			}, (int)TutorialStep.IntroduceCompose);
			_step++;
			break;
		}
	}

}
