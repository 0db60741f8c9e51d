using UnityEngine;
using System.Text;

/// <summary>
/// The list of stories the player can read again, of one kind: the campaign's, the events' (side
/// stories) or the characters'. Each line is a story's quests by name; a quest asked for (a web page's
/// GoScenario) is marked. Back asks the option sequence to close it ("CloseScenario").
/// </summary>
public class PanelScenario : MonoBehaviour
{
	public enum ScenarioType
	{
		Main,
		Event,
		Character,
		Max
	}

	public UILabel _txtTitle;
	public UILabel _txtList;

	private GameObject _parentObj;

	public void Initialize(GameObject parentObj, ScenarioType type, int selectedQuestId)
	{
		_parentObj = parentObj;
		gameObject.SetActive(true);
		_txtTitle.text = Localization.instance.Get("ID_UI_SCENARIO_" + type.ToString().ToUpper());

		EpisodeList[] stories = new EpisodeList[0];
		if (type == ScenarioType.Main)
		{
			stories = DataManager.episode.getCampaginEpisode();
		}
		else if (type == ScenarioType.Event)
		{
			stories = DataManager.episode.getSideStoryEpisode();
		}

		StringBuilder sb = new StringBuilder();
		foreach (EpisodeList story in stories)
		{
			if (story.hide || story.episode == null)
			{
				continue;
			}
			foreach (EpisodeInfo ep in story.episode)
			{
				foreach (int questId in ep.quest)
				{
					QuestDigest digest = DataManager.quest.findDigest(questId);
					sb.Append(questId == selectedQuestId ? "> " : string.Empty);
					sb.Append(digest != null ? digest.name : questId.ToString()).Append('\n');
				}
			}
		}
		_txtList.text = (sb.Length > 0) ? sb.ToString().TrimEnd('\n') : Localization.instance.Get("ID_MSG_NO_SCENARIO");
	}

	private void OnClickBack()
	{
		SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
		gameObject.SetActive(false);
		_parentObj.SendMessage("CloseScenario");
	}
}
