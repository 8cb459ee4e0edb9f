/*
 * Component whose Start and Update hooks have empty bodies, adding no behaviour.
 */
using UnityEngine;

public class ModalScreen : MonoBehaviour {

	void Start () {
		
	}
	
	void Update () {
		
	}
	
}
