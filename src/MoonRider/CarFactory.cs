/*
 * Instantiates the car prefab at the origin and starts its `CarBehavior` at speed 3. It then
 * parents the car under the `CarLayer` object found by `Init`, which must run first.
 */
using UnityEngine;

namespace MoonRider {
public class CarFactory : SingletonKTBehavior<CarFactory> {
	public GameObject _carPrefab;
	Transform _carParent;
	public CarFactory() {
	}

	public void Init() {
		_carParent = GameObject.Find("CarLayer").transform;
	}

	public GameObject MakeNewCar() {
		var ch = GameObject.Instantiate(_carPrefab, Vector3.zero, _carPrefab.transform.rotation) as GameObject;
		ch.GetComponent<CarBehavior>().Init(3f);
		ch.transform.parent = _carParent;
		return ch;
	}
}
}
