/*
 * Forwards game events to FoxPlugin. OnPause ends the session when pausing and starts it when
 * resuming. Each other method sends an LTV event with a FoxCVID number and the current session uid
 * as text; ProceedStory and PurchaseStone first call addParameter with one named value. Every
 * method carries Conditional("_USE_FOX_"), so calls to them are dropped wherever that symbol is
 * not defined.
 */
using UnityEngine;

using FoxSDK;
using FoxSDK.LtvContainer;

public class FoxSupport {
    /// <summary>
    /// Each value is cast to int and passed as the first argument of sendLtv.
    /// </summary>
    enum FoxCVID:int{
        CreateAccount = 637,
        TutorialStart = 774,
        TutorialClear = 775,
        PurchaseStone = 776,
        ProceedStory = 777
    }

    [System.Diagnostics.ConditionalAttribute("_USE_FOX_")]
    public static void OnPause(bool pause) {
        if (pause) {
            FoxPlugin.sendEndSession();
        }
        else {
            FoxPlugin.sendStartSession();
        }
    }

    [System.Diagnostics.ConditionalAttribute("_USE_FOX_")]
    public static void CreateAccount()
    {
        FoxPlugin.sendLtv((int)FoxCVID.CreateAccount, DataManager.session.uid.ToString());
    }

    [System.Diagnostics.ConditionalAttribute("_USE_FOX_")]
    public static void TutorialStart()
    {
        FoxPlugin.sendLtv((int)FoxCVID.TutorialStart, DataManager.session.uid.ToString());
    }

    [System.Diagnostics.ConditionalAttribute("_USE_FOX_")]
    public static void TutorialClear()
    {
        FoxPlugin.sendLtv((int)FoxCVID.TutorialClear, DataManager.session.uid.ToString());
    }

    [System.Diagnostics.ConditionalAttribute("_USE_FOX_")]
    public static void ProceedStory(int section)
    {
        // The story section is added as the "Story" parameter before sendLtv is called.
        FoxPlugin.addParameter("Story", section.ToString());
        FoxPlugin.sendLtv((int)FoxCVID.ProceedStory, DataManager.session.uid.ToString());
    }

    [System.Diagnostics.ConditionalAttribute("_USE_FOX_")]
    public static void PurchaseStone(int type)
    {
        // The stone type is added as the "Stone" parameter before sendLtv is called.
        FoxPlugin.addParameter("Stone", type.ToString());
        FoxPlugin.sendLtv((int)FoxCVID.PurchaseStone, DataManager.session.uid.ToString());
    }
}
