/*
 * Copies a target Transform's position and rotation onto this object, alongside five prefab
 * references set in the inspector.
 */
using UnityEngine;

public class KT_Editor_CameraMover : MonoBehaviour {
    public GameObject _shopPrefab;
    public GameObject _visitorPrefab;
    public GameObject _consolePrefab;
    public GameObject _gameBoxPrefab;
    public GameObject _mailCatPrefab;

    public void GoTo(Transform t) {
        transform.position = t.position;
        transform.rotation = t.rotation;
    }
}
