/*
 * Fills the warning overlay that the party-check panel shows when a party cannot start.
 * SetLimitedWarning builds a title and reason from a quest's entry restriction, and
 * SetConquestWarning uses fixed conquest messages. Both show _nullPanel and write the two labels;
 * Hide only hides the panel.
 */
using System.Collections.Generic;
using UnityEngine;

public class PanelPartyWarning : MonoBehaviour
{
	public GameObject _nullPanel;
	public UILabel _txtTitle;
	public UILabel _txtWarning;
	
	/// <summary>
	/// Indexed directly by job ID; the final empty entry keeps the indices in range for one more
	/// value.
	/// </summary>
	readonly string[] _jobTxt = new string[]{"战士", "弓手", "法师", "牧师", "骑士", string.Empty};
	/// <summary>
	/// Indexed directly by rarity value, and value 0 maps to an empty string.
	/// </summary>
	readonly string[] _rarityTxt = new string[]{string.Empty, "N", "HN", "R", "SR", "SSR", "UR"};
	
	void Awake()
	{
	}
	
	void Update()
	{
	}
	
	public void SetLimitedWarning(LimitBattleData limitData)
	{
		_nullPanel.SetActive(true);
		
		string titleStr = string.Empty;
		string subtitleStr = string.Empty;
		
		// A category not listed leaves the title empty, and the reason is then only the closing
		// line added after the switch.
		switch(limitData.category)
		{
		case LimitBattleType.cost:
			titleStr = "COST上限" + limitData.param.border + "的人物";
			
			subtitleStr = "由于队伍COST超过了出击条件的COST\n";
			subtitleStr += "因此无法出击。\n";
			break;
		case LimitBattleType.job:
			int[] gettedArray = limitData.param.enable_jobs;
			List<int> list = new List<int>(6);
			List<int> notgetList = new List<int>(6);
			for(int i = 0; i < gettedArray.Length; i++)
			{
				list.Add(gettedArray[i]);
			}

			// Collects every job from 0 up to MAX that is not allowed, leaving out ALMIGHTY.
			for(int i = 0; i < (int)JOB_TYPE.MAX; i++)
			{
				if(i == (int)JOB_TYPE.ALMIGHTY)
				{
					continue;
				}
				
				if(list.Contains(i) == false)
				{
					notgetList.Add(i);
				}
			}
			
			// Names the shorter list: allowed jobs with a limited suffix, or barred jobs with an
			// unusable suffix. With three allowed out of five considered, the two barred jobs are
			// shown.
			if(list.Count <= notgetList.Count)
			{
				for(int i = 0; i < list.Count; i++)
				{
					titleStr += _jobTxt[list[i]];
					if(i < list.Count - 1)
					{
						titleStr += "・";
					}
				}
				titleStr += "限定任务";
			}
			else
			{
				for(int i = 0; i < notgetList.Count; i++)
				{
					titleStr += _jobTxt[notgetList[i]];
					if(i < notgetList.Count - 1)
					{
						titleStr += "・";
					}
				}
				titleStr += "无法使用";
			}
			
			subtitleStr = "没有符合职业条件的卡片\n";
			subtitleStr += "在队伍内。\n";
			break;
		case LimitBattleType.rarity:
			if(limitData.param.compare == LimitParamType.specific)
			{
				titleStr = _rarityTxt[limitData.param.rarity] + "限定卡片的任务";
			}
			else
			{
				titleStr = "能力" + _rarityTxt[limitData.param.rarity] + "以下限定的任务";
			}
			
			subtitleStr = "没有无法能力条件的卡片\n";
			subtitleStr += "在队伍内。\n";
			break;
		case LimitBattleType.characost:
			if(limitData.param.compare == LimitParamType.specific)
			{
				titleStr = "角色COST" + limitData.param.border + "限定的任务";
				
				subtitleStr = "因为存在不满足COST的出击条件的角色存在\n";
				subtitleStr += "无法出击。\n";
			}
			else if(limitData.param.compare == LimitParamType.under)
			{
				titleStr = "角色COST上限" + limitData.param.border + "的任务";
				
				subtitleStr = "由于存在超过COST出击条件的角色存在\n";
				subtitleStr += "无法出击。\n";
			}
			else
			{
				titleStr = "角色COST下限" + limitData.param.border + "的任务";
				
				subtitleStr = "由于存在未达到COST出击条件的角色存在\n";
				subtitleStr += "无法出击。\n";
			}
			
			break;
		case LimitBattleType.home:
			string names = string.Empty;
			bool isTop = true;
			// Home IDs that find does not resolve are skipped, and only the names that resolve are
			// joined with the separator.
			for(int i = 0; i < limitData.param.home.Length; i++)
			{
				HomeDesc desc = DataManager.home.find(limitData.param.home[i]);
				if(desc != null)
				{
					if(!isTop)
					{
						names += "・";
					}
					names += "「" + desc.name + "」";
					isTop = false;
				}
			}
			
			titleStr = names + "所属限定的任务";
			
			subtitleStr = "由于存在不满足所属出击条件的角色存在\n";
			subtitleStr += "无法出击。\n";
			break;
		}
		
		// Every restriction message ends with this same request to rebuild the party.
		subtitleStr += "请根据条件编成队伍";
		
		_txtTitle.text = titleStr;
		_txtWarning.text = subtitleStr;
	}

    //新拡張
	public void SetConquestWarning(ConquestWarningType type)
	{
		_nullPanel.SetActive(true);
		
		string titleStr = string.Empty;
		string subtitleStr = string.Empty;
		
		// An unlisted type leaves both labels empty while the panel is still shown.
		switch(type)
		{
		case ConquestWarningType.ExpeditionParty:
			titleStr = "出击中的部队";
			
			subtitleStr = "由于已经前往其他据点\n";
			subtitleStr += "无法出击。";
			break;
		case ConquestWarningType.ExpeditionMember:
			titleStr = "存在出击中的角色";
			
			subtitleStr = "所选的讨伐队中\n";
			subtitleStr += "存在已经向其他敌方出击的角色。\n";
			subtitleStr += "重新编成队伍，或者选择其他的队伍。";
			break;
		case ConquestWarningType.EmptyParty:
			titleStr = "没有编成讨伐队";
			
			subtitleStr = "讨伐战中使用专用队伍的【讨伐队】。\n";
			subtitleStr += "请从左下的「讨伐队编成」中\n";
			subtitleStr += "编成讨伐队。";
			break;
		}
		
		_txtTitle.text = titleStr;
		_txtWarning.text = subtitleStr;
	}
	
	public void Hide()
	{
		_nullPanel.SetActive(false);
	}
}
