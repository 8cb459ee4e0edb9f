/*
 * Assembles the debug menu's buttons for one scene. Every scene gets a common set of boilerplate
 * buttons and a game-cycling jump, and further buttons are added for specific scenes. Each button
 * pairs a label, a UnityAction and a category. Many labels are read from state when the list is
 * built, and toggles change state on App, SoundLibrary or DB before calling RefreshDebugButtons.
 * The static _gameNdx outlives each call, so successive builds move the GO TO target through the
 * games.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

public static class CustomDebugMenuSets
{
    public static List<DebugMenu.DebugButton> GetButtonsForScene(GameScene s)
    {
        List<DebugMenu.DebugButton> buttons = new List<DebugMenu.DebugButton>();

        // The Trailer button further down invokes this action by its label "Remove Menu", so the
        // two strings must match.
        UnityAction freeze = () =>
        {
            SingletonMonoBehavior<App>.instance._menu.MakeAccessible(false);
        };
        buttons.Add(new DebugMenu.DebugButton("Remove Menu", freeze, DebugMenu.DebugButtonCategory.BOILERPLATE));

        //A button for a console
        UnityAction console = () =>
        {
            SingletonMonoBehavior<App>.instance._menu.ShowConsole();
            SingletonMonoBehavior<App>.instance._menu.Show(false);
        };
        buttons.Add(new DebugMenu.DebugButton("Console", console, DebugMenu.DebugButtonCategory.BOILERPLATE));

        //Audio
        UnityAction toggleSound = () =>
        {
            // App keeps the flipped mute flag in all cases. When a SoundLibrary instance exists,
            // it copies the flag and sets its global volume to 0 for mute or 1 otherwise.
            bool mute = !SingletonMonoBehavior<App>.instance._mute;
            SingletonMonoBehavior<App>.instance._mute = mute;
            if (SingletonKTBehavior<SoundLibrary>.instance != null)
            {
                SingletonKTBehavior<SoundLibrary>.instance._mute = mute;
                SingletonKTBehavior<SoundLibrary>.instance._globalVolume = mute ? 0 : 1;
            }
            SingletonMonoBehavior<App>.instance.RefreshDebugButtons();
        };
        // The label is fixed when the list is built; "on" means sound is not muted.
        string sound = "Sound: " + BoolChar(!SingletonMonoBehavior<App>.instance._mute);
        buttons.Add(new DebugMenu.DebugButton(sound, toggleSound, DebugMenu.DebugButtonCategory.BOILERPLATE));

        //Skip the tutorial
        UnityAction toggleTutorial = () =>
        {
            // The skip flag is flipped, the buttons are refreshed and the scene changes to the
            // Living Room.
            SingletonMonoBehavior<App>.instance._skipTutorials = !SingletonMonoBehavior<App>.instance._skipTutorials; ;
            SingletonMonoBehavior<App>.instance.RefreshDebugButtons();
            SingletonMonoBehavior<App>.instance.ChangeScene(new SceneChangeParams(GameScene.LivingRoom));
        };
        string tut = "Tutorial:\n" + BoolChar(!SingletonMonoBehavior<App>.instance._skipTutorials);
        buttons.Add(new DebugMenu.DebugButton(tut, toggleTutorial, DebugMenu.DebugButtonCategory.BOILERPLATE));



        //Go to game X
        List<LivingRoomGame> games = EnumUtils.GetValues<LivingRoomGame>().ToList();
        List<GameScene> scenes = new List<GameScene>();
        foreach (var game in games)
        {
            scenes.Add(LivingRoomUtils.GetGameScene(game));
        }

        // next is taken before the action runs, so the label and the scene loaded agree. The
        // action then advances _gameNdx, wrapping to 0 past the end. Example: with three games and
        // _gameNdx 2, the button goes to scenes[2] and leaves _gameNdx at 0.
        GameScene next = scenes[_gameNdx];
        string goLabel = "GO TO:\n" + LivingRoomUtils.GetTranslationPrefix(next);
        UnityAction aGo = () =>
        {
            _gameNdx++;
            if (_gameNdx >= scenes.Count)
            {
                _gameNdx = 0;
            }
            SingletonMonoBehavior<App>.instance.ChangeScene(new SceneChangeParams(next));
        };
        buttons.Add(new DebugMenu.DebugButton(goLabel, aGo, DebugMenu.DebugButtonCategory.SCENE));


        
        // Any game scene gets a ROOM button that returns to the Living Room.
        if (LivingRoomUtils.IsGameScene(s))
        {
            UnityAction goRoom = delegate ()
            {
                SingletonMonoBehavior<App>.instance.ChangeScene(new SceneChangeParams(GameScene.LivingRoom));
            };
            buttons.Add(new DebugMenu.DebugButton("ROOM", goRoom, DebugMenu.DebugButtonCategory.GAME, s));

        }

        if (s == GameScene.FrogJump)
        {
            UnityAction goNextLevel = delegate ()
            {
                // One controller call steps the level forward with true and back with false.
                SingletonKTBehavior<FrogJump.FJGameController>.instance.GoToNextLevel(true);
            };
            buttons.Add(new DebugMenu.DebugButton("Level +", goNextLevel, DebugMenu.DebugButtonCategory.GAME, GameScene.FrogJump));

            UnityAction goPrevLevel = delegate ()
            {
                SingletonKTBehavior<FrogJump.FJGameController>.instance.GoToNextLevel(false);
            };
            buttons.Add(new DebugMenu.DebugButton("Level -", goPrevLevel, DebugMenu.DebugButtonCategory.GAME, GameScene.FrogJump));
        }

        if (s == GameScene.MoonRide)
        {
             UnityAction killMoon = delegate ()
            {
                SingletonKTBehavior<MoonRider.MRGameController>.instance.DebugKillMoon();
            };
            buttons.Add(new DebugMenu.DebugButton("Kill moon", killMoon, DebugMenu.DebugButtonCategory.GAME, GameScene.MoonRide));
        }
        else if (s == GameScene.Sudoku)
        {
            UnityAction winSudokuPuzzle = delegate ()
            {
                SingletonKTBehavior<Fundoku.SUController>.instance.SolvePuzzle();
            };
            buttons.Add(new DebugMenu.DebugButton("Solve it!", winSudokuPuzzle, DebugMenu.DebugButtonCategory.GAME, GameScene.MoonRide));

            UnityAction solveSudokuPuzzleIncorrctly = delegate ()
            {
                SingletonKTBehavior<Fundoku.SUController>.instance.SolvePuzzleIncorrectly();
            };
            buttons.Add(new DebugMenu.DebugButton("Solve wrong!", solveSudokuPuzzleIncorrctly, DebugMenu.DebugButtonCategory.GAME, GameScene.MoonRide));

        }
        else if (s == GameScene.CatchMe)
        {
            UnityAction forceNextLevel = delegate ()
            {
                SingletonKTBehavior<CatchMe.CMController>.instance.ForceNextLevel();
            };
            buttons.Add(new DebugMenu.DebugButton("Level++", forceNextLevel, DebugMenu.DebugButtonCategory.GAME, GameScene.MoonRide));
        }
        else if (s == GameScene.LivingRoom)
        {
            // Only in the Living Room: the buttons below reach DB prefs, purchases, goals, stored
            // times and cheats.
            UnityAction resetDB = delegate ()
            {
                DB.ClearAll();
            };
            buttons.Add(new DebugMenu.DebugButton("Reset DB", resetDB, DebugMenu.DebugButtonCategory.BOILERPLATE));

            UnityAction fakeShop = delegate ()
            {
                SingletonMonoBehavior<App>.instance._fakePurchases = !SingletonMonoBehavior<App>.instance._fakePurchases;
                SingletonMonoBehavior<App>.instance.RefreshDebugButtons();

           

                // After the flag is flipped, Purchases.Init receives a list holding true followed
                // by the new fake flag.
                List<object> purchasesParams = new List<object>()
                {
                    true,
                    SingletonMonoBehavior<App>.instance._fakePurchases
                };
                SingletonMonoBehavior<Shop.Purchases>.instance.Init(purchasesParams);
            };
            string shop = "Purchases:\n" + BoolFake(SingletonMonoBehavior<App>.instance._fakePurchases);
            buttons.Add(new DebugMenu.DebugButton(shop, fakeShop, DebugMenu.DebugButtonCategory.PURCHASES, GameScene.LivingRoom));

            // Read once when the list is built. The label shows this captured value, and the
            // action stores its negation.
            bool debugPurchases = DB.GetPref<bool>(DBKey.FORCE_DEBUG_PURCHASES_ON, false);
            UnityAction debugPurchase = delegate ()
            {
                DB.SetPref<bool>(DBKey.FORCE_DEBUG_PURCHASES_ON, !debugPurchases);
                Debug.LogWarning("Restart for debug purchases to take effect.");
                SingletonMonoBehavior<App>.instance.RefreshDebugButtons();
            };
            buttons.Add(new DebugMenu.DebugButton("DBug Purch:\n" + BoolChar(debugPurchases), debugPurchase, DebugMenu.DebugButtonCategory.PURCHASES, GameScene.LivingRoom));

            UnityAction restorePurchases = delegate ()
            {
                SingletonMonoBehavior<Shop.Purchases>.instance.Restore();
            };
            buttons.Add(new DebugMenu.DebugButton("Restore", restorePurchases, DebugMenu.DebugButtonCategory.PURCHASES, GameScene.LivingRoom));

            UnityAction resetIAPS = delegate ()
            {
                // Clears each DBKey whose enum name begins with "IAP_" and logs it; all other keys
                // are left alone.
                foreach (var key in EnumUtils.GetValues<DBKey>())
                {
                    if (key.ToString().StartsWith("IAP_"))
                    {
                        Debug.Log("ERASED: " + key);
                        DB.Clear(key);
                    }
                }
            };
            buttons.Add(new DebugMenu.DebugButton("IAP Reset", resetIAPS, DebugMenu.DebugButtonCategory.PURCHASES, GameScene.LivingRoom));

            List<string> gameButtons = new List<string>()
            {
                "Chicken",
                "PingPong",
                "CatchMe",
                "Ixnenex"
            };
            foreach (var gameName in gameButtons)
            {
                // scene is a per-iteration local, so each delegate keeps its own name for
                // ForceGoToScene.
                string scene = gameName;
                UnityAction go = delegate ()
                {
                    ForceGoToScene(scene);
                };
                buttons.Add(new DebugMenu.DebugButton(scene, go, DebugMenu.DebugButtonCategory.SCENE, GameScene.LivingRoom));
            }

            UnityAction fEgg = delegate ()
            {
                // The test goal is reset and then consumed, and the menu is hidden.
                SingletonMonoBehavior<Goals>.instance._goalDict[DBKey.GOAL_TEST].Reset();
                SingletonMonoBehavior<Goals>.instance.Consume(DBKey.GOAL_TEST);
                SingletonMonoBehavior<App>.instance._menu.Show(false);
            };
            buttons.Add(new DebugMenu.DebugButton("FakeGoal", fEgg, DebugMenu.DebugButtonCategory.PURCHASES, GameScene.LivingRoom));

            UnityAction DayPass = delegate ()
            {
                long installTime = DB.GetPref<long>(DBKey.APP_INSTALL_TIME, 0);
                long lastReview = DB.GetPref<long>(DBKey.LAST_REVIEW_TIME, installTime);

                // Half of _dayInSeconds is 43200, so both stored times move 12 hours earlier.
                // LAST_REVIEW_TIME falls back to the install time when unset. Example: an install
                // time of 1000000 becomes 956800.
                long subtract = Mathf.CeilToInt(_dayInSeconds * 0.5f);
                installTime -= subtract;
                lastReview -= subtract;

                DB.SetPref<long>(DBKey.APP_INSTALL_TIME, installTime);
                DB.SetPref<long>(DBKey.LAST_REVIEW_TIME, lastReview);
            };
            buttons.Add(new DebugMenu.DebugButton("Pass 12 hrs", DayPass, DebugMenu.DebugButtonCategory.RANDOM, GameScene.LivingRoom));

            UnityAction passDays = delegate ()
            {
                // Moves LAST_BUILD_TIME back 864000 seconds, or ten days, starting from the
                // current Unix time when none is stored.
                long last = DB.GetPref<long>(DBKey.LAST_BUILD_TIME, TimeUtils.GetUnixTime());
                last -= _dayInSeconds * 10;
                DB.SetPref<long>(DBKey.LAST_BUILD_TIME, last);
            };
            buttons.Add(new DebugMenu.DebugButton("BuildTime\n+10 days", passDays, DebugMenu.DebugButtonCategory.RANDOM, GameScene.LivingRoom));

            UnityAction eAll = delegate ()
            {
                // The DB cheat flag is flipped and the Living Room reloaded. The label shows
                // ModuleModel's _haveAllFurniture as read when the list was built.
                bool haveAll = !DB.GetPref<bool>(DBKey.CHEAT_HAVE_ALL_FURNITURE, false);
                DB.SetPref<bool>(DBKey.CHEAT_HAVE_ALL_FURNITURE, haveAll);

                SingletonMonoBehavior<App>.instance.RefreshDebugButtons();
                SingletonMonoBehavior<App>.instance.ChangeScene(new SceneChangeParams(GameScene.LivingRoom));
            };
            string haveEAll = "AllFurn:\n" + BoolChar(SingletonMonoBehavior<LivingRoom.ModuleModel>.instance._haveAllFurniture);
            buttons.Add(new DebugMenu.DebugButton(haveEAll, eAll, DebugMenu.DebugButtonCategory.RANDOM, GameScene.LivingRoom));

            UnityAction dEx = delegate ()
            {
                SingletonMonoBehavior<ModalManager>.instance.ShowModal(ModalType.RANDOM_EXCUSE);
                SingletonMonoBehavior<App>.instance._menu.Show(false);
            };
            buttons.Add(new DebugMenu.DebugButton("Excuse!", dEx, DebugMenu.DebugButtonCategory.GAME));

            UnityAction getMoney = delegate ()
            {
                // 200 coins go into the Wallet, and TreasureBox is given the same amount.
                int howMuch = 200;
                SingletonKTBehavior<Wallet>.instance.AddCoins(howMuch);
                SingletonMonoBehavior<TreasureBox>.instance.OnBoughtCoins(howMuch);
            };
            buttons.Add(new DebugMenu.DebugButton("Money!", getMoney, DebugMenu.DebugButtonCategory.GAME, GameScene.LivingRoom));

            UnityAction goTrailer = delegate ()
            {
                // Runs the menu-removal button by its label, then loads the Trailer scene by name.
                SingletonMonoBehavior<App>.instance._menu.Perform("Remove Menu");
                UnityEngine.SceneManagement.SceneManager.LoadScene("Trailer");
            };
            buttons.Add(new DebugMenu.DebugButton("Trailer!", goTrailer, DebugMenu.DebugButtonCategory.RANDOM, GameScene.LivingRoom));
        }

        return buttons;
    }

    /// <summary>
    /// 24 × 3600 seconds.
    /// </summary>
    static int _dayInSeconds = 86400;

    private static string BoolChar(bool b)
    {
        return b ? "on" : "off";
    }

    private static string BoolFake(bool b)
    {
        return b ? "fake" : "real";
    }

    /// <summary>
    /// Position in the GO TO cycle. Being static, it persists between builds of the list.
    /// </summary>
    private static int _gameNdx;

    static void ForceGoToScene(string name)
    {
        // Modals are cleared and goals stopped first. CatchMe goes through App.ChangeScene, while
        // any other name is loaded directly by SceneManager.
        SingletonMonoBehavior<ModalManager>.instance.ClearAllModals();
        SingletonMonoBehavior<Goals>.instance.Stop();
        if (name == "CatchMe")
        {
            SingletonMonoBehavior<App>.instance.ChangeScene(GameScene.CatchMe);
        }
        else
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene(name);
        }
    }
}
