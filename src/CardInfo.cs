/// <summary>
/// A card the player holds (or is shown): the character or material it is (ID, type), its level
/// and stats, its skills, its weapon and the weapons kept in reserve. idx is the card's serial.
/// </summary>
public class CardInfo
{
	public long idx;
	public int ID;
	public CardType type;
	public int rarity;
	public int lv;
	public int maxlv_now;
	public int exp;
	public int disp_exp;
	public int next_exp;
	public int limit_break;
	public int ATK;
	public int HP;
	public int[] skillid;
	public int weaponid;
	public int weaponlv;
	public int weaponAttack;
	public int weaponCritical;
	public int weaponGuard;
	public int currentWeapon;			// index into weaponReserve
	public CardWeapon[] weaponReserve;
	public long supporterIdx;			// card serial of its supporter, 0: none
	public bool locked;
	public bool is_new;
	public bool notOwnedCard;
	public daDrama drama;				// the story a new member brings

	public CardInfo()
	{
	}

	/// <summary>
	/// A fresh level-1 card; a character card takes its rarity, level cap, stats, skills and
	/// weapon from the character table.
	/// </summary>
	public CardInfo(int cid, CardType cardType)
	{
		ID = cid;
		type = cardType;
		lv = 1;
		if( cardType == CardType.Chara && DataManager.chara != null )
		{
			charaParameter chara = DataManager.chara.get(cid);
			if( chara != null )
			{
				rarity = chara.rarity;
				maxlv_now = chara.maxlv;
				ATK = chara.iniap;
				HP = chara.inihp;
				skillid = (chara.skillid == null) ? null : (int[])chara.skillid.Clone();
				weaponid = chara.weaponid;
				weaponlv = 1;
			}
		}
	}

	/// <summary>
	/// The card back colour for a rarity: 0 for N and HN, 1 for R and SR, 2 above; -1 for none.
	/// </summary>
	public static int GetRarityIndex(int rarity)
	{
		if( rarity <= 0 )
		{
			return -1;
		}
		if( rarity <= 2 )
		{
			return 0;
		}
		if( rarity <= 4 )
		{
			return 1;
		}
		return 2;
	}

	public int GetRarityIndex()
	{
		return GetRarityIndex(rarity);
	}

	/// <summary>
	/// A copy whose arrays (skills, reserve weapons) are its own.
	/// </summary>
	public CardInfo DeepCopy()
	{
		CardInfo obj = (CardInfo)MemberwiseClone();
		if( skillid != null )
		{
			obj.skillid = (int[])skillid.Clone();
		}
		if( weaponReserve != null )
		{
			obj.weaponReserve = new CardWeapon[weaponReserve.Length];
			for( int i = 0; i < weaponReserve.Length; i++ )
			{
				obj.weaponReserve[i] = (weaponReserve[i] == null) ? null : weaponReserve[i].Copy();
			}
		}
		return obj;
	}
}
