/*
 * Holds one _bgmID with paired intro and loop strings for main, boss, raid and TA music.
 */
using UnityEngine;

public struct sBattleBGM
{
	public int _bgmID;

	public string _mainIntro;

	public string _mainLoop;

	public string _bossIntro;

	public string _bossLoop;

	public string _raidIntro;

	public string _raidLoop;

	public string _TAIntro;

	public string _TALoop;
}
