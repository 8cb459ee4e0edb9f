/*
 * Holds the intro's state: per-step skip flags, the player's WorldDecorationSet and the event to
 * switch to when the intro ends. The Assign methods turn a button name into a style enum and pass
 * it to WorldDecorator.AddToSet, which fills _userSet in place. The key getters build translation
 * keys from that set.
 */
using UnityEngine;
using MEC;
namespace LivingRoom {
	public class IntroModel : SingletonKTBehavior<IntroModel> {
		public bool _skipLanguageSelect;
		public bool _skipPrologue;
		public bool _skipWallColor;
		public bool _skipFurniture;
		public bool _skipWeather;
		public bool _skipEpilogue;
		public bool _fastForward;
		public WorldDecorationSet _userSet;
		public RoomStateEvent _visitorRecoverEvent;



		/// <summary>
		/// Reads the follow-up event from the params and marks it "comingFromIntro" so the next
		/// module can tell where it came from. Only the language step is skipped from here.
		/// </summary>
		public void Init(RoomStateEvent e) {
			_visitorRecoverEvent = (RoomStateEvent)e._parms["visitorRecoverEvent"];
			_visitorRecoverEvent._parms["comingFromIntro"] = true;

			if (ModuleModel.instance._fastAnimations) {
				Debug.LogWarning("FAST FORWARD BECAUSE FAST ANIMATIONS IN MODULE MODEL");
				_fastForward = true;
			}
			if (Translation.instance.CanAssumeUserLanguage()) {
				_skipLanguageSelect = true;
			}
		}

		/// <summary>
		/// For "color_pink", Split('_')[1] gives "pink", then "PINK", parsed as
		/// StartingWallStyle.PINK.
		/// </summary>
		public void AssignWallColor(string colorName) {
			// trim off color_ from front
			colorName = colorName.Split('_')[1];
			StartingWallStyle styleChosen = EnumUtils.Parse<StartingWallStyle>(colorName.ToUpper());
			WorldDecorator.instance.AddToSet(_userSet, styleChosen);
		}

		public void AssignFurnitureStyle(string furnitureName) {
			// trim off furniture_ from front
			furnitureName = furnitureName.Split('_')[1];
			StartingFurnitureStyle styleChosen = EnumUtils.Parse<StartingFurnitureStyle>(furnitureName.ToUpper());
			WorldDecorator.instance.AddToSet(_userSet, styleChosen);
		}

		public void AssignWeatherStyle(string weatherName) {
			// trim off weather_ from front
			weatherName = weatherName.Split('_')[1];
			WeatherDecorationStyle styleChosen = EnumUtils.Parse<WeatherDecorationStyle>(weatherName.ToUpper());
			WorldDecorator.instance.AddToSet(_userSet, styleChosen);
		}

		/// <summary>
		/// With PINK chosen this returns "INTRO_WALLS_PINK"; the other two getters follow the same
		/// pattern.
		/// </summary>
		public string GetWallColorAnswerKey() {
			return "INTRO_WALLS_"+_userSet._wallColorStyle.ToString();
		}

		public string GetFurnitureAnswerKey() {
			return "INTRO_FURNITURE_" + _userSet._startingFurnitureStyle.ToString();
		}

		public string GetWeatherAnswerAsKey() {
			return "INTRO_WEATHER_" + _userSet._weatherStyle.ToString();
		}
	}
}
