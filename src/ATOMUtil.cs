using UnityEngine;

/// <summary>
/// ATOM に関している便利メソッドを持っているUtilクラス
/// </summary>
public class ATOMUtil : MonoBehaviour {

    /// <summary>
    /// Checks the scheme.
    /// </summary>
    /// <returns><c>true</c>, if scheme was checked, <c>false</c> otherwise.</returns>
    public static bool CheckScheme(){
        #if UNITY_IPHONE
		string     scheme = Application.absoluteURL;
        if (!string.IsNullOrEmpty(scheme)) {
            PlayerPrefs.SetString("AtomScheme", scheme);
        }
        return PlayerPrefs.HasKey("AtomScheme");
		#elif UNITY_ANDROID
		AndroidJavaClass unity = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
		AndroidJavaObject activity = unity.GetStatic<AndroidJavaObject> ("currentActivity");
		AndroidJavaObject Intent = activity.Call<AndroidJavaObject>("getIntent");
		if (null != Intent) {
			string Action = Intent.Call<string> ("getAction");
			if (Action == "android.intent.action.VIEW") {
				AndroidJavaObject uri = Intent.Call<AndroidJavaObject> ("getData");
				if (null != uri) {
					string url = uri.Call<string>("toString");
					if (url.Contains("atom://")) {
						PlayerPrefs.SetString("AtomScheme", url);
						Intent.Call<AndroidJavaObject>("setAction",new object[]{string.Empty});
					}
				}
			}
		}
		return PlayerPrefs.HasKey("AtomScheme");
		#else
        return false;
        #endif
    }

    public static void CheckReward(PanelCommonDialog dlg, System.Action<bool> callback) {

        dlg.SetCommonDialog((r) => { }, PanelCommonDialog.TitleType.TextOnly,
            "奖励情报的确认", "有新的奖励情报。\n正在确认数据，请稍候", false, false);
        string rewardError = "奖励情报未能正确取得。\n请再试一次";

        string scheme = PlayerPrefs.GetString("AtomScheme");
        string urlBase = "com.dorbetor.chronicle.atom://";
        if(!scheme.Contains(urlBase)) {
            SequenceManager.ShowProgressIcon(false);
            showDialog(dlg, callback, rewardError);
            return;
        }
        string rmsg = scheme.Substring(urlBase.Length);

        DataManager.accessor.checkATOMReward((res, msg) => {
            SequenceManager.ShowProgressIcon(false);
            if(res != DP_RESULT.DP_RESULT_OK || msg == null) {
                msg = rewardError;
            }

            showDialog(dlg, callback, msg);

        }, rmsg);
    }

    private static void showDialog(PanelCommonDialog dlg, System.Action<bool> callback, string msg) {

        dlg.SetCommonDialog((ret) => {
            PlayerPrefs.DeleteKey("AtomScheme");
            dlg.Dismiss(); dlg = null;
            callback.Invoke(ret);

        }, PanelCommonDialog.TitleType.TextOnly,
           "奖励情报的确认", msg, true, false);

        dlg.SetOKButtonTxt("OK");
    }


}
