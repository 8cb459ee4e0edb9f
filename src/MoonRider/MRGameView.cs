/*
 * Builds and drives the scene side of the moon-riding game. Init caches scene objects found by
 * name, initializes the factories and effect managers, sizes the canvas for the device and starts
 * looping background music; every other member relies on these cached references, so Init must run
 * first. Each frame, UpdateViews passes the normalized accelerometer input to the parallax stack,
 * car mover, background and moon, and updates every tracked star with the moon's position.
 * TryToBuildLevel asks each MRObject of the current level whether it may spawn, and
 * OnMakeLevelObject creates and positions an object by type and registers the ones that can kill
 * the moon. Tweens and coroutines carry string tags so each group can be killed together.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using MEC;

namespace MoonRider
{
    public class MRGameView : SingletonKTBehavior<MRGameView>
    {
        MoonFollowInput _moonFollowInput;
        CollisionProbeManager _moonProbeManager;
        MoonManager _moonManager;

        CarMover _carMover;

        MovementFollowAccel _bgAccel;
        CanvasImageAnimation _tapHand;
        CanvasImageAnimation _tutorialTapHand;
        Transform _houseLayer, _starLayer, _floorLayer;
        Transform _background, _previousTelephonePole, _respawnPointMarker;
        ParallaxStack _levelStack;
        /// <summary>
        /// Top edge of the most recently placed floor sprite. Parallax objects placed later stand
        /// on this height, so it stays 0 until a floor has been made.
        /// </summary>
        float _topOfFloor;

        public GameObject _debugMarker;
        public bool _debug;
        /// <summary>
        /// Vertical span the camera saw at Init, from bottom edge to top edge. Stars and clouds map
        /// a model value into it through GetLerped.
        /// </summary>
        MinMax _starYRange;
        /// <summary>
        /// Bottom edge of the camera view. The first floor sprite is positioned from this.
        /// </summary>
        float _floorYPos;
        /// <summary>
        /// Stars made through MakeNewStar. Entries can compare equal to null once their objects are
        /// destroyed, which is why UpdateViews checks for null and CleanStars exists.
        /// </summary>
        public List<StarBehavior> _stars;

        /// <summary>
        /// Tag for the light-effect coroutine, killed at the start of every level.
        /// </summary>
        string _lightTag;

        /// <summary>
        /// Tag for the comic intro wait, so SkipComicIntro can kill it.
        /// </summary>
        string _comicTag;
        /// <summary>
        /// Tag shared by the respawn-arrow loop and its fade tweens.
        /// </summary>
        string _arrowTag;
        /// <summary>
        /// General tag for tap-hand fades, the door punch, writing waits and the music loop.
        /// </summary>
        string _tag;

        /// <summary>
        /// Camera bounds captured once in Init. They set the star range and the car spawn offset.
        /// </summary>
        Bounds _camBounds;
        /// <summary>
        /// Fixed world-space Y range for big clouds, independent of the camera.
        /// </summary>
        MinMax _bigCloudYRange = new MinMax(0.2f, 0.25f);
        [HideInInspector]
        public RespawnClouds _currentClouds;

        /// <summary>
        /// Keyed by writing name, not by parent name, so two writings can share one parent.
        /// </summary>
        Dictionary<string, WritingSet> _writingSets;
        public void Init()
        {
            // Tags are fetched before anything else because the coroutines and tweens started
            // later in Init use them.
            _arrowTag = Routines.GetTag(this, "tutarrow");
            _lightTag = Routines.GetTag(this, "light");
            _tag = Routines.GetTag(this, "mrgv");
            _comicTag = Routines.GetTag(this, "mrvco");
            _stars = new List<StarBehavior>();
            _levelStack = MRVO.instance._parallaxStack;
            _houseLayer = GameObject.Find("HouseLayer").transform;
            _starLayer = GameObject.Find("StarLayer").transform;
            _floorLayer = GameObject.Find("FloorLayer").transform;

            _moonManager = MRVO.instance._moon.GetComponent<MoonManager>();
            _carMover = MRVO.instance._mainCamera.GetComponent<CarMover>();
            _moonFollowInput = _moonManager.gameObject.GetComponent<MoonFollowInput>();
            _moonProbeManager = _moonManager.gameObject.GetComponent<CollisionProbeManager>();

            _background = GameObject.Find("Background").transform;
            _bgAccel = _background.GetComponent<MovementFollowAccel>();
            // The star range is the camera's y plus or minus half the view height. For example, a
            // camera at y 0 with extents.y 1 gives -1 to 1.
            _camBounds = CameraUtils.OrthographicBounds(MRVO.instance._mainCamera);
            float y = MRVO.instance._mainCamera.transform.position.y;
            float max = y + _camBounds.extents.y;
            float min = y - _camBounds.extents.y;
            _starYRange = new MinMax(min, max);

            // Each singleton factory and effect manager is initialized once here.
            // OnMakeLevelObject and UpdateViews call them later.
            HouseFactory.instance.Init();
            StarFactory.instance.Init();
            FloorFactory.instance.Init();
            CloudFactory.instance.Init();
            UtilityFactory.instance.Init();
            DecorationFactory.instance.Init();
            CarFactory.instance.Init();

            LightWindowEffectGenerator.instance.Init();
            FantasyManager.instance.Init();
            CarDoorLightManager.instance.Init();
            MoonCrossfade.instance.Init();

            MoonScoreText.instance.Init();

             GlowFactory.instance.Init();
    CalibrationGlow.instance.Init();

            // The comic world is switched on just before ComicManager.Init runs.
            _comicWorld.SetActive(true);
            ComicManager.instance.Init();

            _bgAccel.Init(0.0125f);
            _moonFollowInput.Init();
            _moonProbeManager.Init(10, 55);

            _carMover.Init();
            _levelStack.Init();
            // This is the bottom of the view. OnMakeLevelObject hangs the first floor sprite just
            // below it.
            _floorYPos = CameraUtils.OrthographicBounds(MRVO.instance._mainCamera).min.y;
            _writingSets = new Dictionary<string, WritingSet>();
            // Both accelerometer writings share one parent. Each writing name must be unique
            // because AddSet uses Dictionary.Add.
            AddSet("wAccelerometerTutorial", "accelerometerAppear");
            AddSet("wAccelerometerTutorial", "accelerometerTurn");
            AddSet("wDedication", "Heart");
            AddSet("wDedication", "AD");
            AddSet("wQuestionMark", "qWriting");
            AddSet("wTitle", "tWriting");
            GameObject.Find("WritingParent").GetComponent<CanvasGroup>().alpha = 1;
            var c = GameObject.Find("Canvas").GetComponent<UnityEngine.UI.CanvasScaler>();

            var lockKnobRT = GameObject.Find("LockKnob").GetComponent<RectTransform>();

            // Screens narrower than iPad landscape get 400 reference pixels per unit and the lock
            // knob at its origin. Other screens get 530 and the knob raised by 12.
            if (App.instance._device.ThinnerThan(DeviceType.APPLE_IPAD_LANDSCAPE))
            {
                c.referencePixelsPerUnit = 400;
                lockKnobRT.anchoredPosition = new Vector3(0, 0, 0);
            }
            else
            {
                c.referencePixelsPerUnit = 530;
                lockKnobRT.anchoredPosition = new Vector3(0, 12, 0);
            }

            // Silent, so no lock sound plays at startup. With state false, only the up knob is
            // visible.
            LockDoor(false, true);

            _respawnPointMarker = GameObject.Find("RespawnPointMarker").transform;

            // On screens wider than iPhone landscape, the respawn marker moves 0.1 world units
            // left. CanRespawn tests this marker's position.
            if (App.instance._device.FatterThan(DeviceType.APPLE_IPHONE_LANDSCAPE))
            {
                _respawnPointMarker.transform.Translate(-0.1f, 0, 0);
            }

            _tapHand = GameObject.Find("TapHand").GetComponent<CanvasImageAnimation>();
            _tapHand.Init("tapHand");
            // ShowTapHand later fades this image's alpha between 0 and 1 over half a second.
            _tapHand._image.color = ColorUtils.Clarify(_tapHand._image.color);

            _tutorialTapHand = GameObject.Find("TutorialTapHand").GetComponent<CanvasImageAnimation>();
            _tutorialTapHand.Init("tapHand");
            _tutorialTapHand._image.color = ColorUtils.Clarify(_tutorialTapHand._image.color);

            // Car noise is muted and the pause button hidden at startup. ShowComicIntro shows the
            // pause button once the comic finishes.
            TurnCarNoise(false);
            MRGameController.instance.ShowPauseButton(false);

            // The music loop never ends on its own; it runs under the general tag.
            Timing.RunCoroutine(PlayStemsRoutine(), _tag);

            // The arrow starts stopped and fully transparent, and becomes visible only through
            // ShowTutorialRespawnArrow(true).
            _arrowAnimation = GameObject.Find("RespawnPointMarker").transform.Find("ArrowAnimation").GetComponent<LoopingSprite>();
            _arrowAnimation.Init();
            _arrowAnimation.Stop();
            _arrowAnimation._renderer.color = Color.clear;

        }
        /// <summary>
        /// Kills the arrow tag first, then either starts the looping routine under that tag or
        /// fades the sprite to transparent over one second.
        /// </summary>
        public void ShowTutorialRespawnArrow(bool state)
        {
            Routines.Kill(_arrowTag);

            if (state)
            {
                Timing.RunCoroutine(ShowTutorialRespawnArrow(), _arrowTag);
            }
            else
            {
                _arrowAnimation._renderer.DOColor(new Color(1, 1, 1, 0), 1).SetId(_arrowTag);
            }

        }

        LoopingSprite _arrowAnimation;
        /// <summary>
        /// Each cycle snaps the arrow opaque, plays its animation from the start until 95% done,
        /// then stops it. It holds for one second, starts a one-second fade-out and waits two
        /// seconds, so one cycle is the animation length plus three seconds. The loop only ends
        /// when its tag is killed.
        /// </summary>
        IEnumerator<float> ShowTutorialRespawnArrow()
        {
            while (true)
            {
                _arrowAnimation._renderer.DOColor(new Color(1, 1, 1, 1), 0).SetId(_arrowTag);
                _arrowAnimation.Reset();
                _arrowAnimation.Play();
                while (_arrowAnimation.GetPercentFinished() < 0.95f)
                {
                    yield return Timing.WaitForOneFrame;
                }
                _arrowAnimation.Stop();
                yield return Timing.WaitForSeconds(1);

                _arrowAnimation._renderer.DOColor(new Color(1, 1, 1, 0), 1).SetId(_arrowTag);

                yield return Timing.WaitForSeconds(2);

            }
        }

        /// <summary>
        /// Every 137 seconds, restarts the stems and picks a new number of playing tracks.
        /// </summary>
        IEnumerator<float> PlayStemsRoutine()
        {
            var stems = GameObject.Find("Radio2").GetComponent<MusicBehavior_Stems>();

            while (true)
            {
                stems.StopMusic();
                stems.StartMusic(new Dictionary<string, float>()
                {
                    { "ThumbJam", 0.25f }
                });

                // The integer Random.Range excludes its upper bound, so the count runs from Length
                // − 4 to Length inclusive. For example, 6 stems give 2 to 6.
                int howMany = Random.Range(stems._stems.Length - 4, stems._stems.Length + 1);
                print("PLAYING: " + howMany);
                stems.ChangePlayingTracks(howMany);
                yield return Timing.WaitForSeconds(137);
            }
        }

        /// <summary>
        /// Fades and playback change together: showing fades in over 0.5 s and plays, hiding fades
        /// out and pauses.
        /// </summary>
        public void ShowTapHand(bool state)
        {
            _tapHand._image.DOFade(state ? 1 : 0, 0.5f).SetId(_tag);

            if (state)
            {
                _tapHand.Play();
            }
            else
            {
                _tapHand.Pause();
            }
        }

        public void RaiseTutorialShades()
        {
            TutorialBuildingView.instance.RaiseShades();
        }

        /// <summary>
        /// The comic playback is waited on under the comic tag so SkipComicIntro can kill it. The
        /// pause button appears only after the wait returns.
        /// </summary>
        public IEnumerator<float> ShowComicIntro()
        {
            yield return Timing.WaitUntilDone(ComicManager.instance.PlayRoutine(), _comicTag);

            MRGameController.instance.ShowPauseButton(true);
        }

        /// <summary>
        /// Returns early when the ComicManager singleton is gone. With immediately true, the whole
        /// comic world is destroyed. Otherwise ComicManager's own Kill routine runs untagged, so
        /// the comic-tag kill above does not stop it.
        /// </summary>
        public void SkipComicIntro(bool immediately)
        {
            if (ComicManager.instance == null)
                return;
            Routines.Kill(_comicTag);
            if (immediately) { GameObject.Destroy(_comicWorld); }
            else {
                Timing.RunCoroutine(ComicManager.instance.Kill());
            }
        }

        public void StartCar()
        {
            // Does nothing when the model skips the title.
            if (MRGameModel.instance._skipTitle)
                return;

            // After 4.45 s, punches the car door's anchored position by a random direction scaled
            // by 5, over one second with vibrato 10 and elasticity 1.
            GameObject.Find("CarDoor").GetComponent<RectTransform>().DOPunchAnchorPos(VectorUtils.GetRandomDirections(Vector3.one) * 5, 1, 10, 1, false).SetEase(Ease.OutCubic).SetDelay(4.45f).SetId(_tag);
        }

        public void ShowTutorialTapHand(bool state)
        {
            _tutorialTapHand._image.DOFade(state ? 1 : 0, 0.5f).SetId(_tag);

            if (state)
            {
                _tutorialTapHand.Play();
            }
            else
            {
                _tutorialTapHand.Pause();
            }
        }

        /// <summary>
        /// Stops the previous level's light routine. The routine restarts only for levels that use
        /// cars or the title car.
        /// </summary>
        public void OnStartNewLevel(MoonRideLevel l)
        {
            Routines.Kill(_lightTag);
            if (!l._objTypesToUse.Contains(MRObjectType.TELE_UTIL))
            {
                // Clearing the previous pole means the next level's first telephone pole is placed
                // at its own nextX instead of being chained.
                _previousTelephonePole = null;
            }
            if (l._objTypesToUse.Contains(MRObjectType.TITLE_CAR)
            || (l._objTypesToUse.Contains(MRObjectType.CAR)))
            {
                Timing.RunCoroutine(LightEffectRoutine(), _lightTag);
            }
        }

        public void EnableTutorialColliders(bool state)
        {
            TutorialBuildingView.instance.EnableTutorialColliders(state);
        }

        public void EnableTutorialButton(bool state)
        {
            GameObject.Find("TutorialButton").GetComponent<UnityEngine.UI.Button>().interactable = state;
        }

        /// <summary>
        /// With state true, only the down knob shows; with false, only the up knob. The lock sound
        /// plays unless silent.
        /// </summary>
        public void LockDoor(bool state, bool silent = false)
        {
            if (!silent)
            {
                SoundLibrary.instance.PlaySound(
                    new SoundParams("325690__sfxmaker__car-car-door-locking-from-inside-sfx", 0.1f, 0.25f));
            }
            var upKnob = GameObject.Find("LockKnobUp").GetComponent<UnityEngine.UI.Image>();
            var downKnob = GameObject.Find("LockKnobDown").GetComponent<UnityEngine.UI.Image>();

            upKnob.color = !state ? Color.white : Color.clear;
            downKnob.color = state ? Color.white : Color.clear;
        }

        void AddSet(string parentName, string writingName)
        {
            // The 1.2f is passed unchanged to every WritingSet. A duplicate writing name makes
            // Dictionary.Add throw.
            var ws = new WritingSet(parentName, writingName, 1.2f);
            _writingSets.Add(writingName, ws);
        }

        public override void OnDestroy()
        {
            // The null check covers destruction before Init has created the dictionary.
            if (_writingSets != null)
            {
                foreach (var ws in _writingSets)
                {
                    ws.Value.OnDestroy();
                }
            }
        }

        public IEnumerator<float> ShowWritingRoutine(string key)
        {
            // An unknown key throws KeyNotFoundException from the dictionary indexer. The same
            // holds for the other writing methods.
            var w = _writingSets[key];
            yield return Timing.WaitUntilDone(w.ShowWritingRoutine(1), _tag);
        }

        public IEnumerator<float> StopWritingRoutine(string key)
        {
            var w = _writingSets[key];
            yield return Timing.WaitUntilDone(w.StopWritingRoutine(), _tag);
        }

        public void StopWritingImmediately(string key)
        {
            var w = _writingSets[key];
            w.SetAnimator(false);
        }

        public IEnumerator<float> ShowWritingImmediately(string key)
        {
            var w = _writingSets[key];
            // The set's own tag is killed before the immediate show starts under that tag, so an
            // earlier routine on it does not run alongside.
            Timing.KillCoroutines(w._tag);
            yield return Timing.WaitUntilDone(w.ShowWritingImmediately(1), w._tag);
        }

        /// <summary>
        /// Fires a window light effect after a random wait of 0 to 10 seconds. The car speed is
        /// read at firing time, not when the wait began.
        /// </summary>
        public IEnumerator<float> LightEffectRoutine()
        {
            while (true)
            {
                yield return Timing.WaitForSeconds(Random.value * 10);
                float speed = MRGameModel.instance._currCarSpeed;
                LightWindowEffectGenerator.instance.Fire(speed);
            }
        }

        public void ShowCalibration()
        {
            CalibrationGlow.instance.Show();
        }

        public void UpdateCalibrationCloseness(float closeness)
        {
CalibrationGlow.instance.UpdateCloseness(closeness);
        }

        public void StopCalibration()
        {
            CalibrationGlow.instance.Stop(false);
        }

        public void TurnCarNoise(bool state)
        {
            GameObject.Find("CarSound").GetComponent<VolumeFantasyEffect>()._forceMute = !state;
        }

        public GameObject _comicWorld;
        /// <summary>
        /// Called each frame. The moon follows the input only while the model allows control, but
        /// the parallax, car, background and stars always update.
        /// </summary>
        public void UpdateViews()
        {
            FantasyManager.instance.UpdateEffects();
            MoonCrossfade.instance.UpdateMoonCrossfade();

            //move space levels
            Vector2 normInput = MRGameModel.instance._accelInput.GetScreenPercentPosition();
            _levelStack.UpdateStack(normInput);
            _carMover.UpdatePosition();
            _bgAccel.UpdateBackgroundPosition(normInput);

            //update the stars
            Vector3 moonPos = _moonManager.gameObject.transform.position;
            foreach (var star in _stars)
            {
                if (star != null)
                {
                    star.UpdateState(moonPos);
                }
            }

            if (MRGameModel.instance._canControlMoon)
            {
                _moonFollowInput.UpdatePosition(normInput);
            }
        }

        /// <summary>
        /// Goes through the current level's objects in list order. A CanPlaceNext that returns true
        /// has already reset that object's cooldown and marked it made, so MakeNew follows at once.
        /// While prewarming, cars are skipped before CanPlaceNext, so their cursor does not move.
        /// Returns how many objects were placed; for example, 3 objects ready gives 3.
        /// </summary>
        public int TryToBuildLevel(bool isPrewarming = false)
        {
            int numSuccessfulPlacements = 0;
            MRObject obj;
            for (int i = 0; i < MRGameModel.instance._currentMoonRideLevel._objsToUse.Count; i++)
            {
                obj = MRGameModel.instance._currentMoonRideLevel._objsToUse[i];
                if (isPrewarming && obj._name == MRObjectType.CAR) { continue; }
                if (obj.CanPlaceNext())
                {
                    obj.MakeNew(MRGameModel.instance._currentMoonRideLevel, isPrewarming);
                    numSuccessfulPlacements++;
                }
            }
            return numSuccessfulPlacements;
        }

        public void CleanStars()
        {
            // Rebuilds the list without entries that now compare equal to null.
            _stars = _stars.Where(item => item != null).ToList();
        }

        /// <summary>
        /// Exits when the model's collection has a combined value of 0 or less. Otherwise the star
        /// with the smallest last squared distance to the moon is kept. Every other star in the
        /// collection is sent to it with delay 1 and 1.25f, and the kept star is upgraded to the
        /// sprite for the combined value.
        /// </summary>
        public void CombineStarCollection()
        {
            var collection = MRGameModel.instance.TryToGetCollection();

            if (collection._combinedValue <= 0)
                return;

            var sprite = StarFactory.instance.GetStarSprite(collection._combinedValue);

            float distToMoon = Mathf.Infinity;
            StarBehavior closestStar = null;
            foreach (var star in collection._starBehaviors)
            {
                if (star._lastSqrDistFromMoon < distToMoon)
                {
                    distToMoon = star._lastSqrDistFromMoon;
                    closestStar = star;
                }
            }

            float delayDelta = 1;
            foreach (var star in collection._starBehaviors)
            {
                if (star != closestStar && closestStar != null)
                {
                    star.CombineWithOtherStar(closestStar.transform, delayDelta, 1.25f);
                }
            }

            closestStar.UpgradeStar(sprite, collection._combinedValue, .5f);
        }

        public bool IsCompletelyCovered()
        {
            return _moonProbeManager.IsCompletelyCovered();
        }

        public float GetPercentProbesTriggered()
        {
            return _moonProbeManager.GetPercentProbesTriggered();
        }

        /// <summary>
        /// The moon handles its death first, then each collected star that still exists.
        /// </summary>
        public void OnMoonDeath()
        {
            _moonManager.OnDie();
            foreach (var s in MRGameModel.instance._starsCollected)
            {
                if (s != null)
                {
                    s.OnMoonDeath();
                }
            }

        }

        public void ShowTutorialText(string key)
        {
            TutorialBuildingView.instance.ShowText(Translation.instance.Get(key));
        }

        /// <summary>
        /// Stores the new respawn clouds so OnMoonRespawn can call OnRespawn on them. This must
        /// therefore run before OnMoonRespawn.
        /// </summary>
        public void OnMoonCanRespawn()
        {
            _currentClouds = CloudFactory.instance.MakeRespawnClouds();
            _currentClouds.OnDie(1);
        }

        /// <summary>
        /// A caller waiting on this routine is held a fixed 6 seconds, however long the score
        /// display takes.
        /// </summary>
        public IEnumerator<float> ShowScore(bool wasBest)
        {
            MoonScoreText.instance.StartShowing(wasBest);
            yield return Timing.WaitForSeconds(6);
        }

        public void ShowTutorialBuilding(bool state)
        {
            TutorialBuildingView.instance.Show(state);
        }

        /// <summary>
        /// Creates one level object of type t at nextX with the matching factory. The types handled
        /// in the first branch and RAND_UTIL are parallax objects, repositioned at the end to stand
        /// on the floor. Unhandled types are logged and leave obj null.
        /// </summary>
        public GameObject OnMakeLevelObject(MRObjectType t, float nextX)
        {
            // Debug logging skips stars.
            if (_debug && t != MRObjectType.STAR)
            {
                DBug.print(t + " was placed @ " + nextX);
            }

            var obj = (GameObject)null;

            bool parallax = false;

            if (t == MRObjectType.HOUSE || t == MRObjectType.BG_HOUSE || t == MRObjectType.FORE_HOUSE || t == MRObjectType.TUTORIAL_BUILDING || t == MRObjectType.TREE)
            {
                obj = HouseFactory.instance.MakeHouse(t);
                obj.transform.parent = _houseLayer;
                parallax = true;
            }
            else if (t == MRObjectType.STAR)
            {
                obj = MakeNewStar(StarState.IN_SKY);
                // The star's height is the model's star Y value mapped into the camera's vertical
                // span.
                obj.transform.position = new Vector3(nextX, _starYRange.GetLerped(MRGameModel.instance.GetStarY()), 0);
            }
            else if (t == MRObjectType.CAR || t == MRObjectType.TITLE_CAR)
            {
                obj = CarFactory.instance.MakeNewCar();
                MinMax rYR = new MinMax(-0.35f, -0.25f);
                // Cars spawn six camera half-widths left of nextX; a half-width of 3 puts the car
                // 18 units left. Their y is random between -0.35 and -0.25.
                float nX = nextX - (_camBounds.extents.x * 6f);
                obj.transform.position = new Vector3(nX, rYR.GetRandom(), 0);

                CarDoorLightManager.instance.CarComing();
                if (!MRGameModel.instance._isInComic)
                {
                    // The integer Random.Range excludes 3, so the sound is carPass1 or carPass2.
                    // It does not play during the comic.
                    var s = new SoundParams("carPass" + Random.Range(1, 3), 0.03f, 0.1f);
                    SoundLibrary.instance.PlaySound(s);
                }
                LightWindowEffectGenerator.instance.Fire();
            }
            else if (t == MRObjectType.FLOOR)
            {
                obj = FloorFactory.instance.CreateFloor();
                obj.transform.SetParent(_floorLayer);
                var sr = obj.GetComponent<SpriteRenderer>();

                // -1 marks the floor height as not yet computed. The first floor sprite sets it to
                // its centre, half its height below the view's bottom edge plus 0.1, and later
                // floors reuse it. For example, bottom -5 and extents.y 0.5 give -5.4.
                if (_floorYCalculated == -1)
                {
                    _floorYCalculated = _floorYPos - sr.bounds.extents.y + 0.1f;
                }
                Vector3 pos = new Vector3(nextX, _floorYCalculated, 0);
                obj.transform.position = pos;
                // Updated on every floor so later parallax objects stand on the newest floor's
                // top.
                _topOfFloor = sr.bounds.max.y;
            }
            else if (t == MRObjectType.CLOUD)
            {
                obj = CloudFactory.instance.MakeCloud();
                // Cloud height is the model's cloud Y value mapped into the camera's vertical
                // span.
                Vector3 pos = new Vector3(nextX, _starYRange.GetLerped(MRGameModel.instance.GetCloudY()), 0);
                obj.transform.position = pos;
            }
            else if (t == MRObjectType.BIG_CLOUD)
            {
                obj = CloudFactory.instance.MakeBigCloud();
                Vector3 pos = new Vector3(nextX, _bigCloudYRange.GetRandom(), 0);

                obj.transform.position = pos;
            }
            else if (t == MRObjectType.TITLE_CLOUDS)
            {
                var mnMax = new MinMax(0.2f, 0.4f);
                obj = CloudFactory.instance.MakeCloud();
                // Title clouds use a fixed random height between 0.2 and 0.4.
                Vector3 pos = new Vector3(nextX, mnMax.GetRandom(), 0);

                obj.transform.position = pos;
            }
            else if (t == MRObjectType.TELE_UTIL)
            {
                obj = UtilityFactory.instance.MakeNewTelephonePole();

                float place = nextX;
                // After the first pole, each pole is chained 2.2 units left of the previous one
                // and nextX is ignored. OnStartNewLevel breaks the chain for levels without poles.
                if (_previousTelephonePole != null)
                {
                    place = _previousTelephonePole.position.x - 2.2f;
                }

                obj.transform.position = new Vector3(place, -0.1f, 0);
                _previousTelephonePole = obj.transform;
            }
            else if (t == MRObjectType.RAND_UTIL)
            {
                obj = UtilityFactory.instance.MakeNewUtility();
                parallax = true;
            }
            else
            {
                DBug.print("CANNOT MAKE : " + t);
            }

            // Only these types are registered as able to kill the moon. Stars, title cars,
            // tutorial buildings, telephone poles and title clouds are not registered.
            if (t == MRObjectType.CAR ||
                t == MRObjectType.TREE ||
                t == MRObjectType.HOUSE ||
                t == MRObjectType.BG_HOUSE ||
                t == MRObjectType.CLOUD ||
                t == MRObjectType.BIG_CLOUD ||
                t == MRObjectType.FLOOR ||
                t == MRObjectType.RAND_UTIL ||
                t == MRObjectType.FORE_HOUSE)
            {
                MRGameController.instance.MadeObjectThatCanKillMoon(obj);
            }

            // Overrides any factory position: x becomes nextX and the centre is set so the
            // sprite's bottom sits 0.02 below the floor top. For example, floor top -4 and
            // extents.y 1 give y -3.02.
            if (parallax)
            {
                float exY = obj.GetComponent<SpriteRenderer>().bounds.extents.y;
                float houseY = _topOfFloor + exY - 0.02f;
                obj.transform.position = new Vector3(nextX, houseY, 0);
            }

            // Houses, trees and the tutorial building get star-area decoration; fore houses and
            // utilities do not.
            if (t == MRObjectType.HOUSE ||
                t == MRObjectType.BG_HOUSE ||
                t == MRObjectType.TREE ||
                t == MRObjectType.TUTORIAL_BUILDING)
            {
                DecorationFactory.instance.DecorateStarArea(obj);
            }

            return obj;
        }

        /// <summary>
        /// Returns false when the respawn marker's point lies inside any registered moon-killing
        /// collider. It returns true when there are none.
        /// </summary>
        public bool CanRespawn()
        {
            var colliders = MRGameModel.instance._collidersThatCanKillMoon;
            Vector3 p = _respawnPointMarker.position;

            for (int i = 0; i < colliders.Count; i++)
            {
                if (colliders[i].OverlapPoint(p))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Parents the star under the star layer and tracks it in _stars so UpdateViews keeps
        /// updating it.
        /// </summary>
        public GameObject MakeNewStar(StarState reason)
        {
            var star = StarFactory.instance.GetRandomStar(reason);
            var go = star.gameObject;
            go.transform.parent = _starLayer;
            _stars.Add(star);
            return go;
        }

        float _floorYCalculated = -1.0f;
        /// <summary>
        /// Uses the clouds stored by OnMoonCanRespawn.
        /// </summary>
        public void OnMoonRespawn()
        {
            _currentClouds.OnRespawn();
            _moonManager.OnRespawn();
        }
    }
}
