/*
 * Shelf slot that finds its LatchPoint child on Init and carries an occupied flag.
 */
using UnityEngine;

public class GameShelf : KTBehavior
{
	public Transform _latchPoint;

	public bool _occupied;

	public void Init(int ndx)
	{
		_latchPoint = base.transform.Find("LatchPoint");
	}
}
