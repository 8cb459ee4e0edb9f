/*
 * Collects the RadioStemFantasy on every direct child and initializes each, then passes the
 * effect's progress to all of them on every update; each child must carry that component.
 */
using UnityEngine;

namespace MoonRider {
	public class RadioFantasyManager : FantasyEffect {
		private RadioStemFantasy[] _stems;

		public override void Init() {
			_stems = new RadioStemFantasy[transform.childCount];
			for (int i = 0; i < transform.childCount; i++) {
				_stems[i] = transform.GetChild(i).GetComponent<RadioStemFantasy>();
				_stems[i].Init();
			}
		}

		public override void UpdateEffect() {
			float level = GetPercentThroughEffect();

			foreach (RadioStemFantasy item in _stems) {
				item.UpdateFantasyLevel(level);
			}
		}
	}
}
