/*
 * Base MonoBehaviour that calls Routines.Kill and UnregisterAll on itself when destroyed.
 */
using UnityEngine;

public abstract class KTBehavior : MonoBehaviour {

	protected KTBehavior (){
		
	}

	public virtual void OnDestroy(){
		Routines.Kill(this);
		Routines.UnregisterAll(this);
	}
}
