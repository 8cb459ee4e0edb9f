/*
 * Forwards a single call that switches WomanManager's background sounds back on.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace TroubleCat
{
	public class WomanAmbiance : KTBehavior
	{
		public void TurnOnAmbiance()
		{
			SingletonKTBehavior<WomanManager>.instance.RefreshAmbience(true);
		}
	}
}
