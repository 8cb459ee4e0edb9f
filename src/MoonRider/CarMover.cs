/*
 * Moves this object to the model's current car x and y 0, keeping its z.
 */
using UnityEngine;

namespace MoonRider {
public class CarMover : KTBehavior {

	public CarMover() {
	}

	public void Init() {
		
	}

	public void UpdatePosition() {
		transform.position = new Vector3(MRGameModel.instance._currCarPosition, 0, transform.position.z);
	}
}
}
