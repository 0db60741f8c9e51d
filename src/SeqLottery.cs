using UnityEngine;

/// <summary>
/// The "Lottery" sequence. Callers choose which bar list it opens with before changing to it.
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

	private static LotteryMode _mode = LotteryMode.Global;
	private static int _areaId = -1;
	private static int _placeId = -1;
	private static RingMode _ringMode = RingMode.Normal;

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
}
