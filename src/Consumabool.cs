/*
 * A one-shot flag: Consume returns true only on the first call.
 */
using UnityEngine;

public class Consumabool{
	public bool _consumed;
	
	public Consumabool(){}
	
	public bool Consume(){
		if(_consumed==false){
			_consumed = true;
			return true;
		}else{
			return false;
		}		
	}
}
