/*
 * Shows the player's soul stone count on a UILabel, refreshed each time the object is enabled and
 * the soul stone request succeeds.
 */
using UnityEngine;

public class RefreshStone : MonoBehaviour {

    private UILabel label;
    
	// Use this for initialization
	void Start () {
        label = GetComponent<UILabel>();
	}

    void OnEnable()
    {
        DataManager.accessor.GetSoulStone((result) =>
        {
            if (DP_RESULT.DP_RESULT_SUCCESS == result)
            {
                UpdateStoneNum();
            }
        });
    }

    private void UpdateStoneNum()
    {
        // Label may still be unset if the callback fires before Start; a count of 12345 shows as x
        // 12,345.
        if (label)
            label.text = "x " + DataManager.user.player.soulStone.ToString("#,0");
    }
}
