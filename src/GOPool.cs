/*
 * Preallocates a fixed set of GameObject instances and lends them out. Get removes one from the
 * available list and activates it. Recycle deactivates it, reparents it under the pool parent and
 * returns it to the list.
 */
using UnityEngine;
using System.Collections.Generic;

public class GOPool {

	public GameObject _prefab;

	public GameObject[] _allObjects;

	public List<GameObject> _availableObjects;

	public Transform _poolParent;

	public GOPool(){

	}

	public void Init(int numberOfObjects, GameObject prefab, Transform poolParent ){
		_availableObjects = new List<GameObject>();
		_allObjects = new GameObject[numberOfObjects];
		_prefab = prefab;
		_poolParent = poolParent;

		for( int i=0; i<numberOfObjects; i+=1 ){
			GameObject added = Object.Instantiate( _prefab ) as GameObject;
			_availableObjects.Add( added );
			_allObjects[i] = added;
		}
	}

	public GameObject Get(){
		// The pool never grows, so when it is empty Get logs an error and returns null.
		if( _availableObjects.Count < 1 ){
			Debug.LogError("Tried to get from object pool, but there was nothing left in the pool.");
			return null;
		}

		GameObject taken = _availableObjects[0];
		_availableObjects.RemoveAt(0);
		taken.SetActive(true);

		return taken;
	}

	/// <summary>
	/// Activates and returns every available object without removing any from the available list.
	/// </summary>
	public GameObject[] GetAll(){
		foreach( GameObject obj in _availableObjects ){
			obj.SetActive(true);
		}
		return _availableObjects.ToArray();
	}


	public void RecycleAll(GameObject[] toPool){
		foreach( GameObject poolableObj in toPool){
			Recycle( poolableObj );
		}
	}

	public void Recycle(GameObject pooled){
		_availableObjects.Add( pooled );
		pooled.SetActive(false);
		pooled.transform.SetParent(_poolParent);
	}

	/// <summary>
	/// Destroys every instance created in Init, including ones still lent out.
	/// </summary>
	public void Destroy(){
		for( int i=0; i<_allObjects.Length; i+=1){
			Object.Destroy( _allObjects[i] );
		}
	}
}
