/*
 * Keeps its GameObject across scene loads; the static close hook is empty.
 */
using UnityEngine;
using Ionic.Zip;

public class SndDelegate : MonoBehaviour {
    private void Awake() {
        DontDestroyOnLoad(gameObject);
    }

    public static void onEventClose() {
    }
}
