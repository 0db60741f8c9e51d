using System.Collections.Generic;

/// <summary>
/// The logged-in player: the player's own data, the account transfer id, the friends and the
/// friend requests received.
/// </summary>
public class daUser
{
	public PlayerInfo player;
	public UserAccount account;
	public FriendInfo[] friendList = new FriendInfo[0];
	public FriendInfo[] offeredList = new FriendInfo[0];
	public FriendOfferedCount offeredCount;
	/// <summary>
	/// Requests still waiting, shown on the friend tab.
	/// </summary>
	public int offereds;

	public void RemoveOfferedList(int uid)
	{
		List<FriendInfo> list = new List<FriendInfo>(offeredList);
		list.RemoveAll(f => f.uid == uid);
		offeredList = list.ToArray();
		offereds = offeredList.Length;
	}

	public void ClearOfferedList()
	{
		offeredList = new FriendInfo[0];
		offereds = 0;
	}
}
