/*
 * Runs a set of checks that assert settings across the app and its scenes hold expected values. It
 * clears the database, then a coroutine checks App-wide settings once and loads each scene in
 * turn, running that scene's check against its model singletons. Every Assert call feeds one
 * shared pair of counters, so the integrity figure printed after a failing scene is cumulative
 * over all checks so far. The routine ends by loading LivingRoom with a screenshot parameter.
 */
using System.Collections.Generic;
using System.Linq;
using MEC;
using UnityEngine;
using UnityEngine.Events;

public class Jackhammer : SingletonMonoBehavior<Jackhammer> {
    /// <summary>
    /// Failed assertions since the routine last started. Assert only increments it; it is reset to
    /// zero only at the start of JackhammerRoutine.
    /// </summary>
    public int errorCount;
    public int assertCount;

    /// <summary>
    /// Wipes the database, then starts the routine through MEC, tied to this GameObject. The scene
    /// checks run later, across frames, not inside this call.
    /// </summary>
    public void Init() {
        DB.ClearAll();
        Timing.RunCoroutine(JackhammerRoutine(), gameObject);
    }
    
    /// <summary>
    /// Counts every call, pass or fail, so assertCount is the denominator of the integrity
    /// percentage. Every failure logs the same message, so only the per-scene integrity print shows
    /// where errors arose.
    /// </summary>
    public void Assert(bool condition) {
        assertCount += 1;
        if (!condition) {
            errorCount += 1;
            Debug.LogError("ReleaseError");
        }
    }

    /// <summary>
    /// Wraps a plain method in a UnityEvent so the lookup below can hold every check as one value
    /// type. Invoke on the result calls the method.
    /// </summary>
    UnityEvent GetEvent(System.Action a) {
        var evt = new UnityEvent();
        evt.AddListener(delegate { a(); });
        return evt;
    }

    IEnumerator<float> JackhammerRoutine() {
        print("Starting jackhammer...");

        // The counters restart here, so a second Init begins a fresh tally.
        errorCount = 0;
        assertCount = 0;
        // Maps each scene to its check. Add throws on a repeated key, so each scene may appear
        // only once. Scenes left out only get a warning and are never loaded.
        Dictionary<GameScene, UnityEvent> checkLookup = new Dictionary<GameScene, UnityEvent>();
        checkLookup.Add(GameScene.LivingRoom, GetEvent(CheckLivingRoom));
        checkLookup.Add(GameScene.MoonRide, GetEvent(CheckMoonRide));
        checkLookup.Add(GameScene.TroubleCat, GetEvent(CheckTroubleCat));
        checkLookup.Add(GameScene.TroubleCatGameOver, GetEvent(CheckTroubleCatGameOver));
        checkLookup.Add(GameScene.Sudoku, GetEvent(CheckFundoku));
        checkLookup.Add(GameScene.DinoFinder, GetEvent(CheckDinoFinder));
        checkLookup.Add(GameScene.FrogJump, GetEvent(CheckFrogJump));
        checkLookup.Add(GameScene.Signature, GetEvent(CheckSignature));
        GameScene[] allScenes = (EnumUtils.GetValues<GameScene>()).ToArray();

        // App-wide checks run first, in whatever scene is current, and their asserts count toward
        // every later integrity figure.
        CheckApp();

        for (int i=0; i<allScenes.Length; i++) {
            GameScene s = allScenes[i];
            var prevErrors = errorCount;
            // NONE is skipped before the lookup, so it neither warns nor loads.
            if (s == GameScene.NONE) continue;
            if (!checkLookup.ContainsKey(s)) Debug.LogWarning("No check function for scene: " + s);
            else {
                App.instance.ChangeScene(s);
                // The two-second wait gives the new scene time to load before its check reads that
                // scene's model instances.
                yield return Timing.WaitForSeconds(2);
                checkLookup[s].Invoke();
                // Scenes that added no errors print nothing.
                if (prevErrors == errorCount) continue;
                // This is the cumulative pass rate over all asserts so far. With 40 asserts and 2
                // errors: (40-2)/40 = 0.95, rounded to 95. assertCount cannot be zero here, since
                // every new error comes with a new assert.
                float integrity = (assertCount-errorCount)/(float)assertCount;
                integrity = Mathf.RoundToInt(integrity * 100);
                print("After " + s + ": integrity " + integrity + "%");
            }
        }

        if (errorCount>0) Debug.LogWarning("Finished with errors: " + errorCount);
        else Debug.Log("All good, captain. Ship it!");

        // After the report, the routine returns to LivingRoom with a makeScreenshots parameter set
        // to yes.
        SceneChangeParams screenshot = new SceneChangeParams(GameScene.LivingRoom);
        screenshot.Add("makeScreenshots", "yes");
        App.instance.ChangeScene(screenshot);
    }

    /// <summary>
    /// Each scene check reads fields on that scene's model singletons and asserts they hold their
    /// expected values, mostly false for the boolean switches.
    /// </summary>
    public void CheckSignature() {
        Assert(!SignatureMaker.SignatureModel.instance._showTutorial);
        Assert(!SignatureMaker.SignatureModel.instance._needToSubmitHighScore);
        Assert(SignatureMaker.SignatureModel.instance._returningToDemo == "no");
    }
    public void CheckFrogJump() {
        Assert(!FrogJump.FJGameModel.instance._forceStartLevel);
        Assert(!FrogJump.FJGameModel.instance._skipIntro);
        Assert(!FrogJump.FJGameModel.instance._easyLevels);
    }
    public void CheckFundoku() {
        Assert(!Fundoku.SUModel.instance._forceSeed);
        Assert(!Fundoku.SUModel.instance._selfSolvingPuzzles);
        Assert(!Fundoku.SUModel.instance._showTutorial);
        Assert(!Fundoku.SUModel.instance._waitingForHS);
    }
    public void CheckDinoFinder() {
        Assert(DinoFinder.DFModel.instance._forceEnvironment == DinoFinder.EnvironmentType.NONE);
        Assert(!DinoFinder.DFModel.instance._skipTitles);
        Assert(!DinoFinder.DFModel.instance._infiniteTime);
    }
    public void CheckMoonRide() {
        Assert(!MoonRider.MRGameModel.instance._skipTitle);
        Assert(!MoonRider.MRGameModel.instance._forceFantasyOff);
        Assert(!MoonRider.MRGameModel.instance._usePresetLevels);
        Assert(!MoonRider.MRGameModel.instance._skipTutorial);
        Assert(!MoonRider.MRGameModel.instance._debugFantasy);
        Assert(!MoonRider.MRGameModel.instance._showTutorialLevel);
        // Speed must equal exactly 1, compared with no tolerance.
        Assert(MoonRider.MRGameModel.instance._gameSpeed == 1);
        Assert(!MoonRider.MRGameModel.instance._invincible);
        Assert(!MoonRider.MRGameModel.instance._keepObjectsForever);
    }
    public void CheckTroubleCat() {
        Assert(TroubleCat.CBAppController.instance._gameState == TroubleCat.GameState.MENU);
        Assert(TroubleCat.CBAppController.instance._beatenGame == TroubleCat.ForceBeaten.FROM_DB);
        Assert(!TroubleCat.CBAppController.instance._startInHardMode);
        Assert(!TroubleCat.CBAppController.instance._skipLevelAnimations);
        Assert(!TroubleCat.CBAppController.instance._superStrengthCat);
        Assert(!TroubleCat.CBGameModel.instance._useDebugLevel);
        Assert(!TroubleCat.CBGameModel.instance._tutorialActive);
    }
    public void CheckTroubleCatGameOver() {
        Assert(!TroubleCat.CBGameOverModel.instance._forceLevelResult);
    }
    public void CheckLivingRoom() {
        Assert(!LivingRoom.ModuleModel.instance._debugModules);
        Assert(LivingRoom.ModuleModel.instance._startingPlace == "couch");
        Assert(!LivingRoom.ModuleModel.instance._unlockAllGames);
        Assert(!LivingRoom.ModuleModel.instance._comingFromGameScene);
        Assert(!LivingRoom.ModuleModel.instance._returningFromCompletedDemoGame);
        Assert(!LivingRoom.ModuleModel.instance._leaveWallsDisabled);
        Assert(!LivingRoom.ModuleModel.instance._fastAnimations);
        Assert(!LivingRoom.ModuleModel.instance._skipExcuses);
        Assert(!LivingRoom.ModuleModel.instance._showReviewFunnelInEditor);
        Assert(!LivingRoom.ModuleModel.instance._easyMinigames);
        Assert(!LivingRoom.ModuleModel.instance._debugWorldGeneration);
        // The default decoration set is read once and its three styles are checked together.
        LivingRoom.WorldDecorationSet set = LivingRoom.ModuleModel.instance._defaultDecorationSet;
        Assert(set._startingFurnitureStyle == LivingRoom.StartingFurnitureStyle.FUN);
        Assert(set._wallColorStyle == LivingRoom.StartingWallStyle.PINK);
        Assert(set._weatherStyle == LivingRoom.WeatherDecorationStyle.SUNNY);
        // The per-day counts must equal these exact numbers.
        Assert(LivingRoom.ModuleModel.instance._furnitureAvailablePerDay == 6);
        Assert(LivingRoom.ModuleModel.instance._furnitureTypeChangesPerDay == 4);
        Assert(!LivingRoom.ModuleModel.instance._oneGameNotPurchased);
        Assert(!LivingRoom.ModuleModel.instance._startInFurnitureCategory);
        Assert(!LivingRoom.ModuleModel.instance._debugMailCat);
        Assert(!LivingRoom.ModuleModel.instance._sellAllFurniture);
        Assert(!LivingRoom.ModuleModel.instance._debugFurniture);
        Assert(!LivingRoom.ModuleModel.instance._haveAllFurniture);
        Assert(!LivingRoom.ModuleModel.instance._showOnlyWallFurniture);
        Assert(!LivingRoom.ModuleModel.instance._autoSelectFirstFurnitureInBox);
        Assert(!LivingRoom.ModuleModel.instance._loadDebugSetup);
        Assert(!LivingRoom.ModuleModel.instance._autoOpenFurnitureMenu);
        Assert(!LivingRoom.ModuleModel.instance._useTinyDebugFloor);
        Assert(!LivingRoom.ModuleModel.instance._checkForFurnitureModelTranslations);
    }

    /// <summary>
    /// Besides App's own fields, this checks singletons such as Translation, DemoManager and
    /// Wallet, plus a high-score component.
    /// </summary>
    public void CheckApp() {
        Assert(App.instance._startScene==GameScene.LivingRoom);
        Assert(!App.instance._mute);
        Assert(!App.instance._resetDB);
        Assert(!App.instance._noAnalytics);
        Assert(!App.instance._noGoals);
        Assert(!App.instance._playGamesAsDemos);
        Assert(!App.instance._quickDemos);
        Assert(!App.instance._skipTutorials);
        // This string is the one setting that must be non-empty rather than false.
        Assert(!string.IsNullOrEmpty(App.instance._versionNickname));
        Assert(!App.instance._getTranslations);
        Assert(!App.instance._getUIData);
        Assert(!App.instance._fakePurchases);
        Assert(!App.instance._useDebugHighScoreTables);
        Assert(!App.instance._debugAppTutorials);
        Assert(!App.instance._debugDemos);
        Assert(!App.instance._debugGoals);
        Assert(!App.instance._debugWaiting);
        Assert(!App.instance._debugMenu);
        Assert(!App.instance._debugPurchases);
        Assert(!App.instance._debugRoutines);
        Assert(!App.instance._debugTranslation);
        Assert(!App.instance._debugSounds);
        Assert(!App.instance._debugBoot);
        Assert(!App.instance._debugAnalytics);
        Assert(!App.instance._showLoading);
        Assert(!App.instance._showSplashInEditor);
        Assert(!App.instance._showSignatureInEditor);
        Assert(!App.instance._fakePurchasesDelay);
        Assert(!App.instance._gameShowMode);
        Assert(!App.instance._expiring);
        Assert(!App.instance._quickGames);
        Assert(!App.instance._noPauseMenu);
        Assert(!App.instance._noLivingRoomUI);
        Assert(!App.instance._noMusic);
        Assert(!App.instance._skipModals);

        var appcomponents = App.instance.gameObject;
        Assert(Translation.instance._forcedLanguageAtStartup == TLanguage.NONE);
        // Reads the high-score component from App's own GameObject, not from a singleton.
        Assert(appcomponents.GetComponent<RaltaVex.EDD_HighScoreService>()._logLevelShown == RaltaVex.LogLevel.WARNINGS);
        Assert(!KTAnalytics.instance._disabled);
        // Both demo timings must equal these exact values.
        Assert(DemoManager.instance._demoTime == 60);
        Assert(DemoManager.instance._minimumTimeForDemo == 10);
        Assert(!TutorialTracker.instance._useForcedCompleted);
        Assert(!TutorialTracker.instance._forceTeachPause);
        Assert(!Shop.IAPService.instance._forceInitError);
        Assert(!Wallet.instance._forceCoinCount);
    }
}
