/*
 * Drives a full-screen fade around a scene transition. ShowTransition fades the fader sprite in,
 * then Update waits for SequenceManager to report the transition finished, fades back out and
 * restores input. Input stays blocked for the whole sequence through EnableInput, which toggles
 * UICamera components and the flag read by ShouldProcessTouch. Other methods toggle the loading,
 * connecting and touch-please icons, and the connecting state is remembered so the icon reappears
 * after a fade-out.
 */
using UnityEngine;

// Loadingの遷移を担当
public class LoadingTransition : MonoBehaviour
{
	/// <summary>
	/// Max is the idle state: Update does nothing until ShowTransition sets FadeIn.
	/// </summary>
	public enum TransitionState {
		FadeIn,				// フェードイン
		WaitTransition,		// 遷移待ち
		FadeOut,			// フェードアウト
		Max
	}

	// 遷移クラス
	private TransitionState	_transitionState;
	private TransitionType	_transitionType;

	// フェードスプライトのカウンター
	private float _counter = 0.0f;
	/// <summary>
	/// Fade duration in seconds, because the counter is reduced by Time.deltaTime each frame.
	/// </summary>
	private float _counterMax = 0.2f;

	// 遷移後のコールバック
	private System.Action	_transitionAction = null;

	public	UISprite	_fader            = null;		// フェードスプライト
	public	GameObject	_loadingIcon      = null;		// Loadingアイコン
    public GameObject _connectingIcon = null;		// Connecting...アイコン
    public GameObject _touchPleaseIcon = null;		// TouchPleaseアイコン
    public Collider _touchBlock = null;		// 通信待ち用タッチブロック
    private bool _isConnecting = false;		// Connectingが有効か否か
    private bool _isConnectBlock = false;		// Connectingがタッチブロックするか否か

    public enum ProgressTxtType
    {
        Connecting,
        Downloading,
        Max
    };
    private readonly string _connectingTxt = "com_gui_LoadText00";
    private readonly string _downloadingTxt = "com_gui_LoadText02";
    public UISprite _progressText = null;		// 進捗表示メッセージ

    // デバッグラベル
	public	GameObject	_nullPanel	= null;
    			// NUll表示

	public	Material[]	_sysFont	= null;					// システムフォント

	private void Awake()
	{
		// タッチブロックのコライダー無効
        _touchBlock.enabled = false;
        // The collider is moved to local z = -15 while left disabled; ShowConnecting enables it
        // only when blocking is requested.
        Vector3 pos = _touchBlock.transform.localPosition;
        pos.z = -15f;
        _touchBlock.transform.localPosition = pos;

        // コンポーネントの初期化
		_fader.cachedGameObject.SetActive(false);
		_loadingIcon.SetActive(false);
        _connectingIcon.SetActive(false);
        _touchPleaseIcon.SetActive(false);

		// フェードフレーム初期化
		_transitionState	= TransitionState.Max;
        _isConnecting = false;
        _isConnectBlock = false;		// Connectingがタッチブロックするか否か
        _enableFingerGestures = true;
	}

	// フレーム処理
	private void Update()
	{
		switch (_transitionState) {
		case TransitionState.FadeIn:
			_counter			-= Time.deltaTime;					// カウンター減少

			// The counter runs down from _counterMax, so alpha rises from 0 to 1; for example, 0.1
			// s after the start the counter is 0.1, giving alpha 1 - 0.1/0.2 = 0.5.
			float	alpha		= 1.0f - _counter / _counterMax;	// フェードアルファ値

			// 遷移待ちの判定
			if (alpha >= 1.0f) {
				_fader.alpha	= 1.0f;								// フェードスプライトのアルファ値を再設定

				// 遷移開始
				_transitionState	= TransitionState.WaitTransition;

				// 遷移後のコールバックがあれば呼び出し
				if (_transitionAction != null) {
					// The callback runs once, on the frame the screen becomes fully covered.
					_transitionAction();
				}
			}
			else {
				_fader.alpha	= alpha;							// フェードスプライトのアルファ値を設定
			}
			break;

		case TransitionState.WaitTransition:
			// 遷移完了判定
			if(SequenceManager.IsFinishTransition(_transitionType)) {
				// フェードアウト開始
				_transitionState	= TransitionState.FadeOut;
				// The counter is reset to full so the fade-out starts at alpha 1.
				_counter			= _counterMax;

				// Loadingアイコン非表示
				_loadingIcon.SetActive(false);

				// 入力イベント無効
				EnableInput(false);
			}
			break;

		case TransitionState.FadeOut:
			_counter			-= Time.deltaTime;					// カウンター減少

			// Alpha falls from 1 to 0 over _counterMax seconds, mirroring the fade-in.
			float	alpha2		= _counter / _counterMax;			// フェードアルファ値

			// 遷移待ちの判定
			if (alpha2 <= 0.0f) {
				_fader.alpha	= 0.0f;								// フェードスプライトのアルファ値を再設定

				// フェードスプライト非アクティブ
				_fader.cachedGameObject.SetActive(false);

				// 入力イベント有効
				EnableInput(true);

				// 遷移クラス停止
				_transitionState	= TransitionState.Max;

				// コネクト中ならアイコン再表示
                if (_isConnecting)
                {
                    // Restores the connecting icon and its touch block with the last requested
                    // blocking flag.
                    ShowConnecting(true, _isConnectBlock);
                }
			}
			else {
				_fader.alpha	= alpha2;							// フェードスプライトのアルファ値を設定
			}
			break;
		}
	}


	// Loadingアイコン表示
	public void ShowLoading(bool show)
	{
		_loadingIcon.SetActive(show);
	}

    // Connecting...アイコン表示
    public void ShowConnecting(bool show, bool connectBlock)
    {
        // 破棄済みの場合は何もしない
        if (this == null) return;

        // The this == null check above relies on Unity's overloaded equality, which is true once
        // the component is destroyed. The touch block is enabled only when connectBlock is true.
        if (show)
        {
            _isConnectBlock = connectBlock;
            _connectingIcon.SetActive(true);
            _touchBlock.enabled = _isConnectBlock;
        }
        else
        {
            _connectingIcon.SetActive(false);
            _touchBlock.enabled = false;
        }
        // Remembered so that the fade-out in Update can show the icon again.
        _isConnecting = show;
    }

    // _progressText自動切り替え
    public void SetProgressText(ProgressTxtType type)
    {
        // Any value other than Downloading, including Max, selects the connecting text sprite.
        if (type == ProgressTxtType.Downloading)
        {
            _progressText.spriteName = _downloadingTxt;
        }
        else
        {
            _progressText.spriteName = _connectingTxt;
        }
    }

    // Touch Pleaseアイコン表示
    public void ShowTouchPlease(bool show)
    {
        _touchPleaseIcon.SetActive(show);
    }

	// 画面遷移
	// 第2引数は、遷移後のコールバック
	public void ShowTransition(TransitionType type, System.Action act)
	{
		// アクティブにしてフェードの初期化
		_fader.cachedGameObject.SetActive(true);
		// Calling this during a running transition restarts the fade-in from alpha 0.
		_fader.alpha		= 0.0f;
		_counter			= _counterMax;					// カウンター初期化

		// 遷移後のコールバック設定
		_transitionAction	= act;

		// 遷移開始
		_transitionState	= TransitionState.FadeIn;
		_transitionType		= type;

		// 入力イベント無効
		EnableInput(false);
	}

	// フェードの状態を取得
	public TransitionState GetTransitionState()
	{
		return _transitionState;
	}

	/// <summary>
	/// 入力イベントの許可設定
	/// </summary>
	/// <param name="enable">If set to <c>true</c> enable.</param>
	public void EnableInput(bool enable)
	{
		// フィンガージェスチャー
		if(FingerGestures.Instance != null) {
			// The gesture flag changes only while a FingerGestures instance exists.
			_enableFingerGestures = enable;
		}

		// UIカメラ
		Camera[]	cameras	= Camera.allCameras;
		if(cameras != null) {
			int	layer	= LayerMask.NameToLayer("SystemWindow");
			foreach(Camera camera in cameras) {
				UICamera	uiCamera	= camera.GetComponent<UICamera>();
				// UICameras on the SystemWindow layer are left untouched; if that layer is
				// undefined, NameToLayer returns -1 and every UICamera is toggled.
				if(uiCamera != null && uiCamera.gameObject.layer != layer) {
					uiCamera.enabled	= enable;
				}
			}
		}
	}

	private bool _enableFingerGestures;
	private Vector2 _screenSize;
	private GameObject _debugObj;

	// 入力イベントの許可チェック
	bool ShouldProcessTouch(int fingerIndex, Vector2 position)
	{
		// 入力イベント不許可
		if(!_enableFingerGestures) {

			// Returns false whenever EnableInput(false) has cleared the gesture flag.
			return	false;

		}
		// 入力許可
		else {
			return	true;
		}

	}

	// デバッグラベルの隠蔽と表示
	public void HideDebugLabels(bool hide)
	{
		// Passing true deactivates the NULL display panel; passing false shows it.
		_nullPanel.SetActive(!hide);
	}
}
