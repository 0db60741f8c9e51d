/*
 * Plays a fever banner as a three-step animation. Initialize starts Fever_start, Update switches
 * to the Fever_roop loop when it ends, and FinishEffect starts Fever_end only from the loop. When
 * that ends, Update sends the stored callback message and destroys the panel.
 */
using System;
using UnityEngine;

public class PanelFeverEffect : MonoBehaviour
{
	private enum AnimState
	{
		In,
		Loop,
		Out,
		Max
	}

	public GameObject _nullNormalFever;

	public GameObject _nullGreatFever;

	public Collider _fadeBG;

	public UILabel _infoMsg;

	private PanelFeverEffect.AnimState _animState;

	private GameObject _sequenceObj;

	private string _funcName;

	private void Awake()
	{
		this._fadeBG.enabled = false;
	}

	public void Initialize(FeverType type, string msg, GameObject seqObj, string funcName)
	{
		this._sequenceObj = seqObj;
		this._funcName = funcName;
		if (type == FeverType.GreatFever)
		{
			this._nullNormalFever.SetActive(false);
			this._nullGreatFever.SetActive(true);
		}
		else
		{
			this._nullGreatFever.SetActive(false);
			this._nullNormalFever.SetActive(true);
		}
		string infoText = Localization.instance.Get("ID_MSG_ENJOY_FEVER_TIME");
		if (msg != null && msg.Length > 0)
		{
			infoText = msg;
		}
		// Literal backslash-n sequences in the message or localized text become real line breaks;
		// a null or empty message falls back to the localized text.
		this._infoMsg.text = infoText.Replace("\\n", "\n");
		this._fadeBG.enabled = true;
		base.animation.Play("Fever_start");
		this._animState = PanelFeverEffect.AnimState.In;
	}

	private void Update()
	{
		switch (this._animState)
		{
		case PanelFeverEffect.AnimState.In:
			if (!base.animation.isPlaying)
			{
				base.animation.Play("Fever_roop");
				this._animState = PanelFeverEffect.AnimState.Loop;
				SequenceManager.ShowTouchPlease(true);
			}
			break;
		case PanelFeverEffect.AnimState.Out:
			if (!base.animation.isPlaying)
			{
				if (this._sequenceObj != null && this._funcName.Length > 0)
				{
					this._sequenceObj.SendMessage(this._funcName, SendMessageOptions.DontRequireReceiver);
				}
				this._sequenceObj = null;
				this._animState = PanelFeverEffect.AnimState.Max;
				base.gameObject.SetActive(false);
				NGUITools.Destroy(base.gameObject);
			}
			break;
		}
	}

	private void FinishEffect()
	{
		// Calls during the intro or after the end are ignored, so the touch prompt shown at the
		// loop start is hidden exactly once.
		if (this._animState != PanelFeverEffect.AnimState.Loop)
		{
			return;
		}
		SequenceManager.ShowTouchPlease(false);
		base.animation.Play("Fever_end");
		this._animState = PanelFeverEffect.AnimState.Out;
	}
}
