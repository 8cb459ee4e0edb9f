/*
 * Places probe children in rings from the centre of this sprite out to its x extent. It then
 * counts how many probes lie inside the enabled colliders listed in
 * `MRGameModel._collidersThatCanKillMoon`. `Init` must run before either query.
 * `GetPercentProbesTriggered` returns the covered fraction, and `IsCompletelyCovered` stops at the
 * first uncovered probe.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace MoonRider {
public class CollisionProbeManager : KTBehavior {
	SpriteRenderer _spriteRenderer;
	public GameObject _collisionProbePrefab;
	public List<Transform> _probes;
	// Use this for initialization
	public void Init (int probeLayers, int probesInOuterLayer) {

		_probes = new List<Transform>();
		var moonRad = GetComponent<SpriteRenderer>().bounds.extents.x;
		// Ring spacing in world units: ring 0 sits at the centre and the last ring at the sprite's
		// x extent. For example, extent 1 with 5 layers gives steps of 0.25.
		var percentPerLayer = moonRad / (probeLayers - 1);
		float currentLocalLayer = 0;
		for (int i=0; i<probeLayers; i++) {
			// The probe count grows with ring index. For example, 5 layers and 20 outer probes
			// give 1, 4, 8, 12 and 16, with ring 0 forced up from 0 to 1.
			int numProbes = Mathf.RoundToInt((float)i / probeLayers * probesInOuterLayer);
			if (numProbes == 0) numProbes = 1;
			// Integer division, so 16 probes are spaced 22 apart.
			int distBetweenProbes = 360 / numProbes;

			// The integer overload gives a start of 0–179, so each ring gets a different random
			// start.
			float currAngle = Random.Range(0, 180);
			for (int j=0; j<numProbes; j++) {
				var dirVector = VectorUtils.GetUnitCirclePosition(currAngle);
				currAngle += distBetweenProbes;

				var newProbeObj = GameObject.Instantiate(_collisionProbePrefab, Vector3.zero, _collisionProbePrefab.transform.rotation) as GameObject;
				_probes.Add(newProbeObj.transform);
				newProbeObj.transform.parent = transform;
				// Probes are children, so dividing by the parent's x scale turns the world radius
				// into a local offset.
				newProbeObj.transform.localPosition = dirVector * currentLocalLayer / transform.localScale.x;
			}
			currentLocalLayer += percentPerLayer;
		}
	}

	bool IsCovered(Collider2D[] killers, Vector3 point) {
		foreach (var k in killers) {
			if (k.OverlapPoint(point)) {
				return true;
			}
		}
		return false;
	}

	public float GetPercentProbesTriggered() {
		
		float amtCovered = 0f;


		
		var activeKillers = SingletonKTBehavior<MRGameModel>.instance._collidersThatCanKillMoon.Where(x => x.enabled).ToArray();
		for (int i=0; i<_probes.Count; i++) {
			if (IsCovered(activeKillers, _probes[i].position)) {
				amtCovered++;
			}
		}

		return amtCovered / _probes.Count;
	}

	public bool IsCompletelyCovered() {
		var activeKillers = SingletonKTBehavior<MRGameModel>.instance._collidersThatCanKillMoon.Where(x => x.enabled).ToArray();
		for (int i=0; i<_probes.Count; i++) {
			if (!IsCovered(activeKillers, _probes[i].position)) {
				return false;
			}
		}
		return true;
	}
}
}
