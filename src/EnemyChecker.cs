/*
 * At Start, gives the 2D camera to the enemy list panel and builds its list. SelectBack stops the
 * model animation and switches to Option.
 */
using UnityEngine;

public class EnemyChecker : MonoBehaviour
{
	public Camera _cam2d;
	public PanelEnemyList _enemyList;
	
	void Start()
	{
		// リストの初期化
		_enemyList.Initialize(_cam2d);
		_enemyList.CreateEnemyList();
	}

	void Update ()
	{
	
	}
	
	private void SelectBack()
	{
		_enemyList.Back();
		SequenceManager.ChangeSequence("Option");
	}
}
