/*
 * Drives a debug overlay. Start stores the value of NativePlugin.GetSVNResivison, resets the FPS
 * counters and blanks all five labels. Each Update then refreshes an averaged FPS readout every
 * half second, the used heap in debug builds, and the session UID once it is nonzero. Update does
 * nothing until Start has set m_bInit.
 */
using UnityEngine;

/// <summary>
/// デバッグ専用UIスクリプト
/// </summary>
public class DebugInfoTxt : MonoBehaviour
{
    private const float updateInterval = 0.5f;

    // テキスト
    public UILabel _txtTopLeft;
    public UILabel _txtTopRight;
    public UILabel _txtBtmLeft;
    public UILabel _txtBtmRight;
    public UILabel _txtBtmRight2;

    float m_accum   = 0; 
	int   m_frames  = 0; 
	float m_timeleft= 0; 
	bool  m_bInit   = false;

    string _dispStr = string.Empty;

    string m_svnRevision = string.Empty;

	// Use this for initialization
	public void Start()
    {
        // SVNリビジョン取得
        this.m_svnRevision = NativePlugin.GetSVNResivison();

        this.m_accum = 0;
		this.m_frames = 0;
		this.m_timeleft= updateInterval;
        this.m_bInit = true;

        this._dispStr = string.Empty;
        _txtTopLeft.text = string.Empty;
        _txtTopRight.text = string.Empty;
        _txtBtmLeft.text = string.Empty;
        _txtBtmRight.text = string.Empty;
        _txtBtmRight2.text = string.Empty;
	}
	
	// Update is called once per frame
	public void Update()
    {
        // 非初期化時
        if (!this.m_bInit)
        {
            // スルー
            return;
        }

        // FPSの表示
        this.m_timeleft -= Time.deltaTime; 
		// Sums the per-frame rates, each scaled by timeScale. At timeScale 1, 30 frames of 1/60 s
		// make accum 1800, so the shown value is 1800 / 30 = 60.00.
		this.m_accum += Time.timeScale/Time.deltaTime;
        this.m_frames++;

        if (this.m_timeleft <= 0.0f) 
		{ 
			// ※ FPS 表示をカンマ区切りにするときは{0:#,##0}など
			this._dispStr = "FPS " + (this.m_accum/m_frames).ToString("f2");
            this._txtTopLeft.text = this._dispStr;

			// Resetting all three values starts a fresh half-second window, so each readout
			// averages only that window.
			m_timeleft = updateInterval;
			m_accum = 0f;
			m_frames = 0;
		}

        if (Debug.isDebugBuild)
        {
            // 使用メモリ表示
            float memMB = DebugUtils.getUsedMemoryMB();

            this._txtBtmRight.text = "Mem " + memMB.ToString("f2") + " MB";
        }

        // UID
        if (DataManager.session != null && DataManager.session.uid != 0)
        {
            this._txtTopRight.text = "UID:" + DataManager.session.uid;
        }
	}
}
