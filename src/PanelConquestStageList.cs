using System;
using UnityEngine;

/// <summary>
/// Three-slot carousel of stage banners: _listIdx maps each screen slot (0 left, 1 centre, 2 right)
/// to a grid item index, and only that mapping rotates on a swipe.
/// </summary>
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
	private int[] _listIdx;
	private int _curListIdx;
	private bool _enableFlick;
	private Vector2 _flickStartPos;
	private bool _isClearEffect;
	private ConquestExpenditionData _expenditionData;
	private float _targetTrans;
	private float _lateTrans;
	private int _warpIdx;
	private string[] _spriteName = new string[3];
	private bool isPanelEnable;
	private bool isFixed;
	private int _initStageNum;
	private int _centerIdx;
	private void Awake()
	{
		base.gameObject.SetActive(false);
		this._curListIdx = 0;
		this._enableFlick = false;
		this._flickStartPos = Vector2.zero;
		this._listIdx = new int[3];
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
		int num = 0;
		int num2 = DataManager.conquest.getCurrentExpenditionData().blocks.Length;
		int blockNum = DataManager.conquest.getBlockNum(this._initStageNum);
		for (int i = 0; i < 3; i++)
		{
			if (i == 0)
			{
				// Left slot shows the block before the current one, wrapping to the last block
				// when the current is the first.
				int num3 = blockNum - 1;
				if (num3 < 0)
				{
					num3 = num2 - 1;
				}
				this.setWindowData(num3, num);
			}
			else if (i > 0)
			{
				// Centre and right slots show the current and next block, wrapping to block 0 past
				// the end.
				if (blockNum + i - 1 < num2)
				{
					this.setWindowData(blockNum + i - 1, num);
				}
				else
				{
					this.setWindowData(0, num);
				}
			}
			this._listIdx[i] = num;
			num++;
		}
		this._gridPartyItems.Reposition();
		this.cellSizeX = (float)this._gridPartyItems.cellWidth;
		this._curListIdx = 0;
		this._enableFlick = false;
		this._flickStartPos = Vector2.zero;
		for (int j = 0; j < 3; j++)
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
		// Swiping is allowed only after at least one expedition has been reached, and only when
		// the drag starts on the BGDark collider.
		if (DataManager.conquest.data.reached_expedition_cnt < 1)
		{
			this._enableFlick = false;
			return;
		}
		RaycastHit lastHit = UICamera.lastHit;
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
		float num = fingerPos.x - this._flickStartPos.x;
		// A horizontal drag of more than 10 pixels counts as one swipe; the flag is cleared so one
		// drag flicks only once.
		if (Mathf.Abs(num) > 10f)
		{
			this.FlickList((int)num, true);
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
		int num = 0;
		int curListIdx = this._curListIdx;
		// A positive direction is a rightward drag and moves to the previous stage; _centerIdx
		// wraps within 0..2.
		if (direction > 0)
		{
			num = curListIdx - 1;
			this._centerIdx--;
			if (this._centerIdx < 0)
			{
				this._centerIdx = 2;
			}
		}
		else
		{
			num = curListIdx + 1;
			this._centerIdx++;
			if (this._centerIdx > 2)
			{
				this._centerIdx = 0;
			}
		}
		this._curListIdx = num;
		this.changeStageList(direction);
	}
	public void changeStageList(int direction)
	{
		int num = DataManager.conquest.getCurrentExpenditionData().blocks.Length;
		int blockNum = DataManager.conquest.getBlockNum(this._initStageNum);
		// Guards the modulo below against division by zero when there are no blocks.
		if (num < 1)
		{
			num = 1;
		}
		if (direction > 0)
		{
			int num2 = 0;
			if (this._curListIdx < 0)
			{
				// C# % keeps the sign of the left operand, so the remainder is brought into 0..num-1.
				num2 = ((blockNum - 1 + this._curListIdx) % num + num) % num;
			}
			else
			{
				num2 = (this._curListIdx + blockNum - 1) % num;
			}
			if (num2 < 0)
			{
				num2 = num - 1;
			}
			// Swipe right: the right-hand item wraps to the left slot and is refilled with the
			// previous block before the others slide one cell right.
			int[] array = new int[3];
			this._listIdx.CopyTo(array, 0);
			this._listIdx[0] = array[2];
			this._listIdx[1] = array[0];
			this._listIdx[2] = array[1];
			for (int i = 0; i < this._bgList.Length; i++)
			{
				if (i == 0)
				{
					this.setWindowData(num2, this._listIdx[i]);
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
			int num2 = 0;
			if (this._curListIdx < 0)
			{
				if ((this._curListIdx + blockNum) % num == -1)
				{
					num2 = 0;
				}
				else if ((this._curListIdx + blockNum) % num == 0)
				{
					num2 = 1;
				}
				else
				{
					num2 = ((blockNum + 1 + this._curListIdx) % num + num) % num;
				}
			}
			else
			{
				num2 = (this._curListIdx + 1 + blockNum) % num;
			}
			// Swipe left: the left-hand item wraps to the right slot and is refilled with the next
			// block.
			int[] array2 = new int[3];
			this._listIdx.CopyTo(array2, 0);
			this._listIdx[0] = array2[1];
			this._listIdx[1] = array2[2];
			this._listIdx[2] = array2[0];
			for (int j = 0; j < this._bgList.Length; j++)
			{
				if (j == 2)
				{
					this.setWindowData(num2, this._listIdx[j]);
					this.setListPosition(j);
					this._warpIdx = j;
				}
				else
				{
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
		this._nullGridItems[this._listIdx[idx]].transform.localPosition = localPosition;
	}
	private void RewardPanelAnimation()
	{
		if (this.isPanelEnable)
		{
			// Per-frame step is the full offset scaled by deltaTime over the 0.2 s slide time;
			// e.g. a 768 wide cell at 60 fps moves about 64 units per frame.
			float num = this._targetTrans * Time.deltaTime / 0.2f;
			bool flag = false;
			// Remaining distance is compared against the truncated step, so the slide stops once
			// less than one whole step is left and the snap below places items exactly.
			if (this._targetTrans > 0f && this._lateTrans > (float)((int)num))
			{
				flag = true;
			}
			else if (this._targetTrans < 0f && this._lateTrans > (float)((int)(num * -1f)))
			{
				flag = true;
			}
			if (flag)
			{
				this.isFixed = false;
				for (int i = 0; i < 3; i++)
				{
					// The item that wrapped around was already placed at its end slot by
					// changeStageList, so it is not moved by the slide.
					if (this._warpIdx != i)
					{
						Vector3 localPosition;
						localPosition = new Vector3();
						localPosition.x += num;
						localPosition.y = 0f;
						localPosition.z = 0f;
						this._nullGridItems[this._listIdx[i]].transform.localPosition = this._nullGridItems[this._listIdx[i]].transform.localPosition + localPosition;
					}
				}
				if (this._targetTrans >= 0f)
				{
					// _lateTrans counts down the distance still to travel in either direction; for
					// a negative target the step is negative, so adding it still reduces the
					// count.
					this._lateTrans -= (float)((int)num);
				}
				else
				{
					this._lateTrans += (float)((int)num);
				}
			}
			else if (!this.isFixed)
			{
				for (int j = 0; j < 3; j++)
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
		this._stageTitle[listIdx].text = DataManager.conquest.getCurrentExpenditionData().blocks[dataIdx].title;
	}
	public void setListBg()
	{
		int num = 0;
		bool flag = false;
		for (int i = 0; i < this._bgList.Length; i++)
		{
			flag = false;
			for (int j = 0; j < DataManager.conquest.getCurrentExpenditionData().blocks.Length; j++)
			{
				// Blocks are matched by title, so if titles repeat the last matching block wins.
				if (this._stageTitle[i].text == DataManager.conquest.getCurrentExpenditionData().blocks[j].title)
				{
					flag = true;
					num = j;
				}
			}
			if (flag)
			{
				int stage_img_id = DataManager.conquest.getCurrentExpenditionData().blocks[num].stage_img_id;
				if (stage_img_id < 0)
				{
					// A negative image id stops the whole pass, leaving the remaining banners
					// unchanged for this frame.
					return;
				}
				string text = "StageBanner_" + stage_img_id;
				// The banner texture is only reloaded when its name differs, so calling this every
				// frame from Update stays cheap.
				if (this._bgList[i].mainTexture == null || this._bgList[i].mainTexture.name.Length == 0 || this._bgList[i].mainTexture.name != text)
				{
					Texture2D texture2D = null;
					texture2D = (AssetBundleManager.Get().GetObject(typeof(Texture2D), text, null) as Texture2D);
					if (texture2D != null)
					{
						this._bgList[i].enabled = false;
						this._bgList[i].mainTexture = texture2D;
						this._bgList[i].enabled = true;
						Color color = new Color(1f, 1f, 1f, 1f);
						this._bgList[i].color = color;
						this._spriteName[i] = texture2D.name;
					}
				}
			}
		}
	}
	public int getCurrentBlockNum()
	{
		int num2 = this._centerIdx;
		int result = 0;
		for (int i = 0; i < this._nullGridItems.Length; i++)
		{
			float x = this._nullGridItems[i].transform.localPosition.x;
			// The first item with x between 0 and 2304 is taken as the centre; if none matches,
			// _centerIdx is used.
			if (x > 0f && x < 2304f)
			{
				num2 = i;
				break;
			}
		}
		for (int j = 0; j < DataManager.conquest.getCurrentExpenditionData().blocks.Length; j++)
		{
			if (this._stageTitle[num2].text == DataManager.conquest.getCurrentExpenditionData().blocks[j].title)
			{
				result = j;
			}
		}
		return result;
	}
}
