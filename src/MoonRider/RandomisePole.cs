/*
 * Initializes each assigned wire chooser so the pole's wires are randomized.
 */
using UnityEngine;


namespace MoonRider {
	public class RandomisePole : KTBehavior {
		public RandomlyChooseWires[] _wireChoosers;

		public void Init() {
			foreach (RandomlyChooseWires item in _wireChoosers) {
				item.Init();
			}
		}
	}
}
