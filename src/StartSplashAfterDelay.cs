/*
 * Activates the _startup object 4.5 seconds after this component starts.
 */
using System.Collections;
using UnityEngine;

public class StartSplashAfterDelay : KTBehavior 
{
	public GameObject _startup;

	IEnumerator Start()
	{
		yield return new WaitForSeconds(4.5f);
		_startup.SetActive(true);
	}
}
