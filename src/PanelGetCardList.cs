/*
 * Lists the cards got, one item per card under the grid, and passes taps on to the sequence object
 * by SendMessage: an item shows its card's detail, OK ends the reward. Each item's name carries
 * its index into _cardList, which is how a tap finds its card.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The list of the cards got (SeqReward): a tap on one opens its detail (SetCharaInfoPanel to the
/// sequence), OK ends the reward (ExitRewardSequence).
/// </summary>
public class PanelGetCardList : MonoBehaviour
{
	public UIGrid		_grid;

	private GameObject		_seqObj;
	private List<CardInfo>	_cardList;

	public void CreateCardList(GameObject seqObj, List<CardInfo> cardList)
	{
		_seqObj = seqObj;
		// A copy, so the indices put in the item names still match even if the caller's list
		// changes later.
		_cardList = new List<CardInfo>(cardList);
		GameObject prefab = Resources.Load("2D/Prefab/Reward/GetCardItem") as GameObject;
		for (int i = 0; i < _cardList.Count; i++) {
			GameObject item = NGUITools.AddChild(_grid.gameObject, prefab);
			item.name = "GetCardItem_" + i;
			item.GetComponent<UIButtonMessage>().target = gameObject;
			item.transform.FindChild("TxtName").GetComponent<UILabel>().text = PartyManager.GetCardName(_cardList[i]);
			item.transform.FindChild("NewIcon").gameObject.SetActive(_cardList[i].is_new);
		}
		_grid.Reposition();
	}

	private void OnClickItem(GameObject item)
	{
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		// The index is read back from the item's name, e.g. "GetCardItem_3" gives 3.
		int idx = int.Parse(item.name.Substring(item.name.LastIndexOf('_') + 1));
		_seqObj.SendMessage("SetCharaInfoPanel", _cardList[idx]);
	}

	private void OnClickOK()
	{
		SoundManager.GetSePlayer().PlaySE("SE_FIX");
		_seqObj.SendMessage("ExitRewardSequence");
	}
}
