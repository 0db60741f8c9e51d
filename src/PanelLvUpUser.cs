using UnityEngine;

/// <summary>
/// The user level-up notice of the win result; done after DISP_TIME seconds or a tap.
/// </summary>
public class PanelLvUpUser : MonoBehaviour
{
	private const float DISP_TIME = 2.0f;

	public UILabel _level;

	private float _counter;

	public void SetLevelUpInfo( daBattleEarning earning )
	{
		_level.text = "Lv " + earning.prevLv + " > " + earning.nowLv;
		_counter = DISP_TIME;
	}

	public bool IsDone()
	{
		return _counter <= 0f;
	}

	void OnClick()
	{
		_counter = 0f;
	}

	void Update()
	{
		if( _counter > 0f )
			_counter -= Time.deltaTime;
	}
}
