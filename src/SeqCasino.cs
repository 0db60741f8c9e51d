using UnityEngine;

/// <summary>
/// Drives the roulette bonus scene: loads it additively, initializes its manager, lifts the
/// blackout, plays music and changes sequence when the roulette reports it is finished.
/// </summary>
public class SeqCasino : MonoBehaviour
{
	private enum CasinoSeq
	{
		kSceneLoadWait,					// カジノのシーンのロード待ち.
		kCasinoResourceLoadWait,		// カジノのリソースのロード待ち.
		kCasinoEndWait,					// カジノの終了待ち.
		kCasinoEnd,						// カジノ終了済み.
	}
	
	//----
	// プロパティで書き込みを行うメンバ変数
	static string _NextSceneName = string.Empty;		// ルーレットが終了したら飛ぶシーン.
	/// <summary>
	/// These static setters must all be called before this component's Awake, since Awake starts
	/// the load and Update passes the values to CasinoManager.Init.
	/// </summary>
	public static string NextSceneName
	{
		set {_NextSceneName = value;}
	}
	static string _CasinoScene = "Roulette";			// 読み込むシーン.
	public static string CasinoScene
	{
		set {_CasinoScene = value;}
	}
	static int _CasinoType;								// 入手物カテゴリ.
	public static int CasinoType
	{
		set {_CasinoType = value;}
	}
	static int _RouletteType;							// ルーレットの種類.
	public static int RouletteType
	{
		set {_RouletteType = value;}
	}
	static QuestDigest _CurrentQuest = null;			// 現在実行しているクエスト情報.
	public static QuestDigest CurrentQuest
	{
		set {_CurrentQuest = value;}
	}
	static int _HitRewardIdx = 0;						// 当たっている賞品.
	public static int HitRewardIdx
	{
		set {_HitRewardIdx = value;}
	}
	static int[] _RoulettePayOut = null;				// ルーレットの出目リスト.
	public static int[] RoulettePayOut
	{
		set {_RoulettePayOut = value;}
	}
	static int _ValueUpRate = 0;						// アイテム増幅の確率.
	public static int ValueUpRate
	{
		set {_ValueUpRate = value;}
	}
	static int[] _ValueUpList = null;					// アイテム増幅のリスト.
	public static int[] ValueUpList
	{
		set {_ValueUpList = value;}
	}
	
	AsyncOperation _sceneLoad = null;	// ルーレットのシーンのロード待ち.
	
	CasinoManager _casinoManager;			// カジノの管理コンポーネント.
	CasinoSeq _casinoSeq;					// ルーレット実行時のシーケンス.
	
	// Use this for initialization
	public void Awake ()
	{
		// Additive load keeps this sequence object alive while the roulette scene's objects are
		// added alongside it.
		_sceneLoad = Application.LoadLevelAdditiveAsync(_CasinoScene);
		
		_casinoSeq = CasinoSeq.kSceneLoadWait;
	}
	
	// Use this for initialization
	public void Start ()
	{
	}
	
	// Update is called once per frame
	public void Update ()
	{
		switch(_casinoSeq)
		{
		case CasinoSeq.kSceneLoadWait:
			// ロード完了待ち.
			if(_sceneLoad.isDone) {
				// ルーレットコンポーネント取得.
				GameObject obj = GameObject.Find("CasinoManager");
				// GameObject.Find runs only once the load is done; before that, the
				// "CasinoManager" object does not exist yet.
				_casinoManager = obj.GetComponent<CasinoManager>();
				
				// ルーレットルーレットを初期化.
				_casinoManager.Init(_CurrentQuest, _CasinoType, _RouletteType, _HitRewardIdx, _RoulettePayOut, _ValueUpRate, _ValueUpList);
				
				// ルーレットのリソースロードを待つ.
				_casinoSeq = CasinoSeq.kCasinoResourceLoadWait;
			}
			break;
		
		case CasinoSeq.kCasinoResourceLoadWait:
			// ルーレットのリソースロード完了.
			if(_casinoManager.isLoadDone() == true) {
				// 暗転を解除する.
				SequenceManager.FinishTransition();
				
				// ルーレットの終了待ちに移行.
				_casinoSeq = CasinoSeq.kCasinoEndWait;
				
				// BGMを再生.
				PlayBGM();
			}
			break;
		
		// This state calls NextScene once when isCasinoFinish becomes true, then moves to
		// kCasinoEnd until the sequence change removes this object.
		case CasinoSeq.kCasinoEndWait:
			// ルーレット終了.
			if(_casinoManager.isCasinoFinish() == true) {
				// 次のシーンに飛ぶ処理.
				NextScene();
				_casinoSeq = CasinoSeq.kCasinoEnd;
			}
			break;
		}
	}
	
	// ルーレットが終了したら飛ぶシーンを設定する.
	void NextScene()
	{
		// シーケンスを行き先に設定する.
		SequenceManager.ChangeSequence(_NextSceneName);
		
		// After the first call _NextSceneName is empty, so any later call in the same run passes
		// an empty name to ChangeSequence.
		_NextSceneName = string.Empty;
		// _CasinoScene has no default after this; CasinoScene must be set again before the next
		// casino run, or Awake loads an empty scene name.
		_CasinoScene = string.Empty;
	}
	
	// OnDestroy is called when the MonoBehaviour will be destroyed.
	public void OnDestroy()
	{
		// Clears the static state on teardown as well, so values from one run do not carry over
		// into the next.
		_NextSceneName = string.Empty;
		_CasinoScene = string.Empty;
	}
	
	/*
	 * BGMを再生.
	 */
	void PlayBGM()
	{
		SoundManager.GetBgmPlayer().Play("BGM_ROULETTE");
	}
}
