using UnityEngine;

/// <summary>
/// A text banner on the home screen for the first playable quest of a chain story: it names the
/// quest and where it is played. A tap reports the banner to the home screen.
/// </summary>
public class TopBannerChain : MonoBehaviour
{
	public UILabel _txtQuestName;
	public UILabel _txtPlaceName;

	private GameObject _parentObj;
	private BannerInfo _info;

	public void Initialize(GameObject parent, BannerInfo info)
	{
		_parentObj = parent;
		_info = info;

		QuestDigest quest = DataManager.quest.findDigest(info.quest_id);
		_txtQuestName.text = (quest != null) ? quest.name : string.Empty;
		daAreaInfo area = DataManager.map.getAreaInfo(info.area_id);
		daPlaceInfo place = (area != null) ? area.getPlace(info.place_id) : null;
		_txtPlaceName.text = (place != null) ? area.name + "・" + place.name : string.Empty;
	}

	private void Tap()
	{
		_parentObj.SendMessage("SelectBanner", _info);
	}
}
