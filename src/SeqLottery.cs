using UnityEngine;

/// <summary>
/// The "Lottery" sequence. Callers choose which bar list it opens with before changing to it: every
/// bar of the current world (global), one town's bar, or the ring or conquest exchange, whose goods
/// the web page over it shows (no bar is picked there). A bar picked (OnClickBar from
/// PanelSelectBar) has its keeper talk (PanelLotteryEvent), then a draw spends arcana points or
/// stones on the server and the drawn cards go to the "Reward" sequence in lottery mode.
/// </summary>
public class SeqLottery : MonoBehaviour
{
	/// <summary>Ring (fortune) lottery kinds; web pages pass the kind as a number.</summary>
	public enum RingMode
	{
		Normal = 0,
	}

	private enum LotteryMode
	{
		Global,		// 全体のバー一覧
		AreaPlace,	// 指定された拠点のバー
		Ring,		// 指輪ガチャ
		ConquestShop,	// 討伐戦の交換所
	}

	private enum State
	{
		SelectBar,	// バー選択
		Talk,		// バーの会話
		Draw,		// 抽選待ち
		Drawing,	// 抽選通信中
		Max,
	}

	public PanelSelectBar		_selectBar;
	public PanelLotteryEvent	_lotteryEvent;
	public GameObject			_nullDraw;
	public UILabel				_txtPoint;

	private static LotteryMode _mode = LotteryMode.Global;
	private static int _areaId = -1;
	private static int _placeId = -1;
	private static RingMode _ringMode = RingMode.Normal;

	private State _state = State.Max;
	private int _worldId = 1;
	private int _gachaId = 0;

	public static void SetGlobalMode()
	{
		_mode = LotteryMode.Global;
		_areaId = -1;
		_placeId = -1;
	}

	public static void SetAreaPlaceMode(int areaId, int placeId)
	{
		_mode = LotteryMode.AreaPlace;
		_areaId = areaId;
		_placeId = placeId;
	}

	public static void SetRingMode(RingMode mode)
	{
		_mode = LotteryMode.Ring;
		_ringMode = mode;
	}

	public static void SetConquestShopMode()
	{
		_mode = LotteryMode.ConquestShop;
	}

	private void Start()
	{
		SoundManager.GetBgmPlayer().Play("BGM_MENU");
		_nullDraw.SetActive(false);

		// チュートリアルの占い師: 酒場に着いたら次へ、引いたカードを見て戻ったらまた次へ
		if (TutorialManager.GetCurrentTutorialStep() == TutorialManager.TutorialStep.TownEvent_DirectToBar) {
			TutorialManager.NextTutorialSequence(false);
		}
		if (TutorialManager.IsTutorialSequence() && SequenceManager.GetLastSequenceName() == "Reward") {
			TutorialManager.NextTutorialSequence(true);
			return;
		}

		_worldId = Mathf.Max(SeqMap._currentWorldID, 1);
		if (_mode == LotteryMode.AreaPlace) {
			daAreaInfo area = DataManager.map.getAreaInfo(_areaId);
			daPlaceInfo place = (area == null) ? null : area.getPlace(_placeId);
			if (place != null && place.gacha > 0) {
				_worldId = area.worldId;
				_selectBar.Init(gameObject, _worldId, _areaId, _placeId);
				SelectGacha(place.gacha);
				return;
			}
			SetGlobalMode();
		}
		if (_mode == LotteryMode.Global) {
			OpenBarList();
		}
	}

	private void Update()
	{
		if (_state == State.Talk && _lotteryEvent.IsEventEnd()) {
			_state = State.Draw;
			_nullDraw.SetActive(true);
			_txtPoint.text = "阿尔卡纳点数 " + DataManager.user.player.gachaPt.ToString("#,0") + "　魂石 " + DataManager.user.player.soulStone;
		}
	}

	private void OpenBarList()
	{
		_nullDraw.SetActive(false);
		_selectBar.Init(gameObject, _worldId, _areaId, _placeId);
		_state = State.SelectBar;
	}

	// PanelSelectBar.SelectBar から
	private void OnClickBar(BarIconItem barIcon)
	{
		if (_state != State.SelectBar) {
			return;
		}
		SoundManager.GetSePlayer().PlaySE("SE_FIX");
		_areaId = barIcon.GetAreaID();
		_placeId = barIcon.GetPlaceID();
		SelectGacha(barIcon.GetGachaID());
	}

	private void SelectGacha(int gachaId)
	{
		_gachaId = gachaId;
		_selectBar.Close();
		_lotteryEvent.StartEvent(gachaId);
		_state = State.Talk;
	}

	private void OnClickDrawPoint()
	{
		Draw(GACHAMODE.NORMAL);
	}

	private void OnClickDrawStone()
	{
		Draw(GACHAMODE.STONE);
	}

	private void Draw(GACHAMODE mode)
	{
		if (_state != State.Draw) {
			return;
		}
		_state = State.Drawing;
		SoundManager.GetSePlayer().PlaySE("SE_FIX");
		SequenceManager.ShowProgressIcon(true);
		// 引いたカードだけを報酬画面へ(開けずに残った宝箱のカードは捨てる)
		SeqReward.ClearNewCardList();
		DataManager.accessor.execGacha((res) => {
			SequenceManager.ShowProgressIcon(false);
			if (this == null) {
				return;
			}
			if (res == DP_RESULT.OK) {
				SeqReward._isLottery = true;
				SequenceManager.ChangeSequence("Reward");
				return;
			}
			string msg;
			switch (res) {
				case DP_RESULT.ERR_GACHA_NOT_ENOUGH_GACHA_P:	msg = "阿尔卡纳点数不足。"; break;
				case DP_RESULT.ERR_STONE_NOT_ENOUGH:			msg = "魂石不足。"; break;
				case DP_RESULT.ERR_USER_OVER_CARD_MAX_LIMIT:	msg = "卡片已满，请整理后再来。"; break;
				default:	msg = NGUIFontColorTag.red + "网络错误" + NGUIFontColorTag.end + "\n(Err:" + (int)res + ")"; break;
			}
			SequenceManager.SetErrorWindow((r) => { _state = State.Draw; }, msg, "OK");
		}, mode, _gachaId);
	}

	// 抽選をやめてバーの一覧へ
	private void OnClickBack()
	{
		if (_state != State.Draw) {
			return;
		}
		SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
		OpenBarList();
	}

	private void OnClickMap()
	{
		if (_state == State.Drawing) {
			return;
		}
		SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
		SequenceManager.ChangeSequence("Map");
	}
}
