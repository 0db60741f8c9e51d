/*
 * Shows a sliding panel of sub-characters for a switch. InitSideCharacters stores the switch
 * target and rebuilds one grid item per sub-character. In the BringIn state, Update plays the
 * tween forward. Selecting a character or closing plays it back and marks Dismiss, so the next
 * tween event hides the panel.
 */
using UnityEngine;
using System.Collections.Generic;

public class PanelSideCharacter : MonoBehaviour
{
	public TweenPosition _tweenPanel;
	public UIGrid _uiGrid;

	public enum PanelState
	{
		PanelIn,
		PanelOut,
		BringIn,
		Dismiss,
		Max
	}

	private PanelState _state;

	private List<SideCharaItem> _sideCharaItems = new List<SideCharaItem>();
	private CharaBehavior _switchTarget;

	/// <summary>
	/// 初期化
	/// </summary>
	void Awake()
	{
		_state = PanelState.Max;
		_switchTarget = null;
		_tweenPanel.gameObject.SetActive(false);
	}

	public PanelState GetState()
	{
		return _state;
	}

	void Update()
	{
		switch( _state )
		{
		// BringIn is the only state Update acts on, and BringPanelIn moves it to PanelIn, so the
		// tween starts once.
		case PanelState.BringIn:	BringPanelIn();		break;
		}
	}

	/// <summary>
	/// サブキャラ情報をセット
	/// </summary>
	public void InitSideCharacters( List<CharaBehavior> subChara, CharaBehavior switchTarget )
	{
		_switchTarget = switchTarget;

		_tweenPanel.gameObject.SetActive(true);

		// 古いアイテムを壊す
		foreach( SideCharaItem item in _sideCharaItems )
		{
			// Old items are removed at once, so Reposition below arranges only the new children.
			DestroyImmediate( item.gameObject );
		}
		_sideCharaItems.Clear();

		// リストを作る
		int num = subChara.Count;
		for( int i=0; i < num; i++ )
		{
			GameObject obj = NGUITools.AddChild( _uiGrid.gameObject, Resources.Load("2D/Prefab/Battle/ReserveChara03") as GameObject ); 
			// The index suffix gives each item a distinct name.
			obj.name = obj.name + "_" + i.ToString();

			SideCharaItem item = obj.GetComponent<SideCharaItem>();
			_sideCharaItems.Add( item );
			item.SetSideCharacter( this, subChara[i] );
		}

		// 配置設定
		_uiGrid.Reposition();
	}

	/// <summary>
	/// サブキャラクター選択
	/// </summary>
	public void SelectCharacter( CharaBehavior chara )
	{
		Dismiss();
		// Asks PlayerManager to switch _switchTarget for the chosen character.
		PlayerManager.Get().RequestSwitch( _switchTarget, chara );
		SoundManager.GetSePlayer().PlaySE("SE_FIX");		// 決定SE再生
	}

	/// <summary>
	/// 閉じるボタン用。
	/// </summary>
	public void OnClickClose()
	{
		Dismiss();
		SoundManager.GetSePlayer().PlaySE("SE_CANCEL");		// キャンセルSE再生
	}

	/// <summary>
	/// 表示開始
	/// </summary>
	public void BringPanelIn()
	{
		_tweenPanel.Play( true );
		_state = PanelState.PanelIn;
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");		// 開くSE再生
	}

	/// <summary>
	/// 閉じる
	/// </summary>
	public void Dismiss()
	{
		_tweenPanel.Play( false );
		_state = PanelState.Dismiss;
	}

	private void TweenEventReceiver()
	{
		// Only a tween event after Dismiss hides the panel; events after the forward tween leave
		// it visible.
		if( _state == PanelState.Dismiss )
		{
			_state = PanelState.PanelOut;
			_tweenPanel.gameObject.SetActive(false);
		}
	}
}
