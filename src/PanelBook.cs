/*
 * Drives the background book's opening and page effects as a small state machine held in
 * _animState. OpenBookCover starts the cover, spread and edge animations and sets OpenCover.
 * Update then polls the cover controller to step through OpenLeftSide to BookOpen, showing the
 * page objects and then the left page. The fade methods hand work to the page effect, using the
 * page type last chosen by OpenBookCover or FlipPage, and Update moves to FadeDone once both sides
 * report done. The type set earlier with SetPageType decides which spread animation OpenBookCover
 * plays.
 */
using UnityEngine;

/// <summary>
/// 背景にある本のコントローラー
/// </summary>
public class PanelBook : MonoBehaviour {
	/// <summary>
	///  見開きアニメーション状態
	/// </summary>
	public enum BookAnimState
	{
		OpenCover = 0,		// 見開きアニメーション再生中
		OpenLeftSide,		// 左ページフェードイン
		BookOpen,			// 見開きマスクなど
		PageFadeIn,
		PageFadeOut,
		FadeDone,
		FlipPage,
		FlipDone,
		/// <summary>
		/// Max means no state. Awake starts here, so Update's switch matches nothing until
		/// OpenBookCover or a fade method sets a real state.
		/// </summary>
		Max,
	};

	/// <summary>
	/// 本の種類
	/// </summary>
	public enum BookPageType
	{
		Dark = 0,
		White,
		/// <summary>
		/// Max means no type chosen yet. Awake gives it to both the current type and the flip type.
		/// </summary>
		Max,
	};

	public BookController		_bookCover;			// 本の表紙コントローラ
	public PanelPageEffect		_bookPageEffect;	// 本ページのコントローラ
	public GameObject			_nullPageWhite;		// 白い本の見開きページ
	public GameObject			_nullPageDark;		// 黒い本の見開きページ
	public Animation			_leftEdgeAnim;		// 見開きオブジェクトのアニメーション

	/// <summary>
	/// Taken from the two spread objects in Awake. Each object needs an Animation component,
	/// because OpenBookCover and ForceOpenBook call Play and Stop on these directly.
	/// </summary>
	Animation					_pageAnimWhite;		// 白い本ページアニメーション
	Animation					_pageAnimDark;		// 黒い本ページアニメーション
	BookPageType				_curPageType;		// 現在表示中の本の種類
	/// <summary>
	/// This type is passed to the page effect in every fade and fade check. It is set by
	/// OpenBookCover and FlipPage, so a fade started after FlipPage uses the newly flipped type.
	/// </summary>
	BookPageType				_flipPageType;		// 最後にめくったページの種類
	BookAnimState				_animState;			// 見開きアニメ－ション状態
	PanelPageEffect.PageSide	_curFlipSide;		// 最後にめくった方向

	// Use this for initialization
	void Awake()
	{
		// 白い本と黒い本の表示オブジェクトに、アニメーションがついているのを取得
		_pageAnimWhite	= _nullPageWhite.GetComponent<Animation>();
		_pageAnimDark	= _nullPageDark.GetComponent<Animation>();

		// 本の表紙オブジェクトを非表示にする
		_bookCover.gameObject.SetActive(false);
		_bookPageEffect.EnablePages(false);		// 上下ページオブジェクトを非表示にする

		// 白い本、黒い本の表示オブジェクトを非表示にする
		_nullPageWhite.SetActive(false);
		// Everything starts hidden. OpenBookCover, SetPageType and the fade methods turn the
		// pieces back on.
		_nullPageDark.SetActive(false);

		_curPageType	= BookPageType.Max;		// 現在表示中の本タイプを初期化
		_flipPageType	= BookPageType.Max;		// ページめくりタイプを初期化
		_animState		= BookAnimState.Max;	// 見開きアニメ－ション状態を初期化
		_curFlipSide	= PanelPageEffect.PageSide.Max;	// 最後にめくった方向を初期化
	}

	void Update()
	{
		// BookOpen, FadeDone, Max and the flip states have no case here and act as resting states.
		// Nothing changes until a public method sets _animState again.
		switch( _animState )
		{
			// 見開きアニメ－ション再生中
			case BookAnimState.OpenCover:
			{
				// The page objects become visible only once the cover controller reports ready,
				// not at the moment OpenBookCover starts the cover.
				if(_bookCover.IsReady())
				{
					_bookPageEffect.EnablePages(true);	// 上下ページオブジェクトを表示にする
					_animState = BookAnimState.OpenLeftSide;
				}
				break;
			}

			// 見開きアニメ再生完了
			case BookAnimState.OpenLeftSide:
			{
				// 表紙が開き切っていたら
				if(_bookCover.IsOpened())
				{
					// HideCover runs on every frame the cover is open while the edge animation is
					// still playing, not just once.
					_bookCover.HideCover();	// 本表紙オブジェクトを非表示にする
				}

				// 表紙が開き切り、見開きページアニメが終了したら
				if(_leftEdgeAnim.isPlaying == false && _bookCover.IsOpened())
				{
					_bookPageEffect.SetPageVisible(PanelPageEffect.PageSide.LeftSide, _flipPageType);	// 左ページ可視化
					_animState = BookAnimState.BookOpen;
				}
				break;
			}

			// ページフェード途中
			case BookAnimState.PageFadeIn:
			case BookAnimState.PageFadeOut:
			{
				// 見開き上下ページフェード完了
				if(_bookPageEffect.IsFadeDone(PanelPageEffect.PageSide.LeftSide, _flipPageType ) &&
				   _bookPageEffect.IsFadeDone(PanelPageEffect.PageSide.RightSide, _flipPageType ) )
				{
					// Only a fade-out disables the page objects when it finishes. A finished
					// fade-in leaves them enabled.
					if( _animState == BookAnimState.PageFadeOut )
					{
						_bookPageEffect.EnablePages(false);
					}
					_animState = BookAnimState.FadeDone;
				}
				break;
			}
		}
	}

	/// <summary>
	/// 見開きを開く
	/// </summary>
	public void OpenBookCover()
	{
		_bookCover.gameObject.SetActive(true);	// 本表紙オブジェクトを表示にする
		// If _curPageType is still Max, neither branch runs. No spread animation plays and
		// _flipPageType keeps its old value, but the edge animation still plays and the state
		// still becomes OpenCover.
		_bookCover.OpenBook();

		// 現在表示中の本の種類が白い本の場合
		if(_curPageType == BookPageType.White)
		{
			// Reapplying the current type re-activates its spread object before its animation is
			// played.
			SetPageType( BookPageType.White );
			_pageAnimWhite.Play();				// 白い見開きページアニメを再生
			_flipPageType = BookPageType.White;	// ページめくりタイプを白にする
		}
		// 現在表示中の本の種類が黒い本の場合
		else if( _curPageType == BookPageType.Dark)
		{
			SetPageType( BookPageType.Dark );
			_pageAnimDark.Play();				// 黒い見開きページアニメを再生
			_flipPageType = BookPageType.Dark;	// ページめくりタイプを黒にする
		}
		_leftEdgeAnim.Play();					// 見開きオブジェクトのアニメーションを再生
		_animState = BookAnimState.OpenCover;	// 見開きアニメ状態を、開いているにする
	}

	/// <summary>
	/// Stops each opening animation and samples its clip at clip length, which leaves the object
	/// posed on the final frame. _animState is not touched, so Update carries on from whatever
	/// state was current.
	/// </summary>
	public void ForceOpenBook()
	{
		_bookCover.ForceOpen();
		// 現在表示中の本の種類が白い本の場合
		if(_curPageType == BookPageType.White)
		{
			_pageAnimWhite.Stop();
			_pageAnimWhite.gameObject.SampleAnimation(_pageAnimWhite.clip, _pageAnimWhite.clip.length);
		}
		// 現在表示中の本の種類が黒い本の場合
		else if( _curPageType == BookPageType.Dark)
		{
			_pageAnimDark.Stop();
			_pageAnimDark.gameObject.SampleAnimation(_pageAnimDark.clip, _pageAnimDark.clip.length);
		}
		_leftEdgeAnim.Stop();
		_leftEdgeAnim.gameObject.SampleAnimation(_leftEdgeAnim.clip, _leftEdgeAnim.clip.length);
	}

	/// <summary>
	/// ページタイプをセットする
	/// </summary>
	/// <param name="type">ページタイプ</param>
	public void SetPageType(BookPageType type)
	{
		// Any other value, such as Max, matches neither case. Both objects keep their visibility,
		// but _curPageType is still overwritten.
		switch(type)
		{
			case BookPageType.Dark:
			{
				_nullPageWhite.SetActive(false);	// 白い本を非表示にする
				_nullPageDark.SetActive(true);		// 黒い本を表示にする
				break;
			}
			case BookPageType.White:
			{
				_nullPageWhite.SetActive(true);		// 白い本を表示にする
				_nullPageDark.SetActive(false);		// 黒い本を非表示にする
				break;
			}
		}
		_curPageType = type;	// 現在表示中の本タイプを更新
	}

	/// <summary>
	/// 最後にセットしたページタイプを取得する
	/// </summary>
	public BookPageType GetCurrentPageType()
	{
		return _curPageType;
	}

	/// <summary>
	/// ページフェードインを開始する
	/// </summary>
	/// <param name="duration">フェードイン時間</param>
	/// <param name="delayLeft">左ページフェードイン遅れ時間</param>
	/// <param name="delayRight">右ページフェードイン遅れ時間</param>
	public void StartPageFadeIn(float duration, float delayLeft, float delayRight)
	{
		_bookPageEffect.EnablePages(true);	// 上下ページオブジェクトを表示にする
		// A negative delay skips that side. For example, delayLeft -1 with delayRight 0 fades only
		// the right page, starting at once.
		if( 0.0f <= delayLeft )
		{
			// 左ページフェードイン開始
			_bookPageEffect.PageFadeIn(PanelPageEffect.PageSide.LeftSide, _flipPageType, duration, delayLeft );
		}
		if( 0.0f <= delayRight)
		{
			// 右ページフェードイン開始
			_bookPageEffect.PageFadeIn(PanelPageEffect.PageSide.RightSide, _flipPageType, duration, delayRight );
		}
		// The state is set even when both delays are negative. Update still waits on IsFadeDone
		// for both sides.
		_animState = BookAnimState.PageFadeIn;	// 見開きアニメ状態を、ページフェードインにする
	}

	/// <summary>
	/// ページフェードアウトを開始する
	/// </summary>
	/// <param name="duration">フェードアウト時間</param>
	/// <param name="delayLeft">左ページフェードアウト遅れ時間</param>
	/// <param name="delayRight">右ページフェードアウト遅れ時間</param>
	public void StartPageFadeOut(float duration, float delayLeft, float delayRight)
	{
		// The page objects are enabled first, because a finished fade-out disables them in Update.
		_bookPageEffect.EnablePages(true);	// 上下ページオブジェクトを表示にする
		if( 0.0f <= delayLeft )
		{
			// 左ページフェードアウト開始
			_bookPageEffect.PageFadeOut(PanelPageEffect.PageSide.LeftSide, _flipPageType, duration, delayLeft );
		}
		if( 0.0f <= delayRight)
		{
			// 右ページフェードアウト開始
			_bookPageEffect.PageFadeOut(PanelPageEffect.PageSide.RightSide, _flipPageType, duration, delayRight );
		}
		_animState = BookAnimState.PageFadeOut;	// 見開きアニメ状態を、ページフェードアウトにする
	}

	/// <summary>
	/// ページフェード完了調べる
	/// </summary>
	/// <param name="side">ページ左右位置</param>
	/// <returns>true:ページフェード完了</returns>
	public bool IsFadeDone( PanelPageEffect.PageSide side )
	{
		// Outside the two fade states this reports done for any side, so callers can poll it at
		// any time.
		if(_animState == BookAnimState.PageFadeIn || _animState == BookAnimState.PageFadeOut)
		{
			return _bookPageEffect.IsFadeDone( side, _flipPageType );
		}
		return true;
	}

	/// <summary>
	/// ページめくり開始
	/// </summary>
	/// <param name="side">ページ左右位置</param>
	/// <param name="pageType">更新後に表示する本のタイプ</param>
	/// <param name="delay">ページめくり開始遅れ時間</param>
	public void FlipPage( PanelPageEffect.PageSide side, BookPageType pageType, float delay )
	{
		// The new type is only stored here; the next fade methods use it. _animState is left
		// unchanged.
		_bookPageEffect.FlipPage(side, delay);
		_curFlipSide	= side;		// 最後にめくった方向を更新する
		_flipPageType	= pageType;	// ページめくりタイプをセットする
	}

	/// <summary>
	/// 最後にめくったページの方向を取得する
	/// </summary>
	/// <returns>左右位置</returns>
	public PanelPageEffect.PageSide GetCurrentPageFlipSide()
	{
		return _curFlipSide;
	}

	/// <summary>
	/// ページめくり（ごろごろ）が終わっているか調べる
	/// </summary>
	public bool IsFlipDone()
	{
		// Delegates entirely to the page effect; _curFlipSide plays no part in it.
		return _bookPageEffect.IsFlipDone();
	}

	/// <summary>
	/// 見開きアニメ状態を返す
	/// </summary>
	public BookAnimState GetBookState()
	{
		return _animState;
	}

}
