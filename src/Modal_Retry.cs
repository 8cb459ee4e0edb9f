using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

/// <summary>
/// Only empty Unity callbacks, no behaviour yet.
/// </summary>
public class Modal_Retry : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
