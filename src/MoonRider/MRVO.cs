/*
 * Builds the sequence of levels, either by cycling through preset levels or by generating each one
 * from the previous level's values. GetNextLevel picks object types for a level and hands it to
 * PrepareLevel. PrepareLevel resolves those types into the scene's MRObject instances, aligns
 * their _nextX values, advances the level index and stores the result as the previous level. Init
 * must run first so the weighted roll and the level objects are ready.
 */
using System.Collections.Generic;
using UnityEngine;
using MoonRider;

namespace MoonRider {
	public class MRVO : SingletonKTBehavior<MRVO> {
		/// <summary>
		/// Tuning for generated levels: each *Increase range gives a random step added to the
		/// previous level's value, and the matching limit or range clamps the result.
		/// </summary>
		private MinMax _carSpeedIncrease = new MinMax(0.1f, 0.3f);
		private MinMax _carSpeedIncreaseLimit = new MinMax(0.75f, 3f);
		private MinMax _timeIncrease = new MinMax(-2f, 5f);
		private MinMax _timeIncreaseLimit = new MinMax(30, 60);
		private int _objLimit = 5;
		private MinMax _starRange = new MinMax(0.3f, 0.85f);
		private MinMax _starIncrease = new MinMax(-0.07f, 0.05f);
		private float _chanceToHaveStars = 0.7f;

		public Camera _mainCamera;
		public GameObject _moon;
		public GameObject _collisionProbePrefab;
		public ParallaxStack _parallaxStack;
		public Shader _pixelLitShader;
		public Sprite _empty;

		private float _screenXExtents;

		private int _levelNDX;
		public int _startingLevel = 0;
		public MoonRideLevel _tutorialLevel;
		public MoonRideLevel[] _presetLevels;
		public MoonRideLevel _titleScreenLevel;

		private Weighted _objectIncrease;

		private bool _madeFirstLevel;
		private MoonRideLevel _previousLevel;
		public MRObject[] _levelObjects;

		/// <summary>
		/// Returns true once in this object's lifetime; ResetLevels does not clear _madeFirstLevel,
		/// so later runs never repeat the first-level floor shift.
		/// </summary>
		private bool ConsumeFirstLevel() {
			if (_madeFirstLevel == false) {
				_madeFirstLevel = true;
				return true;
			}

			return false;
		}

		public void Init() {
			// Auto increase decrease same
			_objectIncrease = new Weighted("mrobjincrease");
			// These weights decide whether a generated level uses one more, one fewer or the same
			// number of bank objects as the previous level.
			_objectIncrease.AddKey("increase", 0.35f);
			_objectIncrease.AddKey("decrease", 0.2f);
			_objectIncrease.AddKey("same", 0.3f);

			_screenXExtents = CameraUtils.OrthographicBounds(instance._mainCamera).extents.x;
			for (int i = 0; i < _levelObjects.Length; i++) {
				_levelObjects[i].Init(_screenXExtents * 2f, _mainCamera.transform);
			}

		}

		public void ResetLevels() {
			_levelNDX = 0;
			_previousLevel = null;
		}

		/// <summary>
		/// Each category getter builds a new list, so GetNextLevel can shuffle and remove entries
		/// without affecting later calls.
		/// </summary>
		public List<MRObjectType> GetSideDishes() {
			List<MRObjectType> returned = new List<MRObjectType>();

			returned.Add(MRObjectType.CLOUD);
			returned.Add(MRObjectType.BIG_CLOUD);

			return returned;
		}

		public List<MRObjectType> GetDesserts() {
			List<MRObjectType> returned = new List<MRObjectType>();

			returned.Add(MRObjectType.RAND_UTIL);
			returned.Add(MRObjectType.TELE_UTIL);
			returned.Add(MRObjectType.CAR);

			return returned;
		}

		public List<MRObjectType> GetMainDishes() {
			List<MRObjectType> returned = new List<MRObjectType>();

			// Main
			returned.Add(MRObjectType.BG_HOUSE);
			returned.Add(MRObjectType.FORE_HOUSE);
			returned.Add(MRObjectType.HOUSE);
			returned.Add(MRObjectType.TREE);

			return returned;
		}

		public List<MRObject> GetTheseTypes(List<MRObjectType> kinds) {
			List<MRObject> returned = new List<MRObject>();

			foreach (MRObject a in _levelObjects) {
				if (kinds.Contains(a._name)) {
					returned.Add(a);
				}
			}

			return returned;
		}

		public MoonRideLevel GetNextLevel() {
			// Preset?
			if (MRGameModel.instance._usePresetLevels == true) {
				// Presets wrap around: with three presets, index 4 returns preset 1. The preset
				// object itself is prepared and returned, so it is changed in place.
				MoonRideLevel returned = _presetLevels[_levelNDX % _presetLevels.Length];
				return PrepareLevel(returned);
			}

			MoonRideLevel level = new MoonRideLevel();
			bool descripted = false;

			List<MRObjectType> sides = GetSideDishes();
			List<MRObjectType> desserts = GetDesserts();

			List<MRObjectType> mains = GetMainDishes();

			mains = CollectionUtils.Shuffle<MRObjectType>(mains);
			desserts = CollectionUtils.Shuffle<MRObjectType>(desserts);
			sides = CollectionUtils.Shuffle<MRObjectType>(sides);

			level._objTypesToUse = new List<MRObjectType>();

			// The first two generated levels are fixed. Later levels read _previousLevel, which
			// only PrepareLevel sets, so they depend on an earlier call having run.
			if (_levelNDX == 0) {
				level._timeLength = 15f;
				level._carSpeed = 1f;
				level._starIntensity = 0.85f;
				level._objectsGrabbedFromBank = 0;

				// descripted marks a level whose types are already chosen, so the main pick below
				// is skipped; with zero bank objects the pick loop is skipped too.
				descripted = true;

				// Use less
				mains.Remove(MRObjectType.HOUSE);
				level._objTypesToUse.Add(MRObjectType.HOUSE);
				sides.Remove(MRObjectType.CLOUD);
				level._objTypesToUse.Add(MRObjectType.CLOUD);

				level._objTypesToUse.Add(MRObjectType.STAR);
			}
			else if (_levelNDX == 1) {
				level._timeLength = 30f;
				level._carSpeed = 1f;
				level._starIntensity = 0.8f;

				level._objTypesToUse.Add(MRObjectType.STAR);

				level._objectsGrabbedFromBank = 3;
			}
			else {
				if (Random.value < _chanceToHaveStars) {
					level._objTypesToUse.Add(MRObjectType.STAR);
				}

				level._objectsGrabbedFromBank = _previousLevel._objectsGrabbedFromBank;

				// The roll moves the count by at most one, and the clamp keeps it between 1 and
				// _objLimit, so 5 plus an increase stays 5.
				string objectChange = _objectIncrease.Roll().Key;
				if (objectChange == "increase")
					level._objectsGrabbedFromBank++;
				else if (objectChange == "decrease")
					level._objectsGrabbedFromBank--;

				level._objectsGrabbedFromBank = Mathf.Clamp(level._objectsGrabbedFromBank, 1, _objLimit);

				level._carSpeed = _previousLevel._carSpeed + _carSpeedIncrease.GetRandom();
				level._carSpeed = _carSpeedIncreaseLimit.Clamp(level._carSpeed);

				level._starIntensity = _previousLevel._starIntensity + _starIncrease.GetRandom();
				level._starIntensity = _starRange.Clamp(level._starIntensity);

				// Time follows the same pattern: a previous 58 plus a step of 4 gives 62, which
				// the (30, 60) limit clamps to 60.
				level._timeLength = _previousLevel._timeLength + _timeIncrease.GetRandom();
				level._timeLength = _timeIncreaseLimit.Clamp(level._timeLength);
			}

			level._objTypesToUse.Add(MRObjectType.FLOOR);

			// A new level's _name starts null, which concatenates as empty, so level 2 is named
			// "L2".
			level._name = level._name + "L" + _levelNDX;
			level._ndx = _levelNDX;

			int temp = level._objectsGrabbedFromBank;

			string debugString = "Picking level objects for level: " + level._ndx;

			// Non-scripted levels take one main first, then alternate side and dessert from the
			// shuffled lists: 3 picks give main, side, dessert.
			if (descripted == false) {
				level._objTypesToUse.Add(mains[0]); mains.RemoveAt(0); temp--;
				debugString += "\n" + "ADDED A MAIN... " + level._objTypesToUse[level._objTypesToUse.Count - 1] + " ... " + temp + " picks left.";
			}

			while (temp > 0) {

				if (temp > 0 && sides.Count > 0) {
					level._objTypesToUse.Add(sides[0]); sides.RemoveAt(0); temp--; debugString += "\n" + "ADDED A SIDE... " + level._objTypesToUse[level._objTypesToUse.Count - 1] + " ... " + temp + " picks left.";
				}

				if (temp > 0 && desserts.Count > 0) {
					level._objTypesToUse.Add(desserts[0]); desserts.RemoveAt(0); temp--; debugString += "\n" + "ADDED A DESSERT... " + level._objTypesToUse[level._objTypesToUse.Count - 1] + " ... " + temp + " picks left.";
				}

				// Ends the loop if picks remain but both side and dessert lists are used up.
				if (desserts.Count + sides.Count <= 0) {
					Debug.LogWarning("Ran out of level materials...");
					break;
				}
			}

			print(debugString);
			return PrepareLevel(level);
		}

		public MoonRideLevel PrepareLevel(MoonRideLevel returned) {
			// Every level object whose _name matches a listed type is added, so a type with
			// several objects contributes all of them, in type-list order.
			returned._objsToUse = new List<MRObject>();

			foreach (MRObjectType item in returned._objTypesToUse) {
				foreach (MRObject obj in _levelObjects) {
					if (obj._name == item) {
						returned._objsToUse.Add(obj);
					}
				}
			}
			// SHIFT NEXT SET!!!!!
			if (ConsumeFirstLevel() == true) {
				// Only the first preparation moves FLOOR objects' _nextX forward by 0.5; every
				// later one aligns objects instead.
				foreach (MRObject obj in returned._objsToUse) {
					if (obj._name == MRObjectType.FLOOR) {
						obj._nextX += 0.5f;
					}
				}
			}
			else {
				List<MRObjectType> mains = GetMainDishes();
				List<MRObjectType> desserts = GetDesserts();
				List<MRObjectType> sides = GetSideDishes();

				List<MRObject> mainsA = GetTheseTypes(mains);
				List<MRObject> sidesA = GetTheseTypes(sides);
				List<MRObject> dessertsA = GetTheseTypes(desserts);

				foreach (MRObject obj in returned._objsToUse) {
					if (obj._name == MRObjectType.NULL || obj._name == MRObjectType.FLOOR) {
						continue;
					}

					// Types in neither the dessert nor the side list, such as STAR, are compared
					// against the main group.
					List<MRObject> selected = mainsA;
					if (desserts.Contains(obj._name)) {
						selected = dessertsA;
					}
					else if (sides.Contains(obj._name)) {
						selected = sidesA;
					}

					// currMin starts at the object's own _nextX and drops to the smallest in its
					// group: own 4.0 with group values 2.5 and 6.0 resets it to 2.5.
					float currMin = obj._nextX;

					for (int i = 0; i < selected.Count; i++) {
						float test = selected[i]._nextX;
						if (test < currMin) {
							currMin = test;
						}
					}

					obj.ResetNextX(currMin);
				}
			}

			_levelNDX++;
			_previousLevel = returned;

			return returned;
		}

		public MoonRideLevel GetTitleLevel() {
			MoonRideLevel returned = PrepareLevel(_titleScreenLevel);
			// Undoes PrepareLevel's increment so the title does not use up a level index, though
			// _previousLevel still becomes the title level and the asset's _name is overwritten.
			_levelNDX--;
			returned._name = "title";
			return returned;
		}

		public MoonRideLevel GetTutorialLevel() {
			MoonRideLevel returned = PrepareLevel(_tutorialLevel);
			_levelNDX--;
			returned._name = "tutorial";
			return returned;
		}

	}
}
