/*
 * Builds clouds from two prefab decks, small and big, plus a respawn-cloud prefab. `Init` must run
 * first: it finds the cloud layer and respawn marker and fills both decks. `PrepareCloud` clones a
 * prefab drawn from the given deck, parents it under the cloud layer and sometimes mirrors it. It
 * then gives a `PixelLitObject` to each sprite renderer on the root or its direct children and
 * registers each one with `MRGameModel`. Finally it adds offscreen destruction tied to the main
 * camera and starts any `CloudMover` at a small random speed.
 */
using UnityEngine;
using System.Collections.Generic;
using MEC;

namespace MoonRider {
public class CloudFactory : SingletonKTBehavior<CloudFactory> {
	public GameObject _respawnCloudPrefab;
	[HideInInspector]
	public Transform _respawnPositionMarker;
	public GameObject[] _cloudPrefabs;
	public GameObject[] _bigCloudPrefabs;
	Transform _cloudParent;
	Deck<GameObject> _cloudDeck;
	Deck<GameObject> _bigCloudDeck;
	public CloudFactory() {
	}

	public void Init() {
		_cloudParent = GameObject.Find("CloudLayer").transform;
		_respawnPositionMarker = GameObject.Find("RespawnPointMarker").transform;
		_cloudDeck = new Deck<GameObject>();
		_cloudDeck.Init(_cloudPrefabs);
		_bigCloudDeck = new Deck<GameObject>();
		_bigCloudDeck.Init(_bigCloudPrefabs);
	}

	public GameObject MakeBigCloud() {
		return PrepareCloud(_bigCloudDeck);
	}

	public GameObject MakeCloud() {
		return PrepareCloud(_cloudDeck);
	}

	public GameObject PrepareCloud(Deck<GameObject> deck) {
		var og = deck.Get();
		var ch = GameObject.Instantiate(og, Vector3.zero, og.transform.rotation);
		ch.transform.parent = _cloudParent;
		if (Random.value > 0.5f) {
			// Negating the x scale mirrors the cloud horizontally.
			ch.transform.localScale = Vector3.Scale(ch.transform.localScale, new Vector3(-1, 1, 1));
		}
		
		var spriteRenderers = new List<SpriteRenderer>();
		var rootRenderer = ch.GetComponent<SpriteRenderer>();
		if (rootRenderer != null) {
			spriteRenderers.Add(rootRenderer);
		}
		
		// Only direct children are scanned, so sprite renderers deeper in the hierarchy get no
		// `PixelLitObject`.
		for (int i=0; i<ch.transform.childCount; i++) {
			var childComponent = ch.transform.GetChild(i).GetComponent<SpriteRenderer>();
			if (childComponent != null) {
				spriteRenderers.Add(childComponent);
			}
		}

		for (int i=0; i<spriteRenderers.Count; i++) {
			var r = spriteRenderers[i];
			var po = r.gameObject.AddComponent<PixelLitObject>();
			po.Init(0.15f);
			MRGameModel.instance.RegisterLitObject(po);
		}

		ch.AddComponent<DestroyWhenOffscreenBehavior>().Init(MRVO.instance._mainCamera);
		// `CloudMover` multiplies this by `deltaTime`, so the speed is 0 to 0.05 units per second.
		var speed = Random.Range(0f, 0.05f);

		var mover = ch.GetComponent<CloudMover>();
		if (mover != null) {
			mover.Init(speed);
		}
		return ch;
	}

	public RespawnClouds MakeRespawnClouds() {
		var obj = GameObject.Instantiate(_respawnCloudPrefab, Vector3.zero, _respawnCloudPrefab.transform.rotation);
		// The respawn clouds take the marker's x, with y fixed at 0.25 and z at 0.
		obj.transform.position = new Vector3(_respawnPositionMarker.position.x, 0.25f, 0);
		var r = obj.GetComponent<RespawnClouds>();
		r.Init();
		return r;
	}

	public GameObject MakeObstacleClouds() {
		var r = new GameObject();
		return r;
	}
}
}
