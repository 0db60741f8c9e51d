using System.Collections.Generic;

/// <summary>
/// Reads a drama script (Resources/Data/Drama/...) into its parts. A line "@tag" starts a part
/// (a bar's talk, a quest's story before ("1") or after ("2") its battle); in a part, the lines up
/// to a blank line make one dialog, shown as one page. Lines starting with "//" are comments.
/// </summary>
public class EventParser
{
	public class EventData
	{
		public string _dialog;
	}

	public class QuestData
	{
		public string _tag;
		public List<EventData> _eventList = new List<EventData>();
	}

	private List<QuestData> _questList = new List<QuestData>();

	public EventParser(string text)
	{
		QuestData quest = null;
		List<string> lines = new List<string>();
		foreach (string raw in text.Replace("\r", string.Empty).Split('\n')) {
			string line = raw.Trim();
			if (line.StartsWith("//")) {
				continue;
			}
			if (line.StartsWith("@") || line.Length == 0) {
				AddDialog(quest, lines);
				if (line.Length > 0) {
					quest = new QuestData();
					quest._tag = line.Substring(1).Trim();
					_questList.Add(quest);
				}
				continue;
			}
			lines.Add(line);
		}
		AddDialog(quest, lines);
	}

	private static void AddDialog(QuestData quest, List<string> lines)
	{
		if (quest != null && lines.Count > 0) {
			EventData ev = new EventData();
			ev._dialog = string.Join("\n", lines.ToArray());
			quest._eventList.Add(ev);
		}
		lines.Clear();
	}

	/// <summary>The part of that tag; a part tagged "empty" with no dialog when the script lacks it.</summary>
	public QuestData GetQuestData(string tag)
	{
		foreach (QuestData quest in _questList) {
			if (quest._tag == tag) {
				return quest;
			}
		}
		QuestData empty = new QuestData();
		empty._tag = "empty";
		return empty;
	}
}
