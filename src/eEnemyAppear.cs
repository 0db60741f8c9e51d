/// <summary>
/// Four values numbered implicitly from kApFixed = 0 to kApNewWaveBoss = 3.
/// </summary>
public enum eEnemyAppear
{
	kApFixed,
	kApWave,
	kApNewWave,
	kApNewWaveBoss
}
