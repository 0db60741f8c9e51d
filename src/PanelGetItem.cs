using UnityEngine;

/// <summary>
/// Drives a one-item "got item" popup: InitEffect prepares it hidden, SetEffect shows it and plays
/// its animation, and Tap and Update move a small state machine until IsEffectEnd reports Done.
/// </summary>
public class PanelGetItem : MonoBehaviour
{
    public UISprite _itemTex;

    public UILabel[] _txtItemName;

    public BoxCollider _collider;

    GameObject _itemInfo;

    private string _msg;

    private float _counter;

    /// <summary>
    /// Starts at Max, which is not Playing, so Update stays idle until SetEffect runs.
    /// </summary>
    private PanelGetItem.EffectState _state;

    private bool _showFirstMsg;

    private void Awake()
    {
        this._itemInfo = null;
        this._msg = string.Empty;
        this._counter = 0f;
        this._showFirstMsg = false;
        this._itemTex.enabled = false;
        this._txtItemName[0].text = string.Empty;
        this._txtItemName[1].text = string.Empty;
        this._state = PanelGetItem.EffectState.Max;
    }

    /// <summary>
    /// Only while Playing, accumulates elapsed time and, once the object's animation stops, moves
    /// on to the first-time description or straight to waiting for a tap.
    /// </summary>
    private void Update()
    {
        if (this._state != PanelGetItem.EffectState.Playing)
        {
            return;
        }
        this._counter += Time.deltaTime;
        if (!base.gameObject.animation.isPlaying)
        {
            if (this._showFirstMsg)
            {
                this._state = PanelGetItem.EffectState.FirstMsg;
                this._showFirstMsg = false;
                this.SetFistMsg();
            }
            else
            {
                this._state = PanelGetItem.EffectState.TapWait;
            }
        }
    }

    /// <summary>
    /// Label text is the item name plus " x " and the count, so a name "Potion" with val 3 shows
    /// "Potion x 3" on every label.
    /// </summary>
    public void InitEffect(ItemDetail item, string msg)
    {
        string iconName = string.Empty;
        string itemName = string.Empty;
        ItemTreasureBox.GetIconName(item, out iconName, out itemName);
        itemName = itemName + " x " + item.val;
        for (int i = 0; i < this._txtItemName.Length; i++)
        {
            this._txtItemName[i].text = itemName;
        }
        this._itemTex.enabled = false;
        // With an empty icon name the sprite stays disabled rather than showing a stale image.
        if (iconName.Length > 0)
        {
            this._itemTex.spriteName = iconName;
            this._itemTex.enabled = true;
			this._itemTex.MakePixelPerfect();
        }
        this._msg = string.Empty;
        // The info panel is created as a sibling under this object's parent, only for a non-empty
        // message, and stays inactive until SetEffect.
        if (msg != null && msg.Length > 0)
        {
            Transform parent = base.transform.parent;
            this._itemInfo = NGUITools.AddChild(parent.gameObject, Resources.Load("2D/Prefab/Map/Panel_GetItem_Info") as GameObject);
            Vector3 localPosition = this._itemInfo.transform.localPosition;
            localPosition.z = -1f;
            this._itemInfo.transform.localPosition = localPosition;
            this._msg = msg;
            this._itemInfo.SetActive(false);
        }
        // The panel itself stays hidden until SetEffect, so InitEffect must be called first.
        base.gameObject.SetActive(false);
        // The one-time description is queued only for item type with id 3 while the client flag is
        // not yet set.
        if (item.type == TreasureKind.item && item.id == 3 && !DataManager.user.player.CheckClientFlag(USER_FLAGS.READ_REVIVAL_ITEM))
        {
            this._showFirstMsg = true;
        }
        else
        {
            this._showFirstMsg = false;
        }
        this._state = PanelGetItem.EffectState.StandBy;
        this._counter = 0f;
    }

    /// <summary>
    /// Fills the info label with the stored message, then enters Playing with a zero counter so Tap
    /// ignores input for the first 0.2 seconds.
    /// </summary>
    public void SetEffect()
    {
        base.gameObject.SetActive(true);
        if (this._itemInfo != null)
        {
            this._itemInfo.SetActive(true);
            UILabel msgLabel = this._itemInfo.GetComponentInChildren<UILabel>();
            if (msgLabel != null)
            {
                msgLabel.text = this._msg;
            }
        }
        this._counter = 0f;
        this._state = PanelGetItem.EffectState.Playing;
        this._collider.enabled = true;
		if (SequenceManager.IsTutorial() == true)
		{
            Vector3 center = _collider.center;
            center.z = -20f;
            _collider.center = center;
		}

        SoundManager.GetSePlayer().PlaySE("SE_ITEM_GET");
    }

    /// <summary>
    /// Becomes true only after a tap arrives in TapWait.
    /// </summary>
    public bool IsEffectEnd()
    {
        return this._state == PanelGetItem.EffectState.Done;
    }

    /// <summary>
    /// The info panel hangs off the parent, not this object, so it must be destroyed separately
    /// before this object.
    /// </summary>
    public void DestroyEffect()
    {
        base.gameObject.SetActive(false);
        if (this._itemInfo != null)
        {
            NGUITools.Destroy(this._itemInfo);
            this._itemInfo = null;
        }
        NGUITools.Destroy(base.gameObject);
    }

    /// <summary>
    /// A tap while Playing, after 0.2 seconds, jumps both animations to their last frame and then
    /// follows the same branching as Update. Taps in StandBy, FirstMsg, Done or Max are ignored.
    /// </summary>
    private void Tap()
    {
        switch (this._state)
        {
            case PanelGetItem.EffectState.Playing:
                if (this._counter > 0.2f)
                {
                    base.gameObject.animation.Stop();
                    AnimationClip clip = base.gameObject.animation.clip;
                    base.gameObject.SampleAnimation(clip, clip.length);
                    if (this._itemInfo != null)
                    {
                        this._itemInfo.animation.Stop();
                        clip = this._itemInfo.animation.clip;
                        this._itemInfo.SampleAnimation(clip, clip.length);
                    }
                    this._counter = 1f;
                    if (this._showFirstMsg)
                    {
                        this._state = PanelGetItem.EffectState.FirstMsg;
                        this._showFirstMsg = false;
                        this.SetFistMsg();
                    }
                    else
                    {
                        this._state = PanelGetItem.EffectState.TapWait;
                    }
                }
                break;
            case PanelGetItem.EffectState.TapWait:
                this._state = PanelGetItem.EffectState.Done;
                break;
        }
    }

    /// <summary>
    /// Opens the description under the parent and returns to TapWait from its callback. Unity's
    /// null comparison catches this component having been destroyed before the callback fires.
    /// </summary>
    private void SetFistMsg()
    {
        FirstDesc.ShowFirstDesc(delegate
        {
            DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
            if (this == null)
            {
                return;
            }
            this._state = PanelGetItem.EffectState.TapWait;
        }, eFirstDescID.REVIVAL_ITEM, base.transform.parent.gameObject, false);
    }

    /// <summary>
    /// Max marks the state before any effect has been set up.
    /// </summary>
    private enum EffectState
    {
        StandBy,
        Playing,
        FirstMsg,
        TapWait,
        Done,
        Max
    }
}
