/*
 * Drives a three-slot carousel that shows the current expedition's blocks by title and banner.
 * Initialize fills the slots with the previous, current and next block around the starting stage
 * and lays them out at cellSizeX spacing. A horizontal drag goes through FlickList into
 * changeStageList. That call rotates _listIdx, refills the slot that wraps to the far end and sets
 * a slide target. Each frame, RewardPanelAnimation slides the other two slots and snaps them onto
 * the grid at the end, while setListBg loads the banner that matches each slot's title.
 */
using System;
using UnityEngine;

public class PanelConquestStageList : MonoBehaviour
{
	private const int _listNum = 3;
	private const int _defaultCurrent = 1;
	private const float _slideTime = 0.2f;
	public UIGrid _gridPartyItems;
	public GameObject[] _nullGridItems;
	public UITexture[] _bgList;
	public UILabel[] _stageTitle;
	public UITexture[] _stageBg;
	private float cellSizeX;
	/// <summary>
	/// Maps each slot position (0 left, 1 centre, 2 right) to an index into _nullGridItems,
	/// _stageTitle and _bgList; changeStageList rotates it on every flick.
	/// </summary>
	private int[] _listIdx;
	/// <summary>
	/// Signed count of flicks from the starting block; rightward flicks make it negative.
	/// </summary>
	private int _curListIdx;
	private bool _enableFlick;
	private Vector2 _flickStartPos;
	private bool _isClearEffect;
	private ConquestExpenditionData _expenditionData;
	/// <summary>
	/// Signed total slide distance of the current flick, while _lateTrans holds the remaining
	/// distance as a positive number.
	/// </summary>
	private float _targetTrans;
	private float _lateTrans;
	/// <summary>
	/// Slot that was teleported to the far end on the last flick and is therefore left out of the
	/// slide.
	/// </summary>
	private int _warpIdx;
	private string[] _spriteName = new string[3];
	private bool isPanelEnable;
	private bool isFixed;
	private int _initStageNum;
	private int _centerIdx;
	/// <summary>
	/// Leaves the panel hidden, with animation allowed (isPanelEnable) and no snap pending
	/// (isFixed).
	/// </summary>
	private void Awake()
	{
		base.gameObject.SetActive(false);
		this._curListIdx = 0;
		this._enableFlick = false;
		this._flickStartPos = Vector2.zero;
		this._listIdx = new int[_listNum];
		this._targetTrans = 0f;
		this._lateTrans = 0f;
		this._warpIdx = 0;
		this.isPanelEnable = false;
		this.isFixed = true;
		this._isClearEffect = false;
		this.isPanelEnable = true;
	}
	private void Update()
	{
		this.RewardPanelAnimation();
		this.setListBg();
	}
	public void Initialize(ConquestExpenditionData expendition_data, int currentStage)
	{
		this._expenditionData = expendition_data;
		this._initStageNum = currentStage;
		int itemIdx = 0;
		int blockCount = DataManager.conquest.getCurrentExpenditionData().blocks.Length;
		int blockNum = DataManager.conquest.getBlockNum(this._initStageNum);
		for (int i = 0; i < _listNum; i++)
		{
			// Slot 0 shows the previous block and wraps to the last one, so with 5 blocks and
			// blockNum 0 the slots show blocks 4, 0, 1.
			if (i == 0)
			{
				int prevBlockNum = blockNum - 1;
				if (prevBlockNum < 0)
				{
					prevBlockNum = blockCount - 1;
				}
				this.setWindowData(prevBlockNum, itemIdx);
			}
			else if (i > 0)
			{
				// Slots 1 and 2 show blockNum and blockNum+1, and a next block past the end wraps
				// to 0: blockNum 4 of 5 gives 3, 4, 0.
				if (blockNum + i - 1 < blockCount)
				{
					this.setWindowData(blockNum + i - 1, itemIdx);
				}
				else
				{
					this.setWindowData(0, itemIdx);
				}
			}
			this._listIdx[i] = itemIdx;
			itemIdx++;
		}
		this._gridPartyItems.Reposition();
		// The width is read after Reposition and is then used as the spacing for all later
		// positioning.
		this.cellSizeX = this._gridPartyItems.cellWidth;
		this._curListIdx = 0;
		this._enableFlick = false;
		this._flickStartPos = Vector2.zero;
		for (int j = 0; j < _listNum; j++)
		{
			this.setListPosition(j);
		}
	}
	public bool IsExitBtnActive()
	{
		return base.gameObject.activeSelf;
	}
	public void setClearEffect(bool flag)
	{
		this._isClearEffect = flag;
	}
	private void ConquestList_OnFingerDragBegin(int fingerIndex, Vector2 fingerPos, Vector2 startPos)
	{
		if (this._isClearEffect)
		{
			return;
		}
		// Flicking stays disabled until at least one expedition has been reached.
		if (DataManager.conquest.data.reached_expedition_cnt < 1)
		{
			this._enableFlick = false;
			return;
		}
		RaycastHit lastHit = UICamera.lastHit;
		// A drag counts only if it started on the collider named "BGDark".
		if (lastHit.collider == null || lastHit.collider.name != "BGDark")
		{
			this._enableFlick = false;
			return;
		}
		this._enableFlick = true;
		this._flickStartPos = fingerPos;
	}
	private void ConquestList_OnFingerDragMove(int fingerIndex, Vector2 fingerPos, Vector2 delta)
	{
		if (!this._enableFlick)
		{
			return;
		}
		float dragDistanceX = fingerPos.x - this._flickStartPos.x;
		// A movement of more than 10 units fires a single flick; clearing _enableFlick stops one
		// drag from firing more than once.
		if (Mathf.Abs(dragDistanceX) > 10f)
		{
			this.FlickList((int)dragDistanceX, true);
			this._enableFlick = false;
		}
	}
	public void FlickList(int direction, bool isPlaySE)
	{
		if (isPlaySE)
		{
			SoundManager.GetSePlayer().PlaySE("SE_ENSEI_SWITCH_02");
			SoundManager.GetSePlayer().Stop("SE_ENSEI_SWITCH_01");
		}
		int newListIdx = 0;
		// Positive direction (a rightward drag) moves to the previous block; _centerIdx wraps
		// within 0..2.
		if (direction > 0)
		{
			newListIdx = this._curListIdx - 1;
			this._centerIdx--;
			if (this._centerIdx < 0)
			{
				this._centerIdx = 2;
			}
		}
		else
		{
			newListIdx = this._curListIdx + 1;
			this._centerIdx++;
			if (this._centerIdx > 2)
			{
				this._centerIdx = 0;
			}
		}
		this._curListIdx = newListIdx;
		this.changeStageList(direction);
	}
	public void changeStageList(int direction)
	{
		int blockCount = DataManager.conquest.getCurrentExpenditionData().blocks.Length;
		int blockNum = DataManager.conquest.getBlockNum(this._initStageNum);
		if (blockCount < 1)
		{
			blockCount = 1;
		}
		if (direction > 0)
		{
			int refillBlockNum = 0;
			// Refills the left slot with the block before the new centre. With 5 blocks, blockNum
			// 0 and _curListIdx -1: (0-1-1)%5 = -2, then +5 gives 3, the block before centre block
			// 4.
			if (this._curListIdx < 0)
			{
				// C# % keeps the sign of the left operand, so the remainder is brought into 0..blockCount-1.
				refillBlockNum = ((blockNum - 1 + this._curListIdx) % blockCount + blockCount) % blockCount;
			}
			else
			{
				refillBlockNum = (this._curListIdx + blockNum - 1) % blockCount;
			}
			// Catches the non-negative branch giving -1, e.g. blockNum 0 and _curListIdx 0 give
			// (0+0-1)%5 = -1, which becomes the last block.
			if (refillBlockNum < 0)
			{
				refillBlockNum = blockCount - 1;
			}
			int[] prevListIdx = new int[_listNum];
			this._listIdx.CopyTo(prevListIdx, 0);
			// Rotates right: the right item becomes the left slot, where it is refilled and placed
			// at x=0 without sliding.
			this._listIdx[0] = prevListIdx[2];
			this._listIdx[1] = prevListIdx[0];
			this._listIdx[2] = prevListIdx[1];
			for (int i = 0; i < this._bgList.Length; i++)
			{
				if (i == 0)
				{
					this.setWindowData(refillBlockNum, this._listIdx[i]);
					this.setListPosition(i);
					this._warpIdx = i;
				}
				else
				{
					this._targetTrans = this.cellSizeX;
					this._lateTrans = this.cellSizeX;
				}
			}
		}
		else
		{
			int refillBlockNum = 0;
			if (this._curListIdx < 0)
			{
				// A remainder of -1 means the new centre is the last block, so the next one is 0;
				// a remainder of 0 means the centre is block 0, so the next one is 1.
				if ((this._curListIdx + blockNum) % blockCount == -1)
				{
					refillBlockNum = 0;
				}
				else if ((this._curListIdx + blockNum) % blockCount == 0)
				{
					refillBlockNum = 1;
				}
				else
				{
					// Example: blockNum 0 and _curListIdx -2 give (0+1-2)%5 = -1, then +5 gives 4,
					// the block after centre 3.
					refillBlockNum = ((blockNum + 1 + this._curListIdx) % blockCount + blockCount) % blockCount;
				}
			}
			else
			{
				// Example: blockNum 3, _curListIdx 1 and 5 blocks give (1+1+3)%5 = 0, the block
				// after centre 4.
				refillBlockNum = (this._curListIdx + 1 + blockNum) % blockCount;
			}
			int[] prevListIdx = new int[_listNum];
			this._listIdx.CopyTo(prevListIdx, 0);
			this._listIdx[0] = prevListIdx[1];
			this._listIdx[1] = prevListIdx[2];
			this._listIdx[2] = prevListIdx[0];
			for (int j = 0; j < this._bgList.Length; j++)
			{
				if (j == 2)
				{
					this.setWindowData(refillBlockNum, this._listIdx[j]);
					this.setListPosition(j);
					this._warpIdx = j;
				}
				else
				{
					// The target is negative for a leftward slide, but the remaining distance
					// stays positive.
					this._targetTrans = -this.cellSizeX;
					this._lateTrans = this.cellSizeX;
				}
			}
		}
	}
	private void setListPosition(int idx)
	{
		Vector3 localPosition;
		localPosition = new Vector3();
		localPosition.x = this.cellSizeX * (float)idx;
		localPosition.y = 0f;
		localPosition.z = 0f;
		// Places the item in slot idx at idx × cellSizeX.
		this._nullGridItems[this._listIdx[idx]].transform.localPosition = localPosition;
	}
	private void RewardPanelAnimation()
	{
		if (this.isPanelEnable)
		{
			// Sizes each frame's step so the slide covers _targetTrans in about 0.2 s: with a cell
			// width of 100 and a frame time of 0.02, step = 100 × 0.02 / 0.2 = 10.
			float step = this._targetTrans * Time.deltaTime / _slideTime;
			bool isSliding = false;
			// Keeps sliding while the remaining distance exceeds the step truncated to a whole
			// number.
			if (this._targetTrans > 0f && this._lateTrans > (float)((int)step))
			{
				isSliding = true;
			}
			else if (this._targetTrans < 0f && this._lateTrans > (float)((int)(step * -1f)))
			{
				isSliding = true;
			}
			if (isSliding)
			{
				this.isFixed = false;
				for (int i = 0; i < _listNum; i++)
				{
					if (this._warpIdx != i)
					{
						Vector3 localPosition;
						localPosition = new Vector3();
						localPosition.x += step;
						localPosition.y = 0f;
						localPosition.z = 0f;
						this._nullGridItems[this._listIdx[i]].transform.localPosition = this._nullGridItems[this._listIdx[i]].transform.localPosition + localPosition;
					}
				}
				if (this._targetTrans >= 0f)
				{
					this._lateTrans -= (float)((int)step);
				}
				else
				{
					// Here step is negative, so adding it also shrinks the positive remaining
					// distance.
					this._lateTrans += (float)((int)step);
				}
			}
			else if (!this.isFixed)
			{
				// When less than one step remains, every item snaps to its exact slot and the
				// state resets; isFixed limits this to once per slide.
				for (int j = 0; j < _listNum; j++)
				{
					this.setListPosition(j);
				}
				this._targetTrans = 0f;
				this._lateTrans = 0f;
				this.isFixed = true;
			}
		}
	}
	public void setWindowData(int dataIdx, int listIdx)
	{
		// Sets only the title; setListBg later derives the banner from the title text. dataIdx
		// must be inside blocks.
		this._stageTitle[listIdx].text = DataManager.conquest.getCurrentExpenditionData().blocks[dataIdx].title;
	}
	public void setListBg()
	{
		int blockIdx = 0;
		bool found = false;
		// Finds each slot's block by comparing titles; with duplicate titles the last match wins.
		for (int i = 0; i < this._bgList.Length; i++)
		{
			found = false;
			for (int j = 0; j < DataManager.conquest.getCurrentExpenditionData().blocks.Length; j++)
			{
				if (this._stageTitle[i].text == DataManager.conquest.getCurrentExpenditionData().blocks[j].title)
				{
					found = true;
					blockIdx = j;
				}
			}
			if (found)
			{
				int stage_img_id = DataManager.conquest.getCurrentExpenditionData().blocks[blockIdx].stage_img_id;
				if (stage_img_id < 0)
				{
					// A negative image id ends the whole method, so slots after this one are
					// skipped for this frame.
					return;
				}
				string bannerName = "StageBanner_" + stage_img_id;
				// Loads a texture only when the name differs, so calling this every frame doesn't
				// reload unchanged banners.
				if (this._bgList[i].mainTexture == null || this._bgList[i].mainTexture.name.Length == 0 || this._bgList[i].mainTexture.name != bannerName)
				{
					Texture2D bannerTexture = null;
					bannerTexture = (AssetBundleManager.Get().GetObject(typeof(Texture2D), bannerName, null) as Texture2D);
					if (bannerTexture != null)
					{
						this._bgList[i].enabled = false;
						this._bgList[i].mainTexture = bannerTexture;
						this._bgList[i].enabled = true;
						this._bgList[i].color = new Color(1f, 1f, 1f, 1f);
						this._spriteName[i] = bannerTexture.name;
					}
				}
			}
		}
	}
	public int getCurrentBlockNum()
	{
		// Falls back to _centerIdx and otherwise takes the first item whose x lies strictly
		// between 0 and 2304. That item's index is used on _stageTitle, and the method returns the
		// last block whose title matches, or 0 if none match.
		int centerIdx = this._centerIdx;
		int result = 0;
		for (int i = 0; i < this._nullGridItems.Length; i++)
		{
			float x = this._nullGridItems[i].transform.localPosition.x;
			if (x > 0f && x < 2304f)
			{
				centerIdx = i;
				break;
			}
		}
		for (int j = 0; j < DataManager.conquest.getCurrentExpenditionData().blocks.Length; j++)
		{
			if (this._stageTitle[centerIdx].text == DataManager.conquest.getCurrentExpenditionData().blocks[j].title)
			{
				result = j;
			}
		}
		return result;
	}
}
