/*
 * Enables howMany randomly chosen children and disables all others by shuffling the child indices
 * and activating the first howMany; the range here is built as (1, 1).
 */
using UnityEngine;


namespace MoonRider {
	public class RandomlyChooseWires : KTBehavior {


		private MinMax _howManyToChoose = new MinMax(1, 1);

		public void Init() {
			int howMany = _howManyToChoose.GetRandomInt();

			int[] places = new int[transform.childCount];
			for (int i = 0; i != places.Length; i++) {
				places[i] = i;
			}
			places = CollectionUtils.Shuffle<int>(places);

			for (int i = 0; i < places.Length; i++) {
				if (i < howMany) {
					transform.GetChild(places[i]).gameObject.SetActive(true);
				}
				else {
					transform.GetChild(places[i]).gameObject.SetActive(false);
				}
			}


		}
	}
}
