using System.Collections.Generic;

/// <summary>
/// The conquest (subjugation) event as the player plays it: the strongholds of the field, the
/// expeditions, the conquest parties, courage points and bravery time, and the results waiting to
/// be shown on the map.
/// </summary>
public class daConquest
{
	public ConquestUserData data;
	public ConquestParam[] param = new ConquestParam[0];
	public ConquestExpenditionData[] expendition = new ConquestExpenditionData[0];
	public PartyForm[] forms;
	public int nowFormIdx;
	public string total_point_reward_text;	// the event's end notice, shown once
	public List<ItemDetail> reward_item = new List<ItemDetail>();

	/// <summary>
	/// The stronghold chosen to attack, and whether as a full attack (1).
	/// </summary>
	public ConquestParam execCurrent;
	public int fullAttack;

	int _preBattleBaseId = -1;
	int _preReachedExpeditionCnt;
	bool _expedition;
	int _rewardPoint;
	int _rewardTotal;

	public daConquest()
	{
		forms = new PartyForm[PartyManager._maxPartySetNum];
		for( int i = 0; i < forms.Length; i++ )
		{
			forms[i] = new PartyForm();
			forms[i].mainForm = new long[]{ -1, -1, -1, -1 };
			forms[i].subForm = new long[]{ -1, -1 };
			forms[i].supMainForm = new long[]{ -1, -1, -1, -1 };
			forms[i].supSubForm = new long[]{ -1, -1 };
		}
	}

	/// <summary>
	/// The event the player's conquest data belongs to, else the one running now.
	/// </summary>
	public ConquestEventData getCoquestEventData()
	{
		if( data != null && DataManager.gameinfo.subjugation != null )
		{
			foreach( ConquestEventData ev in DataManager.gameinfo.subjugation )
			{
				if( ev.subjugation_id == data.subjugation_id )
				{
					return ev;
				}
			}
		}
		return getCurrentCoquestEventData();
	}

	/// <summary>
	/// The event running at the server time, or null.
	/// </summary>
	public ConquestEventData getCurrentCoquestEventData()
	{
		if( DataManager.gameinfo.subjugation == null )
		{
			return null;
		}
		int now = DataManager.getServerTime();
		foreach( ConquestEventData ev in DataManager.gameinfo.subjugation )
		{
			if( ev.event_start <= now && now < ev.event_end )
			{
				return ev;
			}
		}
		return null;
	}

	public bool isConquestPlayable()
	{
		ConquestEventData ev = getCurrentCoquestEventData();
		return ev != null && ev.isPlayable;
	}

	/// <summary>
	/// Night: the truce, when the strongholds cannot be attacked.
	/// </summary>
	public bool isDusk()
	{
		ConquestEventData ev = getCoquestEventData();
		return ev != null && ev.isDusk;
	}

	public ConquestParam findConquestParam(int baseId)
	{
		foreach( ConquestParam p in param )
		{
			if( p.base_id == baseId )
			{
				return p;
			}
		}
		return null;
	}

	public void execConquestTarget(ConquestParam target, int full)
	{
		execCurrent = target;
		fullAttack = full;
	}

	/// <summary>
	/// Seconds until courage is full; zero or less when it is.
	/// </summary>
	public int braveFillTime
	{
		get { return (data == null) ? 0 : data.cmdRefillTime - DataManager.getServerTime(); }
	}

	/// <summary>
	/// Courage now, counted as PlayerInfo.staminaNow counts AP: each missing point takes
	/// recovery_time, and a point partly back still counts as missing.
	/// </summary>
	public int braveNow
	{
		get
		{
			ConquestEventData ev = getCoquestEventData();
			if( ev == null )
			{
				return 0;
			}
			int now = ev.cmdMax;
			int fillTime = braveFillTime;
			if( fillTime > 0 && ev.recovery_time > 0 )
			{
				now = ev.cmdMax - (fillTime / ev.recovery_time);
				if( fillTime % ev.recovery_time != 0 )
				{
					now--;
				}
			}
			return now;
		}
	}

	/// <summary>
	/// Seconds of bravery time left.
	/// </summary>
	public int braveryTime
	{
		get
		{
			int t = (data == null) ? 0 : data.bravery_end - DataManager.getServerTime();
			return (t > 0) ? t : 0;
		}
	}

	public bool isbraveryTime
	{
		get { return braveryTime > 0; }
	}

	/// <summary>
	/// 1 when the attack is made in bravery time, as the entry request sends it.
	/// </summary>
	public int bravery
	{
		get { return isbraveryTime ? 1 : 0; }
	}

	/// <summary>
	/// Courage the chosen attack takes: a normal attack none, a full attack one, none in bravery time.
	/// </summary>
	public int useBraveNum
	{
		get { return (fullAttack == 1 && !isbraveryTime) ? 1 : 0; }
	}

	public PartyForm GetPartyForm(int idx)
	{
		if( forms == null || idx < 0 || idx >= forms.Length )
		{
			return null;
		}
		return forms[idx];
	}

	/// <summary>
	/// The party already fighting at the chosen stronghold, or -1.
	/// </summary>
	public int CurrentPartyIdx()
	{
		return (execCurrent == null) ? -1 : execCurrent.deck_id;
	}

	/// <summary>
	/// The party is fighting at some stronghold.
	/// </summary>
	public bool isExpeditionParty(int idx)
	{
		foreach( ConquestParam p in param )
		{
			if( p.deck_id == idx )
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The party is fighting at a stronghold other than the chosen one.
	/// </summary>
	public bool isExpeditionOtherField(int idx)
	{
		foreach( ConquestParam p in param )
		{
			if( p.deck_id == idx && (execCurrent == null || p.base_id != execCurrent.base_id) )
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// A card of the party is in another party that is fighting at a stronghold.
	/// </summary>
	public bool isExpenditionPartyMember(int idx)
	{
		PartyForm form = GetPartyForm(idx);
		if( form == null )
		{
			return false;
		}
		foreach( ConquestParam p in param )
		{
			PartyForm other = GetPartyForm(p.deck_id);
			if( other == null || p.deck_id == idx )
			{
				continue;
			}
			foreach( long card in Cards(form) )
			{
				if( card != -1 && new List<long>(Cards(other)).Contains(card) )
				{
					return true;
				}
			}
		}
		return false;
	}

	static IEnumerable<long> Cards(PartyForm form)
	{
		foreach( long[] slots in new long[][]{ form.mainForm, form.subForm, form.supMainForm, form.supSubForm } )
		{
			if( slots == null )
			{
				continue;
			}
			foreach( long card in slots )
			{
				yield return card;
			}
		}
	}

	public ConquestExpenditionData getCurrentExpenditionData()
	{
		ConquestEventData ev = getCoquestEventData();
		foreach( ConquestExpenditionData e in expendition )
		{
			if( ev == null || e.subjugation_id == ev.subjugation_id )
			{
				return e;
			}
		}
		return null;
	}

	/// <summary>
	/// The index of the block the expedition is in.
	/// </summary>
	public int getBlockNum(int expeditionCnt)
	{
		ConquestExpenditionData e = getCurrentExpenditionData();
		int num = 0;
		if( e != null )
		{
			for( int i = 0; i < e.blocks.Length; i++ )
			{
				if( e.blocks[i].start_expedition_cnt <= expeditionCnt )
				{
					num = i;
				}
			}
		}
		return num;
	}

	/// <summary>
	/// The enemy stages of an expedition.
	/// </summary>
	public List<ConquestStageInfo> getStageInfo(int expeditionCnt)
	{
		List<ConquestStageInfo> list = new List<ConquestStageInfo>();
		ConquestExpenditionData e = getCurrentExpenditionData();
		if( e != null && e.stage_info != null )
		{
			foreach( ConquestStageInfo info in e.stage_info )
			{
				if( info.expedition_cnt == expeditionCnt )
				{
					list.Add(info);
				}
			}
		}
		return list;
	}

	public int getLastExpenditionNum()
	{
		ConquestExpenditionData e = getCurrentExpenditionData();
		return (e == null) ? 0 : e.last_expedition_cnt;
	}

	/// <summary>
	/// The first-clear reward of the next expedition to reach, or null.
	/// </summary>
	public FirstClearReward getCurrentFirstClearReward()
	{
		ConquestExpenditionData e = getCurrentExpenditionData();
		if( e == null || e.first_clear_reward == null || data == null )
		{
			return null;
		}
		foreach( FirstClearReward r in e.first_clear_reward )
		{
			if( r.expedition_cnt == data.reached_expedition_cnt + 1 )
			{
				return r;
			}
		}
		return null;
	}

	/// <summary>
	/// The expedition just ended had been cleared before.
	/// </summary>
	public bool isAlreadyCleared()
	{
		return data != null && data.expedition_cnt < data.reached_expedition_cnt;
	}

	/// <summary>
	/// The stronghold fought last, whose end is still to be shown on the map (-1: none).
	/// </summary>
	public int getPreBattleBaseId()
	{
		return _preBattleBaseId;
	}

	public void setPreBattleBaseId(int baseId)
	{
		_preBattleBaseId = baseId;
	}

	/// <summary>
	/// Keeps the furthest expedition reached before the one played last (one less when that one is
	/// the furthest), so the expedition window can tell a newly reached one.
	/// </summary>
	public void setPreExpeditionCnt()
	{
		if( data == null )
		{
			_preReachedExpeditionCnt = 0;
			return;
		}
		_preReachedExpeditionCnt = (data.expedition_cnt > 0 && data.expedition_cnt >= data.reached_expedition_cnt) ? data.expedition_cnt - 1 : data.reached_expedition_cnt;
	}

	public int getPreeReachedExpeditionCnt()
	{
		return _preReachedExpeditionCnt;
	}

	/// <summary>
	/// An expedition's result is waiting to be shown.
	/// </summary>
	public bool isExpedition()
	{
		return _expedition;
	}

	public void setExpedition(bool flag)
	{
		_expedition = flag;
	}

	public int getRewardPoint()
	{
		return _rewardPoint;
	}

	public void setRewardPoint(int point, int total)
	{
		_rewardPoint = point;
		_rewardTotal = total;
	}

	/// <summary>
	/// What the expedition just ended brought.
	/// </summary>
	public List<ItemDetail> getRewardItem()
	{
		return reward_item;
	}

	/// <summary>
	/// A new list, so the window already showing the last one keeps it.
	/// </summary>
	public void resetRewardItem()
	{
		reward_item = new List<ItemDetail>();
	}
}
