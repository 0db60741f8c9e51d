/*
 * Holds one player's profile and inventory: level and experience, stamina and power caps with
 * refill timestamps, an item-count table, owned cards and party formations. Cards are found by
 * their idx serial, and formation arrays store those serials with -1 as an empty slot, so the
 * formation and party methods resolve slots through GetCardIDByIndex against the card array.
 * Current stamina and power are not stored; they are derived from the refill timestamps and the
 * server clock from DataManager. Small data classes used with the player record follow, including
 * PartyForm, which holds the four slot arrays of one party set.
 */
using UnityEngine;
using MiniJSON;


public class PlayerInfo 
{

	public static readonly string INIT_COMMENT = "请多多指教";
	public string name;
	public string heroName;
	public string comment;
	public string open_id;
	public string birth_year;
	public string birth_month;
	public string year_month;	// 年月チェック(BiRoom)
	public	int		amount;
	public	int		lv;
	public	int		exp;
	public	int		disp_exp;
	public	int		next_exp;
	public	int		friendCnt;
	public	int		friendMax;
	public	int		staminaMax;
	/// <summary>
	/// Server timestamp at which stamina is full again; staminaFillTime subtracts the current
	/// server time from it.
	/// </summary>
	public	int		stmRefillTime;
	public	int		powerMax;
	public	int		pwrRefillTime;
	public	int		mission;
	public	int		costMax;
	public int cardMax;
	public int tutorial;
	public int startsale_expire;	// SALE有効時間(0でSALE無し)

	/// <summary>
	/// GetCardInfoByIndex, GetCardIDByIndex, NumCard, DeepCopy and the removal methods iterate this
	/// without a null check, while AddCard, AddCardDebug and HasCard accept null.
	/// </summary>
	public CardInfo[] card;
	/// <summary>
	/// Legacy formation slots holding card idx serials, -1 for empty; GetPartyForm copies them into
	/// forms[0] when no deck data is set.
	/// </summary>
	public long [] mainForm;
	public long [] subForm;
	public long[] supportersMain;
	public long[] supportersSub;

	/// <summary>
	/// Has PartyManager._maxPartySetNum entries; nowFormIdx picks the one GetCurrentForm returns.
	/// </summary>
	public PartyForm[]	forms;
	public int	nowFormIdx;
	public int curPartyType;

	/// <summary>
	/// Running card serial; AddCardDebug increments it before assigning, so starting from 0 the
	/// first serial issued is 1, matching the asserts that reject idx 0.
	/// </summary>
	public long cardIdx;
	
	// 0～1012
	// 001 - 1
	// 002 - 2
	// 003 - 3
	// 005 - 5 強化合成ポイント
	// 006 - 6
	// 007 - 7
	// 008 - 8
	// 010 - 10　合成ポイント
	// 011 - 11　ガチャポイント
	public int[] item;
	
	public int soulStone;
	
	/// <summary>
	/// Card IDs the player has owned; null until set, which IsOwnedCard treats as owning nothing.
	/// </summary>
	public	int[]	ownedCard;

	public	int		campaign;
	public	int		presentCnt;

	public	int		clientFlag;
	public	int		optionFlag;

	public CharaResultInfo	composeInfo;	// 職場バトルの合成情報

	public int StatueAffectTime {get {return exp_up.validtime;}}
	public float StatueAffectRate {get {return exp_up.rate;}}
	// 守護神ガチャ効果発動中か？
	public bool onStatueAffect
	{
		get {
			// Active only while the boost's validtime lies after the current server time; a null
			// exp_up counts as inactive.
			return (exp_up == null) ? false : (exp_up.validtime > DataManager.getServerTime());
		}
	}
	public StatueExpUp	exp_up;	// guard statue exp up

	public PresentInfo[] presentList;
	/// <summary>
	/// Per-card progress parsed by CheckCardProgress; DeepCopy hands the copy this same array.
	/// </summary>
	private CardProgress[]	_cardProgress;

	// Deprecated:deckで置き換わる
	public PartyDeck deck;


	/// <summary>
	/// Starts all formation slots at -1 (empty), sizes item for ids 0 to 1012 and leaves card null
	/// until cards are added or assigned.
	/// </summary>
	public PlayerInfo()
	{
		name		= null;
		lv			= 0;
		exp			= 0;
		disp_exp	= 0;
		next_exp	= 10000;
		friendMax	= 0;
		staminaMax	= 0;
		powerMax	= 0;
		costMax		= 0;
		cardMax = 0;
		mainForm = new long[]{ -1, -1, -1, -1 };
		subForm = new long[]{ -1, -1 };
		supportersMain = new long[]{-1, -1, -1, -1};
		supportersSub = new long[]{ -1, -1};
		forms = new PartyForm[PartyManager._maxPartySetNum];
		for( int i = 0; i < forms.Length; i++ )
		{
			forms[i] = new PartyForm();
			forms[i].mainForm = new long[]{ -1, -1, -1, -1 };
			forms[i].subForm = new long[]{ -1, -1 };
			forms[i].supMainForm = new long[]{ -1, -1, -1, -1 };
			forms[i].supSubForm = new long[]{ -1, -1 };
		}

		// 1013 entries so the item ids 0 through 1012 listed above index it directly.
		item		= new int[1013];
		ownedCard	= null;
	}

	/// <summary>
	/// Indexes forms with nowFormIdx directly, so an index outside forms throws.
	/// </summary>
	public PartyForm	GetCurrentForm
	{
		get { return forms[nowFormIdx]; }
	}

	public int PartyFormMax
	{
		get { return PartyManager._maxPartySetNum; }
	}
	
	public bool CheckClientFlag( USER_FLAGS flag )
	{
		// True when any bit of flag is set; CheckOptionFlag requires all of them, e.g. flag 0b110
		// against stored bits 0b010 gives true here but false there.
		return (clientFlag & (int)flag) != 0;
	}

	public bool CheckOptionFlag( OPTION_FLAGS flag )
	{
		return (optionFlag & (int)flag) == (int)flag;
	}

	public void SetOptionFlag( OPTION_FLAGS flag, bool sw )
	{
		if( sw )
		{
			optionFlag = optionFlag | (int)flag;
		}
		else
		{
			// Clears only flag's bits, leaving other options unchanged.
			optionFlag = optionFlag & ~((int)flag);
		}
	}

	public void IncrementMissionClearCnt()
	{
		mission++;
	}

	// 誕生日確認
	public bool CheckBirth()
	{
		// Returns false only when both birth_year and birth_month are null or empty; a filled year
		// alone or a filled month alone counts as complete.
		bool complete = true;
		// 誕生日(年)を確認
		if( (birth_year == null)
			|| (birth_year.Length == 0) )
		{
			// 誕生日(月)を確認
			if( (birth_month == null)
				|| (birth_month.Length == 0) )
			{
				complete = false;
			}
		}

		return complete;
	}

	/// <summary>
	/// Arrays, cards and forms get new storage, but presentList, composeInfo, exp_up and
	/// _cardProgress are the same instances as in the source. Fields not assigned here, such as
	/// comment, the birth fields and optionFlag, keep constructor defaults in the copy. card must
	/// be non-null, while ownedCard is checked.
	/// </summary>
	public PlayerInfo DeepCopy()
	{
		var obj = new PlayerInfo();

		obj.name = name;
		obj.heroName = heroName;
		obj.open_id = open_id;
		obj.lv = lv;
		obj.exp = exp;
		obj.disp_exp = disp_exp;
		obj.next_exp = next_exp;
		obj.friendCnt = friendCnt;
		obj.friendMax = friendMax;
		obj.staminaMax = staminaMax;
		obj.stmRefillTime = stmRefillTime;
		obj.powerMax = powerMax;
		obj.pwrRefillTime = pwrRefillTime;
		obj.mission = mission;
		obj.costMax = costMax;
		obj.cardMax = cardMax;
		obj.tutorial = tutorial;

		obj.card = new CardInfo[card.Length];
		for (int i = 0; i < card.Length; i++)
		{
			obj.card[i] = card[i].DeepCopy();
		}

		obj.mainForm = new long[mainForm.Length];
		for (int i = 0; i < mainForm.Length; i++)
		{
			obj.mainForm[i] = mainForm[i];
		}

		obj.subForm = new long[subForm.Length];
		for (int i = 0; i < subForm.Length; i++)
		{
			obj.subForm[i] = subForm[i];
		}

		obj.supportersMain = new long[supportersMain.Length];
		for (int i = 0; i < supportersMain.Length; i++)
		{
			obj.supportersMain[i] = supportersMain[i];
		}

		obj.supportersSub = new long[supportersSub.Length];
		for (int i = 0; i < supportersSub.Length; i++)
		{
			obj.supportersSub[i] = supportersSub[i];
		}

		var formsLength = forms.Length;
		obj.forms = new PartyForm[formsLength];
		for (int i = 0; i < formsLength; i++)
		{
			obj.forms[i] = forms[i].DeepCopy();
		}

		obj.nowFormIdx = nowFormIdx;
		obj.curPartyType = curPartyType;
		obj.cardIdx = cardIdx;

		obj.item = new int[item.Length];
		for (int i = 0; i < item.Length; i++)
		{
			obj.item[i] = item[i];
		}

		obj.soulStone = soulStone;

		if (ownedCard != null)
		{
			obj.ownedCard = new int[ownedCard.Length];
			for (int i = 0; i < ownedCard.Length; i++)
			{
				obj.ownedCard[i] = ownedCard[i];
			}
		}
		else
		{
			obj.ownedCard = null;
		}

		obj.campaign = campaign;
		obj.presentCnt = presentCnt;
		obj.clientFlag = clientFlag;
		obj.presentList = presentList;
		obj.composeInfo = composeInfo;
		obj.exp_up = exp_up;

		obj._cardProgress = _cardProgress;

		return obj;
	}
	
	// ゲーム内所持金額
	public int	money
	{
		// Reads item slot 10; 0 when item is null.
		get { return (item == null) ? 0 : item[10]; }
	}
	
	// ガチャポイント
	public int	gachaPt
	{
		get { return (item == null) ? 0 : item[11]; }
	}
	
	public int	staminaFillTime
	{
		get { return stmRefillTime - DataManager.getServerTime(); }
	}
	
	public int	staminaNow
	{
		get
		{
			int stmFill = staminaMax; 	// 回復途中でなければ最大値
			int stmNow = stmFill;
			int fillTime = staminaFillTime;
			// Each full stamina_recover interval still outstanding is one missing point, and a
			// leftover partial interval is one more. With staminaMax 15, stamina_recover 300 and
			// 650 seconds left: 650 / 300 = 2 gives 13, and the remainder 50 takes it to 12. At or
			// past the refill time the result is staminaMax.
			if (fillTime > 0)
			{
				// 再計算
				stmNow = stmFill - (fillTime / DataManager.config.stamina_recover);
				if( fillTime % DataManager.config.stamina_recover != 0 )
				{
					stmNow--;
				}
			}
			
			return stmNow;
		}
	}
	
	public int	powerFillTime
	{
		get { return pwrRefillTime - DataManager.getServerTime(); }
	}
	
	public int	powerNow
	{
		get
		{
			int pwrFill = powerMax; 	// 回復途中でなければ最大値
			int pwrNow = pwrFill;
			int fillTime = powerFillTime;
			// Same rounding as staminaNow with power_recover, so a partial interval still counts
			// as a missing point.
			if (fillTime > 0)
			{
				// 再計算
				pwrNow = pwrFill - (fillTime / DataManager.config.power_recover);
				if( fillTime % DataManager.config.power_recover != 0 )
				{
					pwrNow--;
				}
			}
			
			return pwrNow;
		}
	}
	
	public int ticketNow
	{
		get
		{
			// Returns 0 whatever the player state.
			return 0;
		}
	}

	public void UpdatePartyInfo( long[] main, long[] sub, long[] supMain, long[] supSub )
	{
		// Stores the caller's arrays themselves, not copies, so the caller's later changes show up
		// here.
		mainForm = main;
		subForm = sub;
		supportersMain = supMain;
		supportersSub = supSub;
	}

	/// <summary>
	/// Overwrites only the fields listed; others such as powerMax or item keep their current
	/// values.
	/// </summary>
	public void CreateDefault ()
	{
		name = "小默";
		lv = 1;
		exp = 0;
		friendMax = 1;
		staminaMax = 15;
		costMax = 10;
		cardMax = 20;
	}
	
	// 所有カード情報の取得
	public bool IsOwnedCard( int cid )
	{
		// Negative ids are rejected before the linear scan of ownedCard.
		if ( cid < 0 )
		{
			return false;			
		}

		if( ownedCard != null )
		{
			foreach( int id in ownedCard )
			{
				if( id == cid )
				{
					return true;
				}
			}
		}
		return false;
	}

	// 所有カード情報に属性はかかわらない
	public bool HasCard( int cid )
	{
		// Matches on card ID, not serial, so any number of copies of one ID count.
		if ( cid < 0 )
		{
			return false;			
		}

		if (card != null)
		{
			foreach( CardInfo _card in card )
			{
				if( _card.ID == cid )
				{
					return true;
				}
			}
		}
		return false;
	}

	// 編成に加える処理。所持データが無い場合限定
	void CheckFormationDebug( int cid, long idx )
	{
		DebugUtils.Assert( idx != 0, "無効なCardIndexが指定されました:" + idx );
		// Both passes record the first -1 slot and stop early if a card with this ID already sits
		// in the formation; then idx goes to the first empty main slot, else the first empty sub
		// slot, else nowhere.
		int emptyMainIdx = -1;
		int emptySubIdx = -1;
		for( int i = 0; i < mainForm.Length; i++ )
		{
			if( emptyMainIdx < 0 && mainForm[i] == -1 )
			{
				emptyMainIdx = i;
			}
			if( cid == GetCardIDByIndex ( mainForm[i] ) )
			{
				return;
			}
		}
		
		for( int i = 0; i < subForm.Length; i++ )
		{
			if( emptySubIdx < 0 && subForm[i] == -1 )
			{
				emptySubIdx = i;
			}
			if( cid == GetCardIDByIndex ( subForm[i] ) )
			{
				return;
			}
		}
		
		if( emptyMainIdx >= 0 )
		{
			mainForm[emptyMainIdx] = idx;
		}
		else if( emptySubIdx >= 0 )
		{
			subForm[emptySubIdx] = idx;
		}
	}

	public int AddCardDebug( int cid )
	{
		// Grows card by one, gives the new card the next serial from cardIdx, tries to place it in
		// the formation and returns the new card count.
		int idx = 0;
		if( card == null )
		{
			card = new CardInfo[1];
		}
		else
		{
			idx = card.Length;
			System.Array.Resize( ref card, idx + 1 );
		}
		
		cardIdx++;
		card[idx] = new CardInfo( cid, CardType.Chara );
		card[idx].idx = cardIdx;
		CheckFormationDebug( cid, cardIdx );
		
		return card.Length;
	}

	public int AddCard( CardInfo info )
	{
		int idx = 0;
		if( card == null )
		{
			card = new CardInfo[1];
		}
		else
		{
			idx = card.Length;
			System.Array.Resize( ref card, idx + 1 );
		}
		// cardIdx is advanced but info.idx is left as passed in.
		card[idx] = info;
		cardIdx++;
		
		return card.Length;
	}
	
	public CardInfo GetCardInfoByIndex( long index )
	{
		DebugUtils.Assert( index != 0, "無効なCardIndexが指定されました:" + index );
		// Linear search by serial; null when no card matches.
		foreach( CardInfo info in card )
		{
			if( info.idx == index )
			{
				return info;
			}
		}
		return null;
	}

	public bool SetCardInfo( CardInfo info )
	{
		long index = info.idx;
		// Replaces the first entry whose idx matches info.idx; returns false and changes nothing
		// when none does.
		for( int i = 0; i < card.Length; i++ )
		{
			if( card[i].idx == index )
			{
				card[i] = info;
				return true;
			}
		}
		return false;
	}

	public CardInfo GetCardInfoDebug( int index )
	{
		// Looks up by array position, not by idx serial; null past the end.
		if( index >= card.Length )
			return null;
		return card[index];
	}
	
	public int GetCardIDByIndex( long idx )
	{
		DebugUtils.Assert( idx != 0, "無効なCardIndexが指定されました:" + idx );
		foreach( CardInfo info in card )
		{
			if( info.idx == idx )
			{
				return info.ID;
			}
		}
		// -1 when no card has this serial; GetParty uses that to drop slots whose card is gone.
		return -1;
	}

	public int NumCard( int cid )
	{
		int num = 0;
		foreach( CardInfo info in card )
		{
			if( info.ID == cid )
			{
				num++;
			}
		}
		return num;
	}

	// CardInfoにおいて最も古アイテムであるかを判定します
	public bool isFirstCard( int idx )
	{
		// Finds the first card in array order sharing this card's ID and compares serials. With
		// cards (ID 7, idx 3) then (ID 7, idx 9), isFirstCard(3) is true and isFirstCard(9) false.
		int id = GetCardIDByIndex( idx );
		long first = -1;
		foreach( CardInfo info in card )
		{
			if( info.ID == id )
			{
				if (first == -1) {
					first = info.idx;
				}
			}
		}
		return first == idx;
	}

	public bool RemoveCard( long idx )
	{
		DebugUtils.Assert( idx != 0, "無効なCardIndexが指定されました:" + idx );
		bool ret = false;
		int num = 0;
		int org = card.Length;
		// Non-matching cards are copied to remain, which is then trimmed; every card with this
		// serial is dropped, false is returned if none matched, and the asserts expect exactly one
		// removed.
		CardInfo[] remain = new CardInfo[card.Length];
		for( int i = 0; i < org; i++ )
		{
			if( idx == card[i].idx )
			{
				ret = true;
			}
			else
			{
				remain[num++] = card[i];
			}
		}
		System.Array.Resize( ref remain, num );
		card = remain;
		
		DebugUtils.Assert( num == card.Length, "カード削除エラー：カード枚数論理エラー" );
		DebugUtils.Assert( num == (org - 1), "カード削除エラー：カード枚数論理エラー" );
		return ret;
	}
	
	public int RemoveCards( long[] cards )
	{
		int num = 0;
		int org = card.Length;
		CardInfo[] remain = new CardInfo[card.Length];
		for( int i = 0; i < org; i++ )
		{
			bool flag = false;
			// A card is kept unless its serial appears in cards; the return value is the number
			// removed, which the assert expects to equal cards.Length, so duplicate or unknown
			// serials trip it.
			foreach( long cid in cards )
			{
				DebugUtils.Assert( cid != 0, "無効なCardIndexが指定されました:" + cid );
				if( card[i].idx == cid )
				{
					flag = true;
					break;
				}
			}

			if( !flag )
			{
				remain[num++] = card[i];
			}
		}
		System.Array.Resize( ref remain, num );
		card = remain;
		DebugUtils.Assert( num == card.Length, "カード削除エラー：カード枚数論理エラー" );
		DebugUtils.Assert( (org - num) == cards.Length, "カード削除エラー：消したい枚数と消した枚数が一致しません" );
		return org - num;
	}

	public PartyForm	GetPartyForm( int partyIdx )
	{
		// An out-of-range partyIdx gives null.
		if( (partyIdx < 0) || (partyIdx >= forms.Length) )
		{
			return null;
		}

		// For party 0 while it is the current form and no deck data is set (null deck, null
		// mainForm0 or first slot -1), DataManager.user.player.forms[0] is refreshed from this
		// object's legacy slot arrays before returning; loop lengths come from the DataManager
		// player's arrays.
		if ((nowFormIdx == 0) && (partyIdx == 0))
		{
			if ((deck == null) || (deck.mainForm0 == null) || (deck.mainForm0[0] == -1))
			{
				for (int i = 0; i < DataManager.user.player.mainForm.Length; i++)
				{
					DataManager.user.player.forms[0].mainForm[i] = mainForm[i];
				}
				for (int i = 0; i < DataManager.user.player.subForm.Length; i++)
				{
					DataManager.user.player.forms[0].subForm[i] = subForm[i];
				}
				for (int i = 0; i < DataManager.user.player.supportersMain.Length; i++)
				{
					DataManager.user.player.forms[0].supMainForm[i] = supportersMain[i];
				}
				for (int i = 0; i < DataManager.user.player.supportersSub.Length; i++)
				{
					DataManager.user.player.forms[0].supSubForm[i] = supportersSub[i];
				}
			}
		}

		return forms[partyIdx];
	}

	// 編成の取得（ cardIndex　の列）
	public long[]	GetParty( int partyIdx )
	{
		PartyForm	partyForm = GetPartyForm( partyIdx );

		if( partyForm == null )
		{
			return null;
		}

		long[] main = partyForm.mainForm;
		long[] sub = partyForm.subForm;
		// Sized for every slot, then trimmed to the count filled: main slots first, then sub,
		// skipping -1 and serials with no matching card.
		long[]	party = new long[main.Length + sub.Length];

		// メインパーティ
		int idx = 0;
		foreach( long cardIdx in main )
		{
			DebugUtils.Assert( cardIdx != 0, "無効なCardIndexが指定されました:" + cardIdx );
			if( cardIdx == -1 )
				continue;

			// The lookup goes through DataManager.user.player, not this instance.
			if( DataManager.user.player.GetCardIDByIndex( cardIdx ) >= 0 )
			{
				party[idx] = cardIdx;
				++idx;
			}
		}
		
		// サブパーティを加える
		foreach( long cardIdx in sub )
		{
			DebugUtils.Assert( cardIdx != 0, "無効なCardIndexが指定されました:" + cardIdx );
			if( cardIdx == -1 )
				continue;

			if( DataManager.user.player.GetCardIDByIndex( cardIdx ) >= 0 )
			{
				party[idx] = cardIdx;
				++idx;
			}
		}

		System.Array.Resize( ref party, idx );

		return party;
	}
	
	
	public void CheckCardProgress(object data)
	{
		// Replaces the progress data wholesale with the parsed JSON array.
		_cardProgress = Json.ToObjectArray<CardProgress[]>(data);
	}
	
	public int GetTotalOwnedCard()
	{
		if (_cardProgress == null)
			return 0;

		// Number of progress entries; 0 until CheckCardProgress has set them.
		return _cardProgress.Length;
	}
	
	public CardProgress GetCardProgress( int cid )
	{
		if (_cardProgress == null)
			return null;
		// Returns the first entry whose cid matches, or null.
		foreach (CardProgress prog in _cardProgress)
		{
			if (prog.cid == cid)
			{
				return	prog;
			}
		}
		return	null;
	}
}

public class StatueExpUp
{
	/// <summary>
	/// Server timestamp compared with DataManager.getServerTime() by onStatueAffect;
	/// StatueAffectTime returns it.
	/// </summary>
	public int validtime;
	public float rate;
}


public class CardProgress
{
	public int cid;
	public int[] quest;
	public int[] skillid;
}

public class FriendInfo
{
	public int uid;
	public int lv;
	public int lasttime;
	public string name;
	public string comment;
	public CardInfo card;
	public int sup_cid;
	public int sup_lv;
	public int friendNum;
	public int friendMax;
	public bool isFriend;
}

public class PresentInfo
{
	public long idx;
	public string title;
	public string text;
	public ItemDetail data;
	public string name;
}

public class FriendOfferedCount
{
	public int cnt;
	public int validtime;
}

public class UserAccount
{
	// アカウント情報
	public string account;
	// パスワード可視化時刻
	public int pass_validtime;

}

public class PartyForm
{
	public PartyForm()
	{
	}

	public	long[]	mainForm;
	public	long[]	subForm;
	public long[] supMainForm;
	public long[] supSubForm;

	public bool isEnable
	{
		get {
			// Only the first main slot decides whether the party is enabled.
			if( mainForm[0] == -1 ) return false;

			return true;
		}
	}

	public PartyForm DeepCopy ()
	{
		// Copies exactly 4, 2, 4 and 2 entries into fresh arrays, so the source arrays need at
		// least that many; extra entries are dropped.
		var obj = new PartyForm ();
		obj = new PartyForm ();
		obj.mainForm = new long[]{ -1, -1, -1, -1 };
		for (int i = 0; i < obj.mainForm.Length; i++)
		{
			obj.mainForm[i] = mainForm[i];
		}
		obj.subForm = new long[]{ -1, -1 };
		for (int i = 0; i < obj.subForm.Length; i++)
		{
			obj.subForm[i] = subForm[i];
		}
		obj.supMainForm = new long[]{ -1, -1, -1, -1 };
		for (int i = 0; i < obj.supMainForm.Length; i++)
		{
			obj.supMainForm[i] = supMainForm[i];
		}
		obj.supSubForm = new long[]{ -1, -1 };
		for (int i = 0; i < obj.supSubForm.Length; i++)
		{
			obj.supSubForm[i] = supSubForm[i];
		}
		return obj;
	}
}
