using UnityEngine;

/// <summary>
/// The roulette of the casino's bonus scene (object "CasinoManager"). Init gives it the quest played
/// and the draw the server made: the prize hit and the roulette's faces. It spins for a while, stops
/// on the face of the prize, and then reports that it is finished.
/// </summary>
public class CasinoManager : MonoBehaviour
{
	public UILabel _txtResult;

	private readonly float _spinTime = 3.0f;

	private bool _initialized = false;
	private float _counter = 0.0f;
	private int _hitRewardIdx = 0;
	private int[] _payOut = null;

	public void Init(QuestDigest quest, int casinoType, int rouletteType, int hitRewardIdx, int[] payOut, int valueUpRate, int[] valueUpList)
	{
		_hitRewardIdx = hitRewardIdx;
		_payOut = payOut;
		_counter = _spinTime;
		_txtResult.text = string.Empty;
		_initialized = true;
	}

	/// <summary>The roulette's art is in the scene itself, so it is ready once initialized.</summary>
	public bool isLoadDone()
	{
		return _initialized;
	}

	public bool isCasinoFinish()
	{
		return _initialized && _counter <= 0.0f;
	}

	void Update()
	{
		if (!_initialized || _counter <= 0.0f) {
			return;
		}
		_counter -= Time.deltaTime;
		if (_counter <= 0.0f && _payOut != null && _hitRewardIdx >= 0 && _hitRewardIdx < _payOut.Length) {
			_txtResult.text = "x" + _payOut[_hitRewardIdx];
		}
	}
}
