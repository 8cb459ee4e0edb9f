/*
 * Runs the living room scene and switches it between room modules. Begin initialises the model,
 * then the factories and managers, loads the room stack, and then queues module changes. It first
 * starts a FURNITURE recover event, and then, depending on flags the model set from the scene
 * parameters, an INTRO, INTRO_END or VISITOR event. ChangeModule tears down the current module,
 * tells the music about the event, records the event in the model's history, and instantiates and
 * begins the next module through ModuleFactory. The remaining public handlers answer UI buttons
 * and modal callbacks: they put the current module into modal mode and later take it out again
 * through MEC coroutines run under tags made in Begin.
 */
using MEC;
using Shop;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace LivingRoom {
    public class ModuleController : KTController < ModuleController >, IControllable {

        /// <summary>
        /// Tag for the language-change goal coroutine; the settings callback kills it before each
        /// new language change, so only the latest change's routine stays pending.
        /// </summary>
        private string _changeLangTag;
        private string _tutorialTag;
        /// <summary>
        /// Tag shared by the coroutines that open the goals modal and return the module from modal
        /// mode.
        /// </summary>
        private string _tag;

        static UnityEngine.Events.UnityAction < AppModal.Response, AppModal> _cachedModalAction;

        /// <summary>
        /// Prints only when ModuleModel._debugModules is on, appending the last event from the
        /// model's state history, or "none" before any module change.
        /// </summary>
        void Log(object msg) {
            if (!ModuleModel.instance._debugModules) {
                return;
            }
            string curr = ModuleModel.instance.GetMostRecentEvent() == null ? "none" : ModuleModel.instance.GetMostRecentEvent().ToString();
            print("ROOM: " + msg.ToString() + "\n\nCURR MODULE: " + curr);
        }

        /// <summary>
        /// The order matters: tags are made before base.Begin, the model before anything that reads
        /// it, and the room stack after WorldDecorator, because a first-run stack is decorated
        /// through WorldDecorator.
        /// </summary>
        override public void Begin(SceneChangeParams s) {
            Log("Initted.");

            _tag = Routines.GetTag(this, "lrmod");
            _tutorialTag = Routines.GetTag(this, "lrtut");
            _changeLangTag = Routines.GetTag(this, "lrchl");
            base.Begin(s);

            // Must run before the rest: it finds the cameras (the main one is passed to
            // CameraRushSoundManager below), creates the state history that ChangeModule appends
            // to, and sets _seeIntroduction, _comingFromGameScene and _startingPlace, which pick
            // the branch below.
            ModuleModel.instance.Init(s);

            //make instances
            ModuleFactory.instance.Init();
            CartridgeFactory.instance.Init();
            GameBoxFactory.instance.Init();
            WorldDecorator.instance.Init();

            RoomItemFactory.instance.Init();
            // For an empty first-run stack this builds and applies the default decoration set, so
            // it needs WorldDecorator and RoomItemFactory to be initialised first.
            ModuleModel.instance.InitializeRoomStack();

            TVScreenManager.instance.Init();


            CameraRushSoundManager.instance.Init(ModuleModel.instance._mainCamera.transform);
            ConsoleGlowManager.instance.Init();

            // This FURNITURE recover change happens on every entry. Outside screenshot mode, each
            // branch below calls ChangeModule again, which destroys this module right away; in
            // screenshot mode it stays current.
            ChangeModule(
                new RoomStateEvent(
                    RoomStateType.FURNITURE,
                    new Dictionary<string, object>{
                    {"recover", true },
                    {"intention", "recover" }
                },
                    "recovering on first run"
                )
            );

            // _startingPlace is "tv" when the model saw a previous game scene, otherwise its
            // inspector value, which defaults to "couch".
            var recoverParams = new Dictionary<string, object>{
                    { "startingPlace", ModuleModel.instance._startingPlace },
                    { "recover", true },

            };


            // Built before branching: the intro branch hands it on inside the INTRO event's
            // parameters, while the plain branch changes to it directly.
            var visitorRecoverEvent = new RoomStateEvent(
                    RoomStateType.VISITOR,
                    recoverParams,
                    "entering scene as visitor"
            );



            // Find falls back to "no", so screenshot mode starts only when the parameter is
            // exactly "yes"; that path starts no intro or visitor module.
            if (s.Find("makeScreenshots", "no") == "yes") {
                gameObject.AddComponent<LocalizationScreenshots>().Init();
            } else {
                // The introduction takes priority over returning from a game; only when neither
                // applies does the visitor module start.
                if (ModuleModel.instance._seeIntroduction) {
                    ChangeModule(
                        new RoomStateEvent(
                            RoomStateType.INTRO,
                            new Dictionary<string, object>{
                                    {"intention", "firstTimePlaying" },
                                    {"visitorRecoverEvent", visitorRecoverEvent },
                            },
                            "enteringAppForFirstTime"
                        )
                    );

                } else if (ModuleModel.instance._comingFromGameScene) {

                    // The intention tells INTRO_END whether the last game was a finished demo.
                    string intention = ModuleModel.instance._returningFromCompletedDemoGame ?
                        "returningFromCompletedDemoGame" :
                        "returningFromGame";

                    ChangeModule(
                        new RoomStateEvent(
                            RoomStateType.INTRO_END,
                            new Dictionary<string, object>
                            {
                                {"previousGame", ModuleModel.instance._previousGame},
                                {"intention", intention }
                            },
                            "entering scene from game."
                        )
                    );

                } else {

                    ChangeModule(visitorRecoverEvent);

                    // The visitor module is begun and then at once replaced by the furniture
                    // module, which ChangeModule destroys the visitor module to make way for.
                    if (ModuleModel.instance._autoOpenFurnitureMenu) {
                        ModuleController.instance.ChangeModule(
                            new RoomStateEvent(
                                RoomStateType.FURNITURE,
                                new Dictionary<string, object>{
                                    {"intention", "placeFurniture" }
                                },
                                "autoOpen"
                            )
                        );
                    }


                }
            }

        }

        /// <summary>
        /// The old module learns the incoming type before its GameObject is destroyed.
        /// _currentModule is assigned before fwd.Begin, so code run during Begin that reads the
        /// model sees the new module. Because the event is added to the history before Log runs,
        /// the log shows the event just applied.
        /// </summary>
        public void ChangeModule(RoomStateEvent e) { 
            IRoomModule oldModule = ModuleModel.instance._currentModule;
            if (oldModule != null) {
                oldModule.OnDestroyModule(e._module);
                Destroy(oldModule._go);
            }

            //music should check to see if we should start idling, 
            ModuleModel.instance._musicBehavior.OnChangeModule(e);

            ModuleModel.instance._stateHistory.Add(e);
            IRoomModule fwd = ModuleFactory.instance.Make(e._module);

            Log("Changed module.");
            ModuleModel.instance._currentModule = fwd;

            fwd.Begin(e, ModuleModel.instance._debugModules);
        }


        /// <summary>
        /// Both overloads hand registration to RoomStackVO; the GameObject overload passes null as
        /// its second argument.
        /// </summary>
        public Observable AddObservable(RoomItem roomItem) {
            return RoomStackVO.instance.AddObservable(roomItem);
        }

        public Observable AddObservable(GameObject defaultObservable) {
            return RoomStackVO.instance.AddObservable(defaultObservable, null);
        }

        public void AddShortcut(GameObject shortcut) {
            RoomStackVO.instance.AddShortcut(shortcut);
        }

        public MusicBehavior_LivingRoom GetMusicBehavior() {
            return ModuleModel.instance._musicBehavior;
        }

        /// <summary>
        /// Replaces each placed item in the list with the instance RoomItemFactory recovers from
        /// its deserialized data. It then moves that instance's transform to the saved _position
        /// and registers it as observable when RoomStackVO allows.
        /// </summary>
        public void CreateFurnitureFromRoomStack() {

            RoomStack rs = RoomStackVO.instance._roomStack;
            for (int i = 0; i < rs._placedItems.Count; i++) {
                rs._placedItems[i] = RoomItemFactory.instance.RecoverDeserialized(
                    rs._placedItems[i], ModuleModel.instance._debugFurniture);
                rs._placedItems[i]._transform.position = rs._placedItems[i]._position;

                if (RoomStackVO.instance.CanObserve(rs._placedItems[i])) {
                    AddObservable(rs._placedItems[i]);
                }
            }

            RoomStackVO.instance._roomStack = rs;
        }

        /// <summary>
        /// Reloads the living room scene with fromSkippedTutorial=yes, which ModuleModel.Init reads
        /// into _comingFromSkippedTutorial.
        /// </summary>
        public void OnSkipTutorialSection() {
            SceneChangeParams p = new SceneChangeParams(GameScene.LivingRoom);
            p.Add("fromSkippedTutorial", "yes");
            App.instance.ChangeScene(p);
        }


        /// <summary>
        /// On Android, or in the editor when _showReviewFunnelInEditor is on, the module enters
        /// modal mode and the review funnel opens with ReviewFunnelCallback attached; a null cb is
        /// replaced by a new one so the listener has somewhere to go. Elsewhere the app-rating path
        /// runs instead, the module never enters modal mode, and cb, if given, is invoked at once
        /// with COMPLETE.
        /// </summary>
        public void OnRequestReview(ModalCallback cb) {
            if (Application.platform == RuntimePlatform.Android ||
                ModuleModel.instance._showReviewFunnelInEditor) {

                ModuleModel.instance._currentModule.InModal(true);

                cb = cb == null ? new ModalCallback() : cb;
                cb.AddListener(ReviewFunnelCallback);
                Promote.OnEnterReviewFunnel(cb);
            } else {
                Promote.OnRateApp(false);
                if (cb != null) {
                    cb.Invoke(AppModal.Response.COMPLETE, null);
                }
            }
        }

        /// <summary>
        /// Only COMPLETE ends the modal state, and only after ReturnToVisitorRoutine's 1.5 second
        /// wait; other responses leave the module in modal mode.
        /// </summary>
        public void ReviewFunnelCallback(AppModal.Response response, AppModal modal) {

            if (response == AppModal.Response.COMPLETE) {
                Timing.RunCoroutine(ReturnToVisitorRoutine(), _tag);
            }

        }



        /// <summary>
        /// When buildingRootObjects is true, the cartridge is neither checked against demo
        /// cartridges nor added to _ownedCartridges, but it is still made and added to
        /// _selectableGames either way. For a normal purchase, a matching demo cartridge is removed
        /// before the owned one is recorded.
        /// </summary>
        public Observable AddGameCartridge(OwnedCartridge toAdd, bool buildingRootObjects = false) {

            //if we are building root objects, then we do not want to remove demo carts.
            //since we will have no way to know whether then have a 
            //demo cart purchased, we will just do all that later.
            if (!buildingRootObjects) {
                //Remove demo cartridge.
                bool removed = RoomStackVO.instance.RemoveDemoCartridge(toAdd, true);
                if (removed) {
                    Log("Removed demo cart for " + toAdd._game + " to make way for newly purchased game.");
                }
                RoomStackVO.instance._roomStack._ownedCartridges.Add(toAdd);


            }


            Observable fwd = CartridgeFactory.instance.Make(toAdd);
            RoomStackVO.instance._selectableGames.Add(fwd);
            return fwd;
        }

        /// <summary>
        /// _isInDemo is set from the cartridge before the scene change, so the game scene can read
        /// whether this run is a demo.
        /// </summary>
        public void OnCartridgeLoaded(GameCartridge cartridge) {

            GameScene scene = LivingRoomUtils.GetGameScene(cartridge._game);
            Goals.instance.Consume(DBKey.GOAL_ROOM_PLAY_10_GAMES, 1);
            SceneChangeParams p = new SceneChangeParams(scene);

            App.instance._isInDemo = cartridge._ownedCartridge._isDemo;
            App.instance.ChangeScene(p);
        }

        /// <summary>
        /// The module enters modal mode and the settings modal receives the button list under
        /// "settingsButtons"; each press comes back through SettingsMenuCallback.
        /// </summary>
        public void OnHitSettingsButton() {


            ModuleModel.instance._currentModule.InModal(true);
            Goals.instance.Consume(DBKey.GOAL_ROOM_SETTINGS_VIEW, 1);
            var cb = new ModalCallback();
            cb.AddListener(SettingsMenuCallback);

            ModalManager.instance.ShowModal(
                ModalType.SETTINGS_MENU,
                cb,
                new Dictionary<string, object>{
                    {"settingsButtons",  new List<AppModal.Response>{
                        AppModal.Response.SETTINGS_RATING,
                        AppModal.Response.SETTINGS_GOALS_MODAL,
                        AppModal.Response.SETTINGS_NEXT_LANGUAGE,
                        AppModal.Response.SETTINGS_MAKE_SIGNATURES,
                        AppModal.Response.SETTINGS_CREDITS,
                        AppModal.Response.SETTINGS_GAMES_RESET,
                        AppModal.Response.SETTINGS_TOGGLE_MUSIC,
                        AppModal.Response.SETTINGS_RESTORE_PURCHASES
                    }
                }
                }
            );


        }

        public void OnHitGoalsButton() {

            ModuleModel.instance._currentModule.InModal(true);

            // Passes false, so the goals modal opens with no delay; the settings path passes true
            // for a one second delay.
            Timing.RunCoroutine(GoToGoalsModalRoutine(false), _tag);
        }



        /// <summary>
        /// Advances the language-change goal. While more than one count remains it consumes at
        /// once; the final count waits three seconds first. With a required count of 3: at 0 done,
        /// 3 - 0 = 3 &gt; 1, so it consumes now; at 2 done, 3 - 2 = 1, so it waits. Since each new
        /// change kills the pending routine, the goal completes only after a language stays
        /// selected for three seconds.
        /// </summary>
        IEnumerator<float> OnChangedLanguage() {
            
            Goal g = Goals.instance.FindGoal(DBKey.GOAL_ROOM_CHANGE_LANGUAGE_3X);
            bool added = false;

            if (g._requiredCount - g._currentCount > 1) {
                Goals.instance.Consume(DBKey.GOAL_ROOM_CHANGE_LANGUAGE_3X, 1);
                added = true;
            }

            yield return Timing.WaitForSeconds(3f);
            
            //otherwise satisfy now. 
            if (!added) {
                Goals.instance.Consume(DBKey.GOAL_ROOM_CHANGE_LANGUAGE_3X, 1);
            }
        }

        /// <summary>
        /// Only COMPLETE takes the current module out of modal mode.
        /// </summary>
        public void GoalsModalCallback(AppModal.Response response, AppModal modal) {
            if (response == AppModal.Response.COMPLETE) {
                ModuleModel.instance._currentModule.InModal(false);
            }
        }

        /// <summary>
        /// From settings, the callback calls modal.Exit right after starting this routine, and the
        /// goals modal then opens one second later.
        /// </summary>
        IEnumerator<float> GoToGoalsModalRoutine(bool fromSettings) {

            float delay = fromSettings ? 1f : 0f;

            yield return Timing.WaitForSeconds(delay);

            var cb = new ModalCallback();
            cb.AddListener(GoalsModalCallback);

            ModalManager.instance.ShowModal(
            ModalType.GOALS,
            cb,
            null
            );
        }

        /// <summary>
        /// Each handled response plays the button sound; any other response falls to the last
        /// branch and stays silent.
        /// </summary>
        public void SettingsMenuCallback(AppModal.Response response, AppModal modal) {

            bool playSound = true;

            if (response == AppModal.Response.SETTINGS_RESTORE_PURCHASES) {

                var purchasesState = Shop.Purchases.instance._state;

                ModalCallback okCallback = new ModalCallback();
                // Restore runs only when this callback receives PURCHASES_READY, whether from the
                // init-messages modal or from the direct call below.
                okCallback.AddListener((AppModal.Response r, AppModal m) => {
                    if (r == AppModal.Response.PURCHASES_READY) {
                        Shop.Purchases.instance.Restore();
                    }
                });

                // When purchases are not READY, the init-messages modal is shown and decides
                // whether to answer PURCHASES_READY; when they are ready, the same callback is
                // invoked directly so Restore runs at once.
                if (purchasesState != Purchases.State.READY) {

                    ModalManager.instance.ShowModal(
                        ModalType.PURCHASE_INIT_MESSAGES,
                        okCallback,
                        null
                        );

                } else {
                    okCallback.Invoke(AppModal.Response.PURCHASES_READY, null);
                }

            } else if (response == AppModal.Response.SETTINGS_GOALS_MODAL) {

                Timing.RunCoroutine(GoToGoalsModalRoutine(true), _tag);
                modal.Exit();
            } else if (response == AppModal.Response.SETTINGS_CREDITS) {
                App.instance.ChangeScene(GameScene.Credits);
            } else if (response == AppModal.Response.SETTINGS_GAMES_RESET) {
                // Clears stored keys with these prefixes plus the two tutorial and welcome
                // signals, then reloads the living room, so Init reads the cleared values.
                DB.ResetKeysWithPrefixes(new string[] { "MR", "FJ", "TC", "SU", "DF" });
                DB.Clear(DBKey.SIG_SEE_TUTORIAL);
                DB.Clear(DBKey.SIG_CONSUME_WELCOME_MODAL);
                App.instance.ChangeScene(GameScene.LivingRoom);

            } else if (response == AppModal.Response.SETTINGS_MAKE_SIGNATURES) {
                // Queues the living room in SceneSchedule before switching to the signature scene.
                SceneSchedule.Add(GameScene.LivingRoom);
                App.instance.ChangeScene(GameScene.Signature);

            } else if (response == AppModal.Response.SETTINGS_NEXT_LANGUAGE) {
                Translation.instance.NextLanguage();
                // Kills the previous pending goal routine so the three-second wait restarts from
                // this change.
                Routines.Kill(_changeLangTag);
                Timing.RunCoroutine(OnChangedLanguage(), _changeLangTag);
            } else if (response == AppModal.Response.SETTINGS_RATING) {
                Promote.OnRateApp(true);
            } else if (response == AppModal.Response.SETTINGS_TOGGLE_MUSIC) {
                // Music defaults to on when the preference was never set, so the first toggle
                // turns it off.
                bool musicOn = DB.GetPref<bool>(DBKey.SETTINGS_MUSIC_ON, true);
                musicOn = !musicOn;
                DB.SetPref<bool>(DBKey.SETTINGS_MUSIC_ON, musicOn);
            } else if (response == AppModal.Response.COMPLETE) {
                // When the settings modal closes after its goals button, the goals modal is
                // opening and its own callback ends the modal state, so the return to visitor mode
                // is skipped here.
                Modal_Settings m = (Modal_Settings)modal;
                if (m._lastButtonHit != AppModal.Response.SETTINGS_GOALS_MODAL) {
                    Timing.RunCoroutine(ReturnToVisitorRoutine(), _tag);
                }
            } else {
                playSound = false;
            }


            if (playSound) {
                SoundLibrary.instance.PlaySound(new SoundParams("UIButton", 0.1f, 0.25f, 1));
            }

        }

        /// <summary>
        /// Waits 1.5 seconds and then takes whatever module is current at that time out of modal
        /// mode.
        /// </summary>
        IEnumerator<float> ReturnToVisitorRoutine() { 

            yield return Timing.WaitForSeconds(1.5f);

            ModuleModel.instance._currentModule.InModal(false);

        }

        /// <summary>
        /// Explicit IControllable implementations that read and write the members of the same name
        /// on this class.
        /// </summary>
        RoutineManager IControllable._routines {
            get {
                return _routines;
            }
            set {
                _routines = value;
            }
        }

        ModalCallback IControllable._highScoreCallback {
            get {
                return _highScoreCallback;
            }
            set {
                _highScoreCallback = value;
            }
        }

        ModalCallback IControllable._pauseMenuCallback {
            get {
                return _pauseMenuCallback;
            }
            set {
                _pauseMenuCallback = value;
            }
        }
    }
}
