/*
 * Shakes the object named Camera with a short DOTween position punch.
 */
using DG.Tweening;
using UnityEngine;

public class PunchCamera : KTBehavior 
{
	public void PunchTheCamera()
	{
		var cam = GameObject.Find("Camera").transform;
		cam.DOPunchPosition(Vector3.one * .1f, 1, 10, 1);
	}
}
