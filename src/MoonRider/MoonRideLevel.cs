/*
 * Holds one level's settings plus the object types it uses and the resolved MRObject instances;
 * the generator fills it in or a serialized preset supplies it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MoonRider {
	[System.Serializable]
	public class MoonRideLevel {
		public string _name;
		public int _ndx;
		public List<MRObjectType> _objTypesToUse;
		public List<MRObject> _objsToUse;

		public float _carSpeed;
		public float _starIntensity;
		public float _timeLength;
		public int _objectsGrabbedFromBank;

		public string GetObjString() {
			string returned = string.Empty;

			foreach (MRObjectType item in _objTypesToUse) {
				returned += item.ToString() + ", ";
			}

			return returned;
		}
	}
}
