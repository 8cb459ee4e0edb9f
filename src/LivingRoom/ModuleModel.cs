/*
 * Holds the living room's inspector settings and shared runtime state: the current module, the
 * state history, the cameras, the music behavior and the entry flags. ModuleController.Begin calls
 * Init first, to fill the flags from scene parameters and preferences, and then
 * InitializeRoomStack, to load the saved room. GetMostRecentEvent reads the history that
 * ModuleController.ChangeModule appends to.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace LivingRoom {
    public class ModuleModel : SingletonMonoBehavior< ModuleModel > {

        [Header("SETTINGS")]
        public bool _debugModules;
        public bool _unlockAllGames;
        /// <summary>
        /// Init ORs this with its own check, so a value of true set in the inspector is never
        /// cleared.
        /// </summary>
        public bool _comingFromGameScene;
        public bool _returningFromCompletedDemoGame;
        public bool _leaveWallsDisabled;
        public bool _fastAnimations = false;
        public bool _skipExcuses = false;
        public bool _showReviewFunnelInEditor = false;
        public bool _easyMinigames = false;

        [Header("INTRO")]
        public bool _debugWorldGeneration;
        public WorldDecorationSet _defaultDecorationSet;
        public bool _oneGameNotPurchased;
        public bool _startInFurnitureCategory;
        public bool _debugMailCat;
        public bool _sellAllFurniture;

        [Header("FURNITURE")]
        public bool _debugFurniture;
        public bool _haveAllFurniture;
        public bool _showOnlyWallFurniture;
        public bool _autoSelectFirstFurnitureInBox;
        public bool _loadDebugSetup;
        public bool _autoOpenFurnitureMenu;
        public bool _useTinyDebugFloor = false;
        public bool _checkForFurnitureModelTranslations;

        [Header("INTERNAL")]
        public IRoomModule _currentModule;
        public List<RoomStateEvent> _stateHistory;

        public MeshRenderer[] _setActiveOnStart;
        public bool _seeIntroduction;
        public MusicBehavior_LivingRoom _musicBehavior;
        public bool _comingFromSkippedTutorial;
        public Camera _mainCamera;
        public Camera _uiCamera;

        /// <summary>
        /// Init replaces this with "tv" when coming from a game scene.
        /// </summary>
        public string _startingPlace = "couch";

        [Header("SHOP")]
        public int _furnitureAvailablePerDay = 6;
        public uint _furnitureTypeChangesPerDay = 4;
        /// <summary>
        /// Kept at this default unless Init sees a previous game scene.
        /// </summary>
        public LivingRoomGame _previousGame = LivingRoomGame.FROGJUMP;
        /// <summary>
        /// Loads the stack from the debug key when _loadDebugSetup is on, otherwise from the normal
        /// key. A null _worldSettings marks a first run. In that case the weather,
        /// starting-furniture and wall-colour styles are each added in turn to the default set,
        /// with each AddToSet result replacing the set; the set is then stored in the stack, its
        /// furniture applied, and the stack saved.
        /// </summary>
        public void InitializeRoomStack() {

            RoomStackVO.instance.Init(_loadDebugSetup ? DBKey.DEBUG_ROOM_STACK : DBKey.ROOM_STACK);

            //apply settings, if first run ever, i.e. emptyish room stack.
            if (RoomStackVO.instance._roomStack._worldSettings == null) {

                if (_debugFurniture || _debugWorldGeneration) {
                    print("Furniture: Could not apply world decoration, because it was null. Using default from modulemodel.");
                }

                _defaultDecorationSet = WorldDecorator.instance.AddToSet(_defaultDecorationSet, _defaultDecorationSet._weatherStyle);
                _defaultDecorationSet = WorldDecorator.instance.AddToSet(_defaultDecorationSet, _defaultDecorationSet._startingFurnitureStyle);
                _defaultDecorationSet = WorldDecorator.instance.AddToSet(_defaultDecorationSet, _defaultDecorationSet._wallColorStyle);

                RoomStackVO.instance._roomStack._worldSettings = _defaultDecorationSet;


                WorldDecorator.instance.ApplyFurniture(_defaultDecorationSet);

                RoomStackVO.instance.SaveStack(DBKey.ROOM_STACK);
            }
        }

        public void Init(SceneChangeParams s) {

            // The cheat preference forces both _haveAllFurniture and _debugFurniture on; when it
            // is off, the inspector values stay.
            bool haveFur = DB.GetPref<bool>(DBKey.CHEAT_HAVE_ALL_FURNITURE, false);
            if (haveFur) {
                _haveAllFurniture = haveFur;
                _debugFurniture = true;
            }
            // True only when the parameter exists and equals "yes".
            _comingFromSkippedTutorial = s.Has("fromSkippedTutorial") && s.Find("fromSkippedTutorial", "no") == "yes";
            // The introduction plays only when the tutorial's next step for these parameters is
            // ROOM_SETUP.
            _seeIntroduction = TutorialTracker.instance.GetNextStep(s) == AppTutorialStep.ROOM_SETUP;

            if (!ModuleModel.instance._leaveWallsDisabled) {
                foreach (MeshRenderer mr in _setActiveOnStart) {
                    mr.enabled = true;
                }
            }

            // Looks objects up by name, so the scene must contain "Main Camera" and "UICamera",
            // and the main camera needs a "RoomMusic" child below.
            _mainCamera = GameObject.Find("Main Camera").GetComponent<Camera>();
            _uiCamera = GameObject.Find("UICamera").GetComponent<Camera>();
            // The history starts empty on each Init, so GetMostRecentEvent returns null until the
            // first module change.
            _stateHistory = new List<RoomStateEvent>();
            _comingFromGameScene = _comingFromGameScene || LivingRoomUtils.IsGameScene(s._previousScene);
            _returningFromCompletedDemoGame = _returningFromCompletedDemoGame || s.Find("returningFromCompletedDemoGame", "no") == "yes";

            if (_comingFromGameScene) { 
                _previousGame = LivingRoomUtils.GetLivingRoomGame(s._previousScene, false);
            }

            _musicBehavior = _mainCamera.transform.Find("RoomMusic").GetComponent<MusicBehavior_LivingRoom>();
            _musicBehavior.Init();
            if (_comingFromGameScene) {
                _startingPlace = "tv";
            }
        }


        /// <summary>
        /// Returns null for an empty history; the list exists only after Init has run.
        /// </summary>
        public RoomStateEvent GetMostRecentEvent() {
            if (_stateHistory.Count == 0) {
                return null;
            }

            return _stateHistory[_stateHistory.Count - 1];
        }



    }
}
