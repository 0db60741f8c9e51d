/*
 * Exposes a write-only News property that sets the attached label's text.
 */
using UnityEngine;

public class HeadLine : MonoBehaviour {
    public UILabel _news;

// Properties
// ----------
    public string News {
        set { _news.text = value; }
    }

	void Start () {
	}

	void Update () {
	}
}
