using UnityEngine;
namespace TroubleCat
{
	/// <summary> Controller that transitions the game state. </summary>
	public class CBAppController : KTController<CBAppController>, IControllable
	{
		public GameState		_gameState; 										// What state to transition the game to.
		public bool				_startInHardMode;									// Start game in hard mode against the cat.
		public bool				_skipLevelAnimations;								// Skips the beginning and end level animations.
		public	bool			_superStrengthCat;									// Cat can take apples with one hit.
		public ForceBeaten		_beatenGame	= ForceBeaten.FROM_DB;					// Override completion state, to test stages.
		public void
		OnHitPlay()
		{
			Destroy(GameObject.Find("MenuUI"));
			Destroy(GameObject.Find("MenuMVC"));
		}

		///<summary> Creates all game objects and connects them to each other. </summary>
		public override void
		Begin(SceneChangeParams s)
		{
			base.Begin(s);
			// A YES or NO override writes the stored completion flag, replacing the saved value
			// for this and later runs.
			if (_beatenGame != ForceBeaten.FROM_DB) DB.SetPref(DBKey.TC_FinishedGameBefore, _beatenGame == ForceBeaten.YES ? true : false);
			Camera.main.GetComponent<CameraDeviceModifier>().Init();
			
			GameObject.Find("GameUI").GetComponent<UIFader>().Init();
			GameObject.Find("MenuUI").GetComponent<UIFader>().Init();
			UIFader	fader	= GameObject.Find("UIOverlay").GetComponent<UIFader>();
			fader.Init();
			// The overlay starts fully opaque and then fades to clear, hiding the scene while it
			// sets up.
			fader.FadeTo(1.0f, true, 0, true);
			fader.FadeTo(0.0f, false, 1, true);
			// UI faders, parallax and music are initialised before the chosen controller so they
			// exist when it starts.
			GameObject.Find("Layers").GetComponent<ParallaxStack>().Init();

			MusicBehavior_Stems	stemton	= SingletonKTBehavior<SoundLibrary>.instance.GetComponent<MusicBehavior_Stems>();
			stemton.Init();
			stemton.StartMusic(new System.Collections.Generic.Dictionary<string, float>());

			// Any state other than MENU or TUTORIAL starts regular play.
			if (_gameState == GameState.MENU)
			{
				SingletonKTBehavior<CBMenuController>.instance.Init();
			}
			else if (_gameState == GameState.TUTORIAL)
			{
				SingletonKTBehavior<CBGameController>.instance.Init(true, _startInHardMode);
			}
			else
			{
				SingletonKTBehavior<CBGameController>.instance.Init(false, _startInHardMode);
			}
		}
		// IControllable
		RoutineManager			IControllable._routines				{get {return _routines;} set {_routines = value;}}
		ModalCallback			IControllable._highScoreCallback	{get {return _highScoreCallback;} set {_highScoreCallback = value;}}
		ModalCallback			IControllable._pauseMenuCallback	{get {return _pauseMenuCallback;} set {_pauseMenuCallback = value;}}
	}
}
