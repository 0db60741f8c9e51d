/*
 * Drives one simulated game client through login and two tutorial requests to a server, then
 * destroys its own GameObject. Update runs a state machine: each action state starts its coroutine
 * once and moves to a matching _wait state, and the coroutine sets the next action state when the
 * server responds. Work must be called first to set the bot's name and host and to leave the idle
 * init state. The login payload is a JSON device description built from Unity SystemInfo and
 * NativePlugin values, and its UUID comes from a static field shared by every BotClient.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class BotClient : MonoBehaviour
{

    /// <summary>
    /// States come in pairs: an action state starts a coroutine, and only that coroutine moves the
    /// bot out of the matching _wait state.
    /// </summary>
    public enum BotState
    {
        init,
        login,
        login_wait,
        tutorialStep0,
        tutorialStep0_wait,
        tutorialStep1,
        tutorialStep1_wait,
        done

    }

    /// <summary>
    /// Starts as init, the first enum member, so Update does nothing until Work runs.
    /// </summary>
    BotState _state;
    /// <summary>
    /// Work appends the index, so index 3 gives "BOT_3"; TutorialStep1 sends this as both the name
    /// and the hero.
    /// </summary>
    string _name = "BOT_";
    string _hostIP = string.Empty;
    void Update()
    {
        switch (_state)
        {
            case BotState.init:
                break;

            case BotState.login:
                // The state changes in the same frame as the coroutine starts, so the coroutine is
                // started only once and not every frame.
                StartCoroutine(login());
                _state = BotState.login_wait;
                break;

            case BotState.login_wait:
                break;


            case BotState.tutorialStep0:
                StartCoroutine(TutorialStep0());
                _state = BotState.tutorialStep0_wait;
                break;

            case BotState.tutorialStep0_wait:
                break;

            case BotState.tutorialStep1:
                StartCoroutine(TutorialStep1());
                _state = BotState.tutorialStep1_wait;
                break;

            case BotState.tutorialStep1_wait:
                break;
                

            case BotState.done:
                Debug.Log("#### Bot Work Finish"); 
                // Reached only after TutorialStep1 sets done, so each bot is removed once its
                // whole sequence has finished.
                DestroyImmediate(gameObject);
                break;
        }
    }

    #region LobbyLoad
    public void Work(int index, string hostIP)
    {
        _name += index.ToString();

        _hostIP = hostIP;
        _state = BotState.login;
    }


    public System.Collections.IEnumerator login()
    {
        ReNewUUID();
        var devinfo = CreateDeviceInfo();

        var form = new WWWForm();
        form.AddField("param", devinfo);
        // The using block disposes the client once the coroutine leaves it, after the response has
        // been handled.
        using (var wc = WebClient.Post(_hostIP, "/session/login", form, ErrorRetry.Infinite))
        {

            yield return StartCoroutine(wc.WaitAPIResponse(false, false, true));

            var result = wc.jsonData as Dictionary<string, object>;
            // Without a "session" (the login's, as checkLogin reads it) the state stays login_wait, so this
            // bot neither goes on nor is destroyed.
            if (result.ContainsKey("session"))
            {
                // The login check runs on the whole response before the same dictionary is
                // dispatched as server data.
                DataManager.accessor.provider.checkLogin(result);
                DataManager.accessor.dispatchServerData(result);
                _state = BotState.tutorialStep0;
            }
                


        }
    }

    public System.Collections.IEnumerator TutorialStep0()
    {
        string strCommand = string.Format("/tutorial?tid=0");
        using (var wc = WebClient.Post(_hostIP, strCommand, null, ErrorRetry.Infinite))
        {
            yield return StartCoroutine(wc.WaitAPIResponse(true, false, true));

            // Moves on without looking at the response body.
            _state = BotState.tutorialStep1;
        }
    }

    public System.Collections.IEnumerator TutorialStep1()
    {
        // EscapeUriString percent-encodes characters that are unsafe in a URI; a name of "BOT_"
        // plus digits passes through unchanged.
        string strCommand = string.Format("/tutorial?tid=1&name={0}&hero={1}", Uri.EscapeUriString(_name), Uri.EscapeUriString(_name));
        using (var wc = WebClient.Post(_hostIP, strCommand, null, ErrorRetry.Infinite))
        {
            yield return StartCoroutine(wc.WaitAPIResponse(false, false, true));
            _state = BotState.done;
        }
    }
    #endregion LobbyLoad

    #region Copy DataManager Logic
    
    /// <summary>
    /// Static, so every BotClient in the process reads the value written by the latest NativePlugin
    /// callback.
    /// </summary>
    static string UUID = null;
    public static readonly System.DateTime unixEpoch = new System.DateTime(1970,1,1,0,0,0, System.DateTimeKind.Utc);
    static bool EnableUUID = false;
    /// <summary>
    /// Deletes any stored "UUID" key and has DataManager issue a new one, then has NativePlugin
    /// write its value into the static UUID that GetUUID returns to CreateDeviceInfo.
    /// </summary>
    private void ReNewUUID()
    {
        if (PlayerPrefs.HasKey("UUID"))
        {
            PlayerPrefs.DeleteKey("UUID");
        }

        DataManager.IssueUUID();

        NativePlugin.GetUUID(false, (ret, uuid) =>
        {
            UUID = uuid;
            Debug.Log(uuid);
        });
    }

    /// <summary>
    /// Returns JSON with an App section (version 0, optional revision, time in seconds as a string)
    /// and a Device section. "Rev" is added only when NativePlugin returns a non-null revision, and
    /// "OS" is always "2".
    /// </summary>
    public string CreateDeviceInfo()
    {

        Dictionary<string, object> root = new Dictionary<string, object>();

        Dictionary<string, object> App = new Dictionary<string, object>();

        root["App"] = App;

        App["Ver"] = 0;
        if (NativePlugin.GetSVNResivison() != null)
            App["Rev"] = NativePlugin.GetSVNResivison();
        App["TM"] = getUnixTime().ToString();

        Dictionary<string, object> dic = new Dictionary<string, object>();
        root["Device"] = dic;
        dic["DeviceModel"] = SystemInfo.deviceModel;
        dic["Processor"] = SystemInfo.processorType;
        dic["Graphics"] = SystemInfo.graphicsDeviceName;
        dic["OSVer"] = SystemInfo.operatingSystem;
        dic["UUID"] = GetUUID();
        dic["RAM"] = SystemInfo.systemMemorySize;
        dic["VRAM"] = SystemInfo.graphicsMemorySize;
        string token = NativePlugin.GetGCMRegistrationId();
        dic["OS"] = "2";
        dic["Token"] = token;
        string json = MiniJSON.Json.Serialize(root);
        return json;
    }

    public string GetUUID()
    {
        return UUID;
    }
    public int getUnixTime()
    {
        // For example, 90.7 seconds after the epoch gives 90, because the int cast drops the
        // fraction.
        TimeSpan unixNowSpan = DateTime.UtcNow - unixEpoch;
        return (int)unixNowSpan.TotalSeconds;
    }
    #endregion Copy DataManager Logic

}
