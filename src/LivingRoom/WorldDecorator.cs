/*
 * Builds and applies the room's look from a WorldDecorationSet. The AddToSet overloads fill a
 * set's fields from WorldDecoratorVO's lookup tables, and the Apply methods push a set into the
 * scene: wall and floor material colors, sun lights, an outside prefab, and furniture appended to
 * the room stack. WorldDecoratorVO.Init must run before a furniture style is added, because it
 * builds the furniture JSON table. WorldDecorationSet and RoomLightSettings are serializable
 * records of those choices.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace LivingRoom {

	[System.Serializable]
	public class RoomItemShopInfo {
		public RoomItemAttachType _type;
		public Vector2 _dimensions;
		public string _modelName;
		public FurnitureSize _size;
	}

	public class WorldDecorator : SingletonKTBehavior<WorldDecorator> {
		public GameObject[] _outsidePrefabs;
		public Material _wallMaterialToChange;
		public Material _floorMaterialToChange;
		public Light _sunLight;
		public Light _sunBounceLight;
		public Light _roomLight;
		public Transform _outsideParent;

		/// <summary>
		/// Loads the furniture tables, then caches the "World/Outside" parent, which ApplyWeather
		/// needs.
		/// </summary>
		public void Init() {
			WorldDecoratorVO.Init();
			_outsideParent = GameObject.Find("World/Outside").transform;
		}

		public void Log(System.Object msg) {
			if (!ModuleModel.instance._debugWorldGeneration) {
				return;
			}
			print("WORLD: " + msg.ToString());
		}

		/// <summary>
		/// The dictionary indexer throws if the style has no entry, as happens when its resource
		/// file was not found in WorldDecoratorVO.Init.
		/// </summary>
		public WorldDecorationSet AddToSet(WorldDecorationSet addingTo, StartingFurnitureStyle styleAdded) {
			addingTo._startingFurnitureStyle = styleAdded;
			addingTo._startingRoomItems = WorldDecoratorVO._startingPlacedFurnitureJSON[styleAdded];
			if (ModuleModel.instance._debugWorldGeneration) {
				List<RoomItem> items = JsonConvert.DeserializeObject<List<RoomItem>>(addingTo._startingRoomItems);
				string str = string.Empty;
				for (int i = 0; i < items.Count; i++) {
					str += items[i]._ownedItem.GetNickname() + ",  ";
				}
				Log("LOADED FURNITURE: " + str);
			}

			return addingTo;
		}

		/// <summary>
		/// Matches by object name, so the prefab for SNOWING must be named "SNOWING"; returns null
		/// if none matches.
		/// </summary>
		GameObject FindOutsidePrefab(WeatherDecorationStyle style) {
			foreach (GameObject outside in _outsidePrefabs) {
				if (outside.name == style.ToString()) {
					return outside;
				}
			}
			return null;
		}
		/// <summary>
		/// Only the bounce table is checked, though both light tables are read. They share the same
		/// four keys. On a miss the set is left unchanged.
		/// </summary>
		public WorldDecorationSet AddToSet(WorldDecorationSet addingTo, WeatherDecorationStyle styleAdded) {
			Log("Added weather style: "+styleAdded);

			if (WorldDecoratorVO._sunBounceSettings.ContainsKey(styleAdded)) {
				addingTo._weatherStyle = styleAdded;
				addingTo._sunSettings = WorldDecoratorVO._sunSettings[styleAdded];
				addingTo._sunBounceSettings = WorldDecoratorVO._sunBounceSettings[styleAdded];
			} else {
				Debug.LogError("No weather settings for: "+styleAdded);
			}

			return addingTo;
		}

		/// <summary>
		/// The wall and floor tables hold the same six keys, so checking the floor table covers
		/// both reads.
		/// </summary>
		public WorldDecorationSet AddToSet(WorldDecorationSet addingTo, StartingWallStyle styleAdded) {
			Log("Added wall style: " + styleAdded);

			if (WorldDecoratorVO._floorColors.ContainsKey(styleAdded)) {
				addingTo._wallColorStyle = styleAdded;
				addingTo._floorColor = WorldDecoratorVO._floorColors[styleAdded];
				addingTo._wallColor = WorldDecoratorVO._wallColors[styleAdded];
			} else {
				Debug.LogError("No wall style settings for: " + styleAdded);
			}

			return addingTo;
		}

		public void ApplyWeather(WorldDecorationSet decoration) {
			decoration._sunSettings.Apply(_sunLight);
			decoration._sunBounceSettings.Apply(_sunBounceLight);

			// destroy previous if there is one
			for (int c = _outsideParent.childCount - 1; c >= 0; --c) {
				// Children are removed from the last index down; Unity's Destroy takes effect at
				// frame end, so the old outside scene stays visible during this frame.
				Destroy(_outsideParent.GetChild(c).gameObject);
			}

			GameObject withThisPrefab = FindOutsidePrefab(decoration._weatherStyle);
			// With no matching prefab the outside stays empty, since earlier children are already
			// gone.
			if (withThisPrefab != null) {
				var outside = Instantiate(withThisPrefab, _outsideParent);
				outside.transform.localEulerAngles = Vector3.zero;
				outside.transform.localPosition = Vector3.zero;
			}
		}

		/// <summary>
		/// Sets "_Color" on the referenced material assets, so every renderer sharing them changes.
		/// </summary>
		public void ApplyWalls(WorldDecorationSet decoration) {
			_wallMaterialToChange.SetColor("_Color", ColorUtils.HexToRGB(decoration._wallColor));
			_floorMaterialToChange.SetColor("_Color", ColorUtils.HexToRGB(decoration._floorColor));
		}

		/// <summary>
		/// Deserializes the set's JSON and appends each item's owned item, then each placed item,
		/// to the room stack. Nothing is removed, and NONE's empty list adds nothing.
		/// </summary>
		public void ApplyFurniture(WorldDecorationSet decoration) {
			List<RoomItem> inserting = JsonConvert.DeserializeObject<List<RoomItem>>(decoration._startingRoomItems);
			List<OwnedItem> ownedItems = new List<OwnedItem>();
			string s = string.Empty;
			for (int i = 0; i < inserting.Count; i++) {
				s += (inserting[i]._ownedItem.GetNickname() + ", ");
				ownedItems.Add(inserting[i]._ownedItem);
			}
			foreach (var item in ownedItems) {
				RoomStackVO.instance._roomStack._ownedItems.Add(item);
			}

			foreach (var item in inserting) {
				RoomStackVO.instance._roomStack._placedItems.Add(item);
			}
		}

		public override void OnDestroy() {
			base.OnDestroy();
		}
	}

	/// <summary>
	/// Lookup tables keyed by style. The color strings are hex codes that ColorUtils.HexToRGB
	/// converts.
	/// </summary>
	public static class WorldDecoratorVO {
		public static Dictionary<StartingWallStyle, string> _wallColors = new Dictionary<StartingWallStyle, string>() {
			{ StartingWallStyle.YELLOW, "#A0A84D"},
			{ StartingWallStyle.PINK, "#854B76"},
			{ StartingWallStyle.GREEN, "#508A57"},
			{ StartingWallStyle.GRAY, "#414141"},
			{ StartingWallStyle.BLUE, "#3C5382" },
			{ StartingWallStyle.BEIGE, "#5E5648"}
		};


		public static Dictionary<StartingWallStyle, string> _floorColors = new Dictionary<StartingWallStyle, string>() {
			{ StartingWallStyle.YELLOW, "#C18562"},
			{ StartingWallStyle.PINK, "#7A61C0"},
			{ StartingWallStyle.GREEN, "#284D2E"},
			{ StartingWallStyle.GRAY, "#3A3A3A"},
			{ StartingWallStyle.BLUE, "#283543"},
			{ StartingWallStyle.BEIGE, "#44341A"}
		};

		/// <summary>
		/// The constructor takes intensity before range: for SUNNY, the color is "#FFDD96", the
		/// intensity 1.98 and the range 1.
		/// </summary>
		public static Dictionary<WeatherDecorationStyle, RoomLightSettings> _sunSettings = new Dictionary<WeatherDecorationStyle, RoomLightSettings>() {
			{ WeatherDecorationStyle.SUNNY,  new RoomLightSettings("#FFDD96", 1.98f, 1f)},
			{ WeatherDecorationStyle.RAINING,  new RoomLightSettings("#8E8E8E", 1.98f, 1f)},
			{ WeatherDecorationStyle.SNOWING, new RoomLightSettings("#FFFFFF", 1.55f, 1f)},
			{ WeatherDecorationStyle.AUTUMN,  new RoomLightSettings("#FFC000", 1.94f, 1f)},
		};


		public static Dictionary<WeatherDecorationStyle, RoomLightSettings> _sunBounceSettings = new Dictionary<WeatherDecorationStyle, RoomLightSettings>() {
			{ WeatherDecorationStyle.SUNNY, new RoomLightSettings("#FFDD96", 0.48f, 1f)},
			{ WeatherDecorationStyle.RAINING, new RoomLightSettings("#8E8E8E", 0.48f, 1f)},
			{ WeatherDecorationStyle.SNOWING,  new RoomLightSettings("#FFFFFF", 0.63f, 1f) },
			{ WeatherDecorationStyle.AUTUMN,  new RoomLightSettings("#FFC000", 0.69f, 1f)}
		};

		public static Dictionary<StartingFurnitureStyle, string> _startingPlacedFurnitureJSON;

		/// <summary>
		/// Loads "R_FURNITURE_SET_" plus each style name, for example "R_FURNITURE_SET_MODERN" for
		/// a style named MODERN. Missing files are only logged, so those styles stay out of the
		/// table.
		/// </summary>
		public static void Init() {
			StartingFurnitureStyle[] STARTING_STYLES = EnumUtils.GetValues<StartingFurnitureStyle>().ToArray();
			_startingPlacedFurnitureJSON = new Dictionary<StartingFurnitureStyle, string>();
			int recovered = 0;
			for (int i = 0; i < STARTING_STYLES.Length; i++) {
				if (STARTING_STYLES[i] == StartingFurnitureStyle.NONE) {
					continue;
				}
				string set = "R_FURNITURE_SET_" + STARTING_STYLES[i].ToString();
				TextAsset asset = ResourcesUtils.Load(set);
				if (asset == null) {
					WorldDecorator.instance.Log("VO: No resources file for " + set + " yet...");
				} else {
					recovered++;
					_startingPlacedFurnitureJSON.Add(STARTING_STYLES[i], asset.text);
				}
			}
			string noFurniture = JsonConvert.SerializeObject(new List<RoomItem>());
			// NONE is skipped in the loop and always mapped to a serialized empty list, so it
			// never needs a resource file.
			_startingPlacedFurnitureJSON[StartingFurnitureStyle.NONE] = noFurniture;
			WorldDecorator.instance.Log("VO: On init, recovered " + recovered + " sets from resources.");
		}
	}

	/// <summary>
	/// The player's room choices. ExitRoutine stores this set in the room stack as its world
	/// settings.
	/// </summary>
	[System.Serializable]
	public class WorldDecorationSet {
		public StartingWallStyle _wallColorStyle;
		public string _wallColor;
		public string _floorColor;
		public StartingFurnitureStyle _startingFurnitureStyle;
		public string _startingRoomItems;
		public WeatherDecorationStyle _weatherStyle;
		public RoomLightSettings _sunSettings;
		public RoomLightSettings _sunBounceSettings;

		public override string ToString() {
			return "WorldDecorationSet:" + _wallColorStyle +"," + _startingFurnitureStyle+"," + _weatherStyle;
		}
	}

	[System.Serializable]
	public class RoomLightSettings {
		public string _color;
		public float _range;
		public float _intensity;

		public RoomLightSettings(string color, float intensity, float range = 1.0f) {
			_color = color;
			_range = range;
			_intensity = intensity;
		}

		/// <summary>
		/// Converts the hex color and copies intensity and range onto the light.
		/// </summary>
		public void Apply(Light light) {
			light.color = ColorUtils.HexToRGB(_color);
			light.intensity = _intensity;
			light.range = _range;
		}
	}
}
