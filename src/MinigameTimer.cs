using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Timer component for minigames; both callbacks are empty.
/// </summary>
public class MinigameTimer : MonoBehaviour {

	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
	}
}
