/*
 * List row: InitListItem writes name, rarity and id into the label and keeps a receiver;
 * OnItemClick forwards this row to it through SendMessage and does nothing before init.
 */
using UnityEngine;

public class debugAddListItem : MonoBehaviour {

	public UILabel _label;
	GameObject _eventReciever;
	public int _id;
	public int _rarity;

	public void InitListItem( string name, int cid, int rarity, GameObject eventObj )
	{
		_label.text = string.Format( "{0}\n{1}성 ( {2} )", name, rarity, cid  );
		_id = cid;
		_rarity = rarity;
		_eventReciever = eventObj;
	}

	void OnItemClick()
	{
		if( _eventReciever == null ) return;
		_eventReciever.SendMessage("OnItemClick", this);
	}
}
