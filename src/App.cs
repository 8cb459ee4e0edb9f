/*
 * Boots the app once and then runs every scene change. SetUp finds the overlay, starts the
 * services, and queues the splash and start scenes in SceneSchedule. It then launches a list of
 * SetupTasks, and each task reports back through TaskComplete. When every task has reported, the
 * next scheduled scene is loaded, unless the loading scene was already shown. ChangeScene stops
 * the old routines and then runs ChangeSceneRoutine. That routine fades to the overlay colour and
 * loads the scene by its enum name. It wires the scene's "MVC" controller to a fresh
 * RoutineManager and begins it, then fades back in.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;
using System.Collections;
using MEC;
using UnityEngine.SceneManagement;

public class App : SingletonMonoBehavior<App> {

	// IMPORTANT
	[Header("IMPORTANT")]
	public GameScene _startScene;
	public bool _mute;
	public bool _resetDB;
	public bool _noAnalytics;
	public bool _noGoals;
	public bool _playGamesAsDemos;
	public bool _quickDemos;
	public bool _skipTutorials;
	public string _versionNickname;

	// SERVICES
	[Header("SERVICES")]
	public bool _getTranslations;
	public bool _getUIData;
	public bool _testForRelease;
	public bool _fakePurchases;
	public bool _useDebugHighScoreTables;
	public bool _noRemoteHighScores;

	// DEBUG
	[Header("DEBUG")]
	public bool _debugAppTutorials;
	public bool _debugDemos;
	public bool _debugGoals;
	public bool _debugWaiting;
	public bool _debugMenu;
	public bool _debugPurchases;
	public bool _debugRoutines;
	public bool _debugTranslation;
	public bool _debugSounds;
	public bool _debugBoot;
	public bool _debugAnalytics;

	// ACCESSIBILITY
	[Header("ACCESSIBILITY")]
	public bool _showLoading;
	public bool _showSplashInEditor;
	public bool _showSignatureInEditor;
	public bool _fakePurchasesDelay;
	public bool _gameShowMode;
	public bool _expiring;
	public bool _quickGames;

	// RENDERING
	[Header("RENDERING")]
	public bool _noPauseMenu;
	public bool _noLivingRoomUI;
	public bool _noMusic;
	public bool _skipModals;
	
	[HideInInspector] public DeviceInfo _device;
	[HideInInspector] public Session _session;
	[HideInInspector] public DebugMenu _menu;
	[HideInInspector] public List<SetupTask> _tasks;

	Canvas _overlayCanvas;
	bool _setUp;
	int _tasksComplete;
	float _startTime;
	[HideInInspector] public AppOverlay _overlay;
	[HideInInspector] public string _sceneTag;
	[HideInInspector] public bool _isPaused;
	[HideInInspector] public GameScene _currentScene;
	[HideInInspector] public bool _isChangingScenes;
	[HideInInspector] public bool _isInDemo;
	[HideInInspector] public bool _heardExcuseThisSession;

	/// <summary>
	/// The _setUp guard makes setup run at most once for this instance, even if Start is called
	/// again.
	/// </summary>
	void Start() {
		if ( _setUp ) return;
		SetUp();
	}

	void SetUp() {
		// The lookup depends on the child path 3D_UI_Camera/OverlayCanvas/Overlay. If a child is
		// renamed, Find returns null and the next call throws.
		_overlayCanvas = transform.Find("3D_UI_Camera").Find("OverlayCanvas").GetComponent<Canvas>();
		_overlay = _overlayCanvas.transform.Find("Overlay").GetComponent<AppOverlay>();
		_setUp = true;
		if ( _debugBoot ) {
			Log("Setting up...");
		}
		// Real time is used so that the boot duration logged in TaskComplete ignores
		// Time.timeScale.
		_startTime = Time.realtimeSinceStartup;
		_tasksComplete = 0;
		_tasks = new List<SetupTask>();
		if ( Application.isEditor ) {
			Application.runInBackground = true;
		}
		Screen.sleepTimeout = 30;
		Application.targetFrameRate = 60;
		_session = GetComponent<Session>();
		_session.Init();
		TutorialTracker.instance.Init();
			
		_device = DeviceDetector.GetInfo();
		_overlay.Init(Color.black);
		_menu = gameObject.GetComponent<DebugMenu>();

		KTAnalytics.instance.OnAwake();
		SceneSchedule.Init();
		DOTween.Init();
		AndroidBackButton.instance.Init();
		DB.Init(_resetDB);
		Expiration.Init(_expiring);
		TreasureBox.instance.Init();
		VersionInfo.OnAppStartup();

		// Outside the editor the splash is always queued. In the editor it is queued only when
		// _showSplashInEditor is set. In both cases it is added before _startScene.
		if ( !Application.isEditor || _showSplashInEditor ) {
			SceneSchedule.Add(GameScene.Splash);
		}

		SceneSchedule.Add(_startScene);

		// If we're expired, force loading
		if ( Expiration.HasExpired() ) {
			// Forcing _showLoading also makes TaskComplete return early, so an expired app never
			// advances the schedule from here.
			_showLoading = true;
		}

		_menu.Init();
		_menu.MakeAccessible(_debugMenu);

		// All tasks are added before any of them begins. A task that finishes inside OnBegin is
		// therefore still compared against the final count of eight.
		_tasks.Add(new SetupTask((x) => DemoManager.instance.Init(x), new List<object> { _debugDemos }, "Demos"));
		_tasks.Add(new SetupTask((x) => Goals.instance.Init(x), new List<object> { _debugGoals }, "Goals"));
		_tasks.Add(new SetupTask((x) => Wallet.instance.Init(x), new List<object> { _debugPurchases }, "Wallet"));
		_tasks.Add(new SetupTask((x) => SettingsLoader.instance.Init(x), new List<object> { _getUIData }, "UIData"));
		_tasks.Add(new SetupTask((x) => Translation.instance.Init(x), new List<object> { _getTranslations, _debugTranslation }, "Translation"));
		_tasks.Add(new SetupTask((x) => ModalManager.instance.Init(x), new List<object> { _skipModals }, "Modals"));
		_tasks.Add(new SetupTask((x) => Shop.Purchases.instance.Init(x), new List<object> { _debugPurchases, _fakePurchases }, "Purchases"));
		_tasks.Add(new SetupTask((x) => KTAnalytics.instance.Init(x), new List<object> { _debugAnalytics, _noAnalytics }, "Analytics"));

		// The change to the loading scene starts before the tasks do, so it runs while the tasks
		// are still working.
		if ( _showLoading ) {
			ChangeScene(GameScene.Loading);
		}

		foreach ( SetupTask task in _tasks ) {
			task.OnBegin();
		}
	}

	/// <summary>
	/// Completions are counted rather than tracked per task. The final step fires when the number
	/// of calls equals _tasks.Count, for example on the eighth call with eight tasks.
	/// </summary>
	public void TaskComplete(SetupTask t) {
		_tasksComplete++;
		t.OnComplete();
		if ( _debugBoot ) {
			Log("Setup: Completed task " + t._name);
		}
		if ( _tasksComplete == _tasks.Count ) {
			if ( _debugBoot ) {
				Log("Setup: Took " + TimeUtils.GetDuration(_startTime) + "s. Going to " + _startScene.ToString() + ".");
			}
			if ( _showLoading ) {
				return;
			}
			TreasureBox.instance.SetCoinCounterImmediately(Wallet.instance._coinsInWallet);
			// In the editor with _testForRelease set, the Goals test and a Jackhammer component
			// replace the normal scene schedule.
			if ( instance._testForRelease && _testForRelease && Application.isEditor ) {
				Goals.instance.Test();
				instance.gameObject.AddComponent<Jackhammer>();
				Jackhammer.instance.Init();
			} else {
				SceneChangeParams scp = SceneSchedule.Next();
				// NONE from the schedule means there is nothing to go to, so the current scene
				// stays loaded.
				if ( scp._newScene == GameScene.NONE ) {
					Log("First scene NONE. Staying in current scene.");
				} else {
					ChangeScene(scp);
				}
			}
		}
	}

	/// <summary>
	/// Replaying maps the current scene to its replay scene and leaves through the same
	/// fade-and-wait path as quitting.
	/// </summary>
	public void OnReplayGame() {
		GameScene scene = LivingRoomUtils.GetReplayScene(_currentScene);
		SceneChangeParams scp = new SceneChangeParams(scene);
		Timing.RunCoroutine(ExitGameRoutine(scp));
	}

	public void OnQuitGame(SceneChangeParams scp) {
		Timing.RunCoroutine(ExitGameRoutine(scp));
	}

	/// <summary>
	/// The half-second wait gives the default 0.5 s overlay fade time to finish before the change
	/// begins.
	/// </summary>
	IEnumerator<float> ExitGameRoutine(SceneChangeParams scp) {
		_overlay.Fade();
		yield return Timing.WaitForSeconds(0.5f);
		ChangeScene(scp);
	}

	public void ChangeScene(SceneChangeParams scp) {
		if ( _noMusic ) {
			DB.SetPref(DBKey.SETTINGS_MUSIC_ON, false);
		}
		Routines.Nuke();
		Timing.RunCoroutine(ChangeSceneRoutine(scp));
	}

	public void ChangeScene(GameScene s) {
		// Any exception from building or starting the change is caught here. The overlay is then
		// cleared at once, so the screen is not left covered.
		try {
			SceneChangeParams scp = new SceneChangeParams(s);
			ChangeScene(scp);
		}
		catch {
			Debug.LogWarning("Couldn't change scene. Probably you're in a scene that's not an official GameScene.");
			_overlay.Fade(Color.clear, 0);
		}
	}

	public IEnumerator<float> ChangeSceneRoutine(SceneChangeParams scp) {

		// Keep track of what is played as a demo
		if ( _isInDemo || _playGamesAsDemos ) {
			// Once a demo is running, each change keeps _isInDemo true only while the target is a
			// game scene. Going to a non-game scene turns it off, and from then on only plain
			// visits are logged, unless _playGamesAsDemos is set.
			_isInDemo = LivingRoomUtils.IsGameScene(scp._newScene);
			KTAnalytics.instance.Event("app", "visit", "demo_" + scp._newScene.ToString());
		}
		
		KTAnalytics.instance.Event("app", "visit", scp._newScene.ToString());
		// The flag stays true from here until one second after the fade-in starts at the end of
		// this routine.
		_isChangingScenes = true;
		_overlay.Fade();
		if ( SoundLibrary.instance != null ) {
			SoundLibrary.instance.TweenGlobalVolume(0, .5f);
		}

		// The wait matches the 0.5 s fade and volume tween, so the load happens behind a covered
		// screen with the sound down.
		yield return Timing.WaitForSeconds(.5f);
		ModalManager.instance.OnLeaveScene();

		// NONE has no scene to load by name, so it is replaced with LivingRoom before loading.
		if ( scp._newScene == GameScene.NONE ) {
			scp._newScene = GameScene.LivingRoom;
			Debug.LogError("Cannot go to GameScene.NONE. Reverting to LivingRoom.");
		}
		GameScene newScene = scp._newScene;
		_currentScene = newScene;
		Log("Going to scene: " + newScene.ToString());
		// Loading uses the enum's name, so each GameScene value must match a scene name in the
		// build.
		SceneManager.LoadScene(newScene.ToString());

		// SceneManager.LoadScene completes on the next frame, so the object searches below wait
		// one frame first.
		yield return Timing.WaitForOneFrame;

		ModalManager.instance.OnEnterScene();

		KTLocalize[] localizers = FindObjectsOfType<KTLocalize>();
		foreach ( KTLocalize loc in localizers ) {
			loc.UpdateText();
		}

		// The controller is found only through a GameObject named "MVC". The same new
		// RoutineManager is shared by the static Routines and by that controller.
		GameObject mvc = GameObject.Find("MVC");
		IControllable controller = null;
		if ( mvc != null ) {
			controller = mvc.GetComponent<IControllable>();
			RoutineManager newRoutines = new RoutineManager(newScene, _debugRoutines);
			Routines._routines = newRoutines;
			controller._routines = newRoutines;
			// Only scenes that LivingRoomUtils marks as needing one get the pause modal, which is
			// wired to the controller's callback.
			if ( LivingRoomUtils.NeedPauseMenu(newScene) ) {
				ModalManager.instance.ShowModal(ModalType.PAUSE_MENU, controller._pauseMenuCallback);
				Routines.InitPauseables();
			}

			if ( _gameShowMode ) {
				GameShowResetter.instance.OnChangeScene(newScene);
			}
		}

		// The sound flags are copied before Init on every change, after the new scene has loaded.
		if ( SoundLibrary.instance != null ) {
			SoundLibrary.instance._debugSounds = _debugSounds;
			SoundLibrary.instance._mute = _mute;
			SoundLibrary.instance.Init();
		}

		// A missing controller is only logged. The debug buttons and the fade-in still run, so the
		// screen is not left black.
		if ( controller == null ) {
			Log("ERROR: Couldn't find IControllable in scene " + newScene.ToString() + "!");
		} else {
			controller.Begin(scp);
		}
		RefreshDebugButtons();
		_overlay.FadeOut();
		// The extra second covers the default 0.5 s FadeOut before _isChangingScenes is cleared.
		yield return Timing.WaitForSeconds(1f);
		_isChangingScenes = false;
	}

	public void RefreshDebugButtons() {
		List<DebugMenu.DebugButton> buttons = CustomDebugMenuSets.GetButtonsForScene(_currentScene);
		_menu.DrawMenu(buttons, _currentScene);
	}

	public void Log(System.Object msg) {
		print("<color=green>APP:</color> " + msg.ToString());
	}

	/// <summary>
	/// Pressing K resets the GOAL_TEST goal and then consumes 1 from it.
	/// </summary>
	public void Update() {
		if ( Input.GetKeyDown(KeyCode.K) ) {
			Goals.instance._goalDict[DBKey.GOAL_TEST].Reset();
			Goals.instance.Consume(DBKey.GOAL_TEST, 1);
		}
	}
}
