using UnityEngine;

public class PanelSplashLogo : MonoBehaviour {

	/// <summary>
	/// Skip blocks CheckLogo so a pending Invoke cannot finish the splash a second time after a
	/// skip.
	/// </summary>
	public enum SplashStatus
	{
		Fadein,
		Show,
		Fadeout,
		Next,
		Skip,
	}

	public AppInit		_appInit;
	public float		_delay;
	public GameObject[]	_splashLogos;
	public UITexture[]	_resolutionCheck;

	private int _index;
	private SplashStatus _splashStatus = SplashStatus.Fadein;

	// Use this for initialization
	void Start ()
	{
		ResolutionSetting();
		ShowLogo();
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	public void ResolutionSetting()
	{
	}

	/// <summary>
	/// Each logo's animation calls this when it ends; the state saved before that picks the next
	/// step, and Skip falls through with no action.
	/// </summary>
	public void OnChangeStatus() //오브젝트 애니메이션 종료 후 호출
	{
		switch(_splashStatus)
		{
		case SplashStatus.Fadein:
			ShowLogo();
			break;
		case SplashStatus.Show:
			Invoke("CheckLogo", _delay);
			break;
		case SplashStatus.Fadeout:
			CheckLogo();
			break;
		case SplashStatus.Next:
			NextLogo();
			ShowLogo();
			break;
		}
	}

	public void ShowLogo()
	{
		_splashLogos[_index].SetActive(true);
		_splashStatus = SplashStatus.Show;
	}

	public void NextLogo()
	{
		_splashLogos[_index].SetActive(false); //Panel_Common 스플래시 껏다 키면 이벤트가 call됨.
		_splashStatus = SplashStatus.Fadein;
		++_index;
	}

	/// <summary>
	/// The last logo is never faded out; it hands over to DoneLogo while it is still visible.
	/// </summary>
	public void CheckLogo()
	{
		if(_splashStatus == SplashStatus.Skip)
			return;
		if(_index + 1 >= _splashLogos.Length)
		{
			DoneLogo();
		}
		else
		{
			_splashStatus = SplashStatus.Next;
			_splashLogos[_index].GetComponent<TweenAlpha>().Play(false);
		}
	}

	public void DoneLogo()
	{
		_splashStatus = SplashStatus.Skip;
		_appInit.DoneFadeLogo();
		Invoke("FinishLogo", 1);
	}

	public void FinishLogo()
	{
		_appInit.SetFinishLogo();
	}

	public void OnSkipSplash()
	{
		if(_splashStatus == SplashStatus.Skip)
		{
			return;
		}
		
		// The state is set before notifying _appInit so a second skip or a late CheckLogo returns
		// early.
		_splashStatus = SplashStatus.Skip;
		_appInit.DoneFadeLogo();
		_appInit.SetFinishLogo();
	}
}
