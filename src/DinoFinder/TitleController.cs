/*
 * Runs the title scene, where a snow level with items plays behind looping music until the player
 * taps, and then the game scene loads. Begin sets up data, credits a play goal, starts the title
 * animations and two looping tracks, and builds the level. It then starts WaitForMouse and a
 * per-frame update that advances every item. OnTapScreen ends the wait, and GetNewDestination
 * hands out random trips.
 */
using System.Collections.Generic;
using MEC;
using UnityEngine;

namespace DinoFinder
{
    public class TitleController : KTController<TitleController>, IControllable{
        public AnimationCurve[] _dinoMoveCurves;
        [HideInInspector]
        public List<Destination> _currentDestinations;
        [HideInInspector]
        public List<ItemBehavior> _currentItemBehaviors;
        private string _demoState;
        private string _tag;

        private PlayingSound _music;
        private PlayingSound _music2;

        public override void Begin(SceneChangeParams s)
        {
            base.Begin(s);
            // DFVO is initialised before SetUpLevel, which reads its camera bounds and
            // environments.
            SingletonKTBehavior<DFVO>.instance.Init();
            SingletonMonoBehavior<Goals>.instance.Consume(DBKey.GOAL_DF_PLAYED_5_TIMES, 1);
            _tag = Routines.GetTag(this, "dftco");
            GameObject.Find("BlinkingText").GetComponent<BlinkingText>().Init();
            GameObject.Find("Title").GetComponent<DinoTitleDrop>().Init();
            SoundParams music = new SoundParams(1f, 0.5f, "DinoDrums", -1, true); 
            SoundParams congas = new SoundParams(1f, 0.5f, "DinoCongas", -1, true);
            SingletonKTBehavior<SoundLibrary>.instance.PlaySound(music);
            SingletonKTBehavior<SoundLibrary>.instance.PlaySound(congas);
            SetUpLevel();
            Timing.RunCoroutine(WaitForMouse(), _tag);
            Timing.RunCoroutine(TimeUtils.DoUpdate(OnEveryFrame, this), _tag);
        }

        public IEnumerator<float> WaitForMouse()
        {
            // Taps are not awaited during the first second; after that the loop polls each frame
            // until OnTapScreen marks TapScreen done.
            yield return Timing.WaitForSeconds(1f);
            StartWaitingFor("TapScreen");
            while (WaitingFor("TapScreen"))
            {
                yield return Timing.WaitForOneFrame;
            }

            SingletonKTBehavior<SoundLibrary>.instance.PlaySound("GameStart", 0.03f);

            // Gives the start sound half a second before the scene changes.
            yield return Timing.WaitForSeconds(0.5f);
            SingletonMonoBehavior<App>.instance.ChangeScene(GameScene.DinoFinder);
        }

        public void OnEveryFrame()
        {
            // SetUpLevel fills this list; each item gets UpdateItem once per frame.
            foreach (var itemBehavior in _currentItemBehaviors)
            {
                itemBehavior.UpdateItem();
            }
        }

        public void OnTapScreen()
        {
            Done("TapScreen");
        }

        public Trip GetNewDestination(ItemBehavior beh)
        {
            // The destination, the x curve and the y curve are picked independently. Integer
            // Random.Range excludes its upper bound, so indices stay valid, but an empty list or
            // array would throw.
            return new Trip()
            {
                _destination = _currentDestinations[UnityEngine.Random.Range(0, _currentDestinations.Count)],
                _xCurve = _dinoMoveCurves[UnityEngine.Random.Range(0, _dinoMoveCurves.Length)],
                _yCurve = _dinoMoveCurves[UnityEngine.Random.Range(0, _dinoMoveCurves.Length)]
            };
        }

        public void SetUpLevel()
        {
            _currentDestinations = new List<Destination>();
            Bounds bounds = SingletonKTBehavior<DFVO>.instance._cameraBounds;
            DFLevel level = new DFLevel();
            level._choices = 10;
            Environment env = null;
            // Keeps the last Snow environment found; if there is none, env stays null and the
            // background step below throws.
            foreach (var environment in SingletonKTBehavior<DFVO>.instance._environments)
            {
                if (environment._type == EnvironmentType.Snow)
                {
                    env = environment;
                }
            }

            level._environment = env;
            level._obstacles = 15;
            // The screen range extends 0.1 past the camera bounds on each side, while items are
            // kept inside the bounds.
            level._screenXRange = new MinMax(bounds.min.x - 0.1f, bounds.max.x + 0.1f);
            level._screenYRange = new MinMax(bounds.min.y - 0.1f, bounds.max.y + 0.1f);
            level._bgLayerRange = new MinMax(50, 99);
            level._foreLayerRange = new MinMax(100, 300);
            level._itemXRange = new MinMax(bounds.min.x, bounds.max.x);
            level._itemYRange = new MinMax(bounds.min.y, bounds.max.y);
            // BGFactory is initialised before it builds the background from the environment's
            // background list.
            SingletonKTBehavior<BGFactory>.instance.Init();
            SingletonKTBehavior<BGFactory>.instance.MakeBG(level._environment._backgrounds);
            // destinations
            SingletonKTBehavior<DestinationFactory>.instance.MakeDestinations(level);
            // obstacles:
            if (level._environment._foregrounds.Length > 0)
            {
                // Obstacles go on the top or the bottom with even odds, and only when the
                // environment has foreground art.
                if (UnityEngine.Random.value > 0.5)
                {
                    SingletonKTBehavior<ForegroundFactory>.instance.PlaceOnTop(level._obstacles);
                }
                else
                {
                    SingletonKTBehavior<ForegroundFactory>.instance.PlaceOnBottom(level._obstacles);
                }
            }

            // Makes 10 items; calling SetUpLevel again adds to _currentItemBehaviors rather than
            // replacing its contents.
            for (int i = 0; i < level._choices; i++)
            {
                var item = SingletonKTBehavior<ItemFactory>.instance.MakeItem(level, null);
                _currentItemBehaviors.Add(item);
            }
        }

        /// <summary>
        /// These explicit interface properties expose the inherited routine manager and modal
        /// callbacks to IControllable callers.
        /// </summary>
        RoutineManager IControllable._routines
        {
            get { return _routines; }
            set { _routines = value; }
        }

        ModalCallback IControllable._highScoreCallback
        {
            get { return _highScoreCallback; }
            set { _highScoreCallback = value; }
        }

        ModalCallback IControllable._pauseMenuCallback
        {
            get { return _pauseMenuCallback; }
            set { _pauseMenuCallback = value; }
        }
    }
}
