/*
 * Builds and drives what the player sees in a frog-jumping round. Init wires up scene objects and
 * helper singletons, and the Make* methods place platforms, scenery, flies and the reward at x
 * positions the caller hands in, returning the spawned objects. UpdateViews is meant to run each
 * frame: it moves the camera and sets the zoom, power arrow and multiplier text from the swipe
 * input and model state. MakeReward starts a heartbeat coroutine and a warning that UpdateViews
 * later hides, and OnFinishMission stops the heartbeat and freezes animators. Init must run first,
 * because the other methods use the components and tags it sets up.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using MEC;

namespace FrogJump
{
    public class FJGameView : SingletonKTBehavior<FJGameView>
    {
        /// <summary>
        /// Floor marker position captured in Init; its y is the height of every platform and of the
        /// reward.
        /// </summary>
        private Vector3 _floorPos;

        /// <summary>
        /// Number of platforms built so far. It starts at 1 because the island platform takes index
        /// 0, and each new platform gets the current value as its index.
        /// </summary>
        [HideInInspector]
        public int _platformCount;        
        /// <summary>
        /// Vertical range for clouds and unusual sky objects, sampled at random for each object.
        /// </summary>
        MinMax _skyYRange = new MinMax(1.1f, (1.4f));
        /// <summary>
        /// Bottom and top y of the original camera bounds, stored as x and y. Only the top is read,
        /// to lift background trees.
        /// </summary>
        private Vector2 _camYBounds;
        private FinishTextBehavior _finishText;
        /// <summary>
        /// X of the most recently built platform. The reward is placed just past it, and moving
        /// platforms start from it.
        /// </summary>
        private float _previousPlatformStartX;
        public GameObject _showScorePrefab;
        private PowerArrowAnimator _powerArrowAnimation;
        private ScoreUI _scoreUI;

        private bool _isWarningShowing;
        /// <summary>
        /// X of the reward when it is placed. It sets the heartbeat's closeness and decides when
        /// the warning is hidden.
        /// </summary>
        float _leftSideOfReward;

        private MusicBehavior_Ambiance _ambiance;
        private WaterFlowEffect _waterFlow;

        private GameObject _houseParent;

        private bool _isShowingArrow;

        /// <summary>
        /// Coroutine tag for the heartbeat, so OnFinishMission can kill just that routine.
        /// </summary>
        private string _heartbeatTag;

        public AnimationCurve _heartbeatCurve;

        public FJGameView(){
        }

        /// <summary>
        /// Tags are made first because MakeReward and ShowPoints run tagged coroutines. The scene
        /// objects below are looked up by name, so each must exist in the scene under that exact
        /// name.
        /// </summary>
        public void Init(){
            _heartbeatTag = Routines.GetTag(this, "hb");
            _yDistTag = Routines.GetTag(this, "yd");

            _waterFlow = GameObject.Find("WaterFlow").GetComponent<WaterFlowEffect>();
            _ambiance = GameObject.Find("Ambiance").GetComponent<MusicBehavior_Ambiance>();
            _powerArrowAnimation = GameObject.Find("PowerArrowSprite").GetComponent<PowerArrowAnimator>();
            _scoreUI = GameObject.Find("ScoreUnderlay").GetComponent<ScoreUI>();
            _finishText = GameObject.Find("FinishText").GetComponent<FinishTextBehavior>();

            PlatformFactory.instance.Init();
            FlyFactory.instance.Init();
            RainFactory.instance.Init();
            ShrubberyFactory.instance.Init();
            SkyFactory.instance.Init();
            FrogBehavior.instance.Init();
            // The first mission (index 0) follows the frog with camera height 0.2; every later
            // mission uses 0.45.
            float cameraY = (FJGameModel.instance._currentMissionIndex == 0) ? 0.2f : 0.45f;
            CameraFollowFrog.instance.Init(cameraY);
            InstructionsManager.instance.Init();
            RainManager.instance.Init();
            CameraPivotZoom.instance.Init();
            MultiplierText.instance.Init();
            WarningBehavior.instance.Init();
            TitleMoveIn.instance.Init();
            WindGaugeManager.instance.Init();
            AdviceView.instance.Init();
            _scoreUI.Init();
            _powerArrowAnimation.Init();
            _ambiance.Init();
            _waterFlow.Init();
            _finishText.Init();

            _floorPos = FJVO.instance._floorMarker.position;

            Bounds b = FJVO.instance._originalCameraBounds;
            _camYBounds = new Vector2(b.min.y, b.max.y);

            // The frog's starting platform already sits under HouseLayer in the scene, so it is
            // given index 0 here rather than built by the factory.
            GameObject platformParent = GameObject.Find("HouseLayer");
            GameObject platformForFrog = platformParent.transform.Find("Platform").gameObject;
            platformForFrog.GetComponent<PlatformBehavior>().Init(0);
            _platformCount = 1;

            GameObject housePrefab = FJGameModel.instance._currentMission._housePrefab;
            // A house is optional per mission. When present it is added to the model's
            // _builtObjects and parented under HouseLayer with the starting platform.
            if(housePrefab != null){
                _houseParent = Instantiate<GameObject>(housePrefab);
                FJGameModel.instance._builtObjects.Add(_houseParent);
                _houseParent.transform.SetParent(platformParent.transform);
                
            }

            // The girl frog is set up from the second mission on and hidden on the first.
            if(FJGameModel.instance._currentMissionIndex > 0){
                FJVO.instance._girlFrog.Init();
            }else{
                FJVO.instance._girlFrog.gameObject.SetActive(false);
            }

            // Opening instructions are given only for mission indices 0 through 3.
            if(FJGameModel.instance._currentMissionIndex < 4){
                InstructionsManager.instance.GiveInstructions();
            }

            _ambiance.StartMusic(new Dictionary<string,float>());
        }

        public void ThrowItem(){
            // Reads the component from the house built in Init; the item routine starts only if
            // the house carries one.
            ThrowAwayItemIfLose throwAwayBeh = _houseParent.GetComponent<ThrowAwayItemIfLose>();

            if(throwAwayBeh != null){
                throwAwayBeh.Init();
            }
        }

        public void ShowTitle(bool show){
            if(show){
                TitleMoveIn.instance.Enter();
            }else{
                TitleMoveIn.instance.gameObject.SetActive(false);
            }
        }

        public void ShowStatus(bool wasBest, string origin){
            print("SHOWED STATUS: " + wasBest);
            _scoreUI.ShowStatus(wasBest, origin);
        }

        public void ShowAdvice(string key){
            AdviceView.instance.StartStep(key, FJGameModel.instance.GetAdviceText(key));
        }

        public void HideAdvice(bool immediately){
            AdviceView.instance.StopStep(immediately);
        }

        public void SetAmbianceVolume(float per){
            _ambiance.SetVolumeMult(per);
        }

        public GameObject MakeReward(){
            GameObject reward = PlatformFactory.instance.GetCurrentReward();
            // Puts the reward 0.3 to the right of the last platform built, at floor height. For
            // example, a last platform at x 12 gives a reward at 12.3. UpdateViews clears the
            // warning flag set here once the camera reaches the reward.
            reward.transform.position = new Vector3(_previousPlatformStartX + 0.3f, _floorPos.y, 0);
            reward.GetComponent<FloatingReward>().Init();
            _leftSideOfReward = reward.transform.position.x;
            WarningBehavior.instance.Enter();
            _isWarningShowing = true;

            Timing.RunCoroutine(HeartbeatRoutine(), _heartbeatTag);

            return reward;
        }

        /// <summary>
        /// Plays heartbeat sounds keyed to how close the frog is to the reward, and reports that
        /// closeness to the controller before each beat. It loops until OnFinishMission kills it by
        /// its tag.
        /// </summary>
        public IEnumerator<float> HeartbeatRoutine(){
            MinMax delayRange = new MinMax(3f, 0.2f);
            MinMax volumeRange = new MinMax(0.2f, 1f);
            MinMax pitchRange = new MinMax(0.8f, 1.4f);
            Transform frog = FJVO.instance._frog.transform;

            // The starting gap is the frog's distance to the reward when the routine begins. For
            // example, a reward at 10 and a frog at 2 give 8.
            float maxDist = _leftSideOfReward - frog.transform.position.x;
            
            while(true){
                // Fraction of that gap already covered. With the gap 8 and the frog now at 6, this
                // is 1 - 4/8 = 0.5. It is 0 at the start and 1 at the reward.
                float percentClose = 1 - ((_leftSideOfReward - frog.transform.position.x) / maxDist);
                FJGameController.instance.OnPercentCloseToReward(percentClose);
                float pitch = pitchRange.GetLerped(percentClose);
                float volume = volumeRange.GetLerped(percentClose);
                // The delay range runs from the larger bound to the smaller, the opposite order to
                // the volume and pitch ranges.
                float delay = delayRange.GetLerped(percentClose);

                SoundLibrary.instance.PlaySound(new SoundParams(pitch, volume, "nervous_heartbeat", 1, false));
                // Waits frame by frame, adding Time.deltaTime, until the delay has passed. The
                // outer loop then measures again and plays the next beat.
                float count = 0;
                
                while(count < delay){
                    delay = delayRange.GetLerped(percentClose);
                    count += Time.deltaTime;
                    yield return 0;
                }
            }
        }

        /// <summary>
        /// Gives at most one advice message before the first jump. Each mission feature is tried in
        /// a fixed order, and the method returns at the first key ConsumeAdvice accepts.
        /// </summary>
        public void FirstJumpAdvice(){
            FJMission mission = FJGameModel.instance._currentMission;

            // An infinite score goal gets its own numbered advice key, tried ahead of every
            // feature tip.
            if(FJGameModel.instance._currentMission._scoreGoal == float.PositiveInfinity){
                if(FJGameController.instance.ConsumeAdvice(FJGameModel.instance.GetNumberedKey("infinite"))){
                    return;
                }
            }
            if(mission._flies){
                if(FJGameController.instance.ConsumeAdvice("flies")){
                    return;
                }

            }
            if(mission._movingPlatforms){
                if(FJGameController.instance.ConsumeAdvice("moving")){
                    return;
                }

            }
            if(mission._sinkingPlatforms){
                if(FJGameController.instance.ConsumeAdvice("sinking")){
                    return;
                }

            }
            if(mission._draggingAngles){
                if(FJGameController.instance.ConsumeAdvice("angle")){
                    return;
                }

            }
            if(mission._pointMultipliers){
                if(FJGameController.instance.ConsumeAdvice("multiplier")){
                    return;
                }

            }
            if(mission._windy){
                string key = FJGameModel.instance.GetNumberedKey("wind");
                if(FJGameController.instance.ConsumeAdvice(key)){
                    return;
                }
            }


            // The first mission gets no advice about the previous result.
            if(FJGameModel.instance._currentMissionIndex == 0){
                return;
            }

            MissionResult lastResult = FJGameModel.instance.GetLastMissionResult();
            // Default suffix when the last result was neither a loss nor a win.
            string suffix = "freshStart";
            if(lastResult == MissionResult.LOSE){
                suffix = "lose";
            }else if(lastResult == MissionResult.WIN){
                suffix = "win";
            }
            // Mission 1 always tries the result advice. Later missions try it with a 25% chance,
            // since Random.value must exceed 0.75.
            if(FJGameModel.instance._currentMissionIndex < 2  || UnityEngine.Random.value > 0.75f){
                string key = FJGameModel.instance.GetNumberedKey(suffix);
                if(FJGameController.instance.ConsumeAdvice(key)){
                    return;
                }
            }
        }

        public void ShowInstructionsAgain(){
            InstructionsManager.instance.GiveInstructions();
        }

        public GameObject MakeCloud(float xPos){
            GameObject cloud = SkyFactory.instance.MakeCloud();
            // Height is random within _skyYRange; x comes from the caller.
            cloud.transform.position = new Vector3(xPos, _skyYRange.GetRandom(), 0);
            cloud.GetComponent<BuiltObjectMover>().Init(1f);

            RainManager.instance.TintCloud(cloud.GetComponent<SpriteRenderer>(), 0f);

            return cloud;
        }

        public GameObject MakeUnusualSkyObject(float xPos){
            GameObject cloud = SkyFactory.instance.MakeUnusualObject();
            cloud.transform.position = new Vector3(xPos, _skyYRange.GetRandom(), 0);
            cloud.GetComponent<BuiltObjectMover>().Init(1f);
            // Unusual sky objects are always drawn unflipped.
            cloud.GetComponent<SpriteRenderer>().flipX = false;
            RainManager.instance.TintCloud(cloud.GetComponent<SpriteRenderer>(), 0f);

            return cloud;
        }

        public GameObject MakeRock(float xPos){
            GameObject rock = ShrubberyFactory.instance.MakeRock();
            rock.transform.position = new Vector3(xPos, 0.35f, 0);

            return rock;
        }

        public GameObject MakeReed(float xPos){
            GameObject b = ShrubberyFactory.instance.MakeReed();
            b.transform.position = new Vector3(xPos, 0.25f, 0);
            return b;
        }

        public GameObject MakeMiddleLily(float xPos){
            GameObject lily = ShrubberyFactory.instance.MakeMiddleLily();
            return PlaceMiddleLily(lily, xPos);
        }

        public GameObject MakeUnusualObject(float xPos){
            GameObject lily = ShrubberyFactory.instance.MakeUnusualItem();
            return PlaceMiddleLily(lily, xPos);
        }

        /// <summary>
        /// Places a lily or unusual item on the water at y -0.11. Half the time it goes to y 0.066
        /// instead, with its sorting order lowered by 2 so it renders beneath objects with the
        /// higher order.
        /// </summary>
        private GameObject PlaceMiddleLily(GameObject obj, float xPos){
            Vector3 pos = new Vector3(xPos, -0.11f, 0);
            if(UnityEngine.Random.value > 0.5f){
                pos.y = 0.066f;
                
                SpriteRenderer rend = obj.GetComponent<SpriteRenderer>();
                rend.sortingOrder = rend.sortingOrder - 2;
            }
            obj.transform.position = pos;
            obj.GetComponent<BuiltObjectMover>().Init(1f);

            return obj;
        }

        public void OnPlatformSank(SinkingPlatformBehavior beh){
            // The frog is found only while it is parented under this platform's Platform child; in
            // that case the frog sinks along with the platform.
            Transform frog = beh.gameObject.transform.Find("Platform").Find("Frog");
            if(frog != null){
                MonoBehaviour.print("FROG WAS ON " + beh.gameObject.name);
                FJVO.instance._frog.SunkWithPlatform();
            }
        }

        /// <summary>
        /// Sorting order defaults to 0, and FrogJumped resets it to 0 before each jump.
        /// </summary>
        public void ResetFrogLayer(int newLayer = 0){
            FJVO.instance._frog.GetComponent<SpriteRenderer>().sortingOrder = newLayer;
        }

        public GameObject MakeBGTree(float xPos){
            GameObject tree = ShrubberyFactory.instance.MakeBGTree();
            Bounds bounds = tree.GetComponent<SpriteRenderer>().bounds;

            Vector3 pos = tree.transform.position;
            // Adds the top of the original camera bounds to the tree's current y, then sets x from
            // the caller.
            pos.y += _camYBounds.y;
            pos.x = xPos;

            tree.transform.position = pos;
            tree.GetComponent<BuiltObjectMover>().Init(1f);

            return tree;
        }

        /// <summary>
        /// Returns null and builds nothing when the model consumes a long jump, so callers must
        /// accept having no platform at that x.
        /// </summary>
        public GameObject MakeNewPlatform(float xPos){
            bool isCloud = FJGameModel.instance.ConsumeLongJump();
            if(isCloud){
                return null;
            }
            GameObject platform;
            Vector3 pos = new Vector3(xPos, _floorPos.y, 0);

            // Easy platforms may also move, starting from the previous platform's x, which is read
            // before _previousPlatformStartX is updated below. Otherwise a sinking platform is
            // built.
            if(FJGameModel.instance.IsEasyPlatform()){
                platform = PlatformFactory.instance.MakeNewPlatform();

                PlatformBehavior beh = platform.GetComponent<PlatformBehavior>();
                platform.transform.position = pos;
                beh.Init(_platformCount);
                PlatformFactory.instance.ChangeEasySprite(beh);

                if(FJGameModel.instance.IsMovingPlatform()){
                    beh.StartMoving(_previousPlatformStartX, FJGameModel.instance.GetPlatformTravelTime());
                }
            }else{
                platform = PlatformFactory.instance.MakeNewSinkingPlatform();
                SinkingPlatformBehavior beh = platform.GetComponent<SinkingPlatformBehavior>();
                platform.transform.position = pos;
                beh.Init(_platformCount, UnityEngine.Random.Range(4, 5), 0.08f);
            }
            // Advance the count and remember this platform's x for the next platform and for
            // MakeReward.
            _platformCount ++;
            _previousPlatformStartX = platform.transform.position.x;

            // A fly placed 0.1 above the platform is registered with the controller as a built
            // object.
            if(FJGameModel.instance.IsFlyPlatform()){
                GameObject fly = FlyFactory.instance.MakeNewFly();
                Vector3 flyPos = platform.transform.position;
                flyPos.y += 0.1f;
                fly.transform.position = flyPos;
                fly.GetComponent<FlyBehavior>().Init();
                FJGameController.instance.OnBuiltObj(fly);
            }

            // Runs only after a platform is actually built, never on the long-jump branch above.
            FJGameModel.instance.TryLongJump();
            return platform;
        }

        public void NewBestScore(bool firstTime){

        }

        /// <summary>
        /// Vertical stacking for score popups: each popup sits _yInterval above the previous one
        /// until a second passes with no new points.
        /// </summary>
        private float _yInterval = 0.1f;
        private float _baseY;
        private float _currY;
        private string _yDistTag;
        /// <summary>
        /// Returns the stack height to _baseY one second after the last ShowPoints call.
        /// </summary>
        public IEnumerator<float> ResetYDist(){
            yield return Timing.WaitForSeconds(1f);
            _currY = _baseY;
        }

        public void ShowPoints(int number, string reason){
            GameObject item = Instantiate(_showScorePrefab, Vector3.zero, _showScorePrefab.transform.rotation);
            item.transform.position = FJVO.instance._frog.transform.position;
            string score = FJGameModel.instance._currentScore.ToString();
            // The popup shows the model's current total score, not the number passed in; number
            // only sets the flag, which is true when it is above 1.
            item.GetComponent<PointShower>().Init(_currY, score, (number > 1));
            _currY += _yInterval;

            // Restarting the reset timer on each call keeps the stack growing during a burst. For
            // example, three calls within a second place popups at _currY, +0.1 and +0.2.
            Timing.KillCoroutines(_yDistTag);
            Timing.RunCoroutine(ResetYDist(), _yDistTag);
        }

        public void OnUpdatePoints(int points, string reason){
            ShowPoints (points, reason);
        }

        public void OnFrogRecover(bool wasBestScore){
            _scoreUI.ShowStatus(wasBestScore, "none");

            if(wasBestScore){
                // A best score plays one of two sounds, picked at random with even odds.
                string soundToPlay = UnityEngine.Random.value > 0.5f? "winmusic_boop" : "fall1";
                SoundLibrary.instance.PlaySound(new SoundParams(soundToPlay, 0.2f, 1f, 1));
            }
        }

        public GameObject MakeNewFly(float xPos){
            GameObject fly = FlyFactory.instance.MakeNewFly();
            // Keeps the fly prefab's own height and sets only x.
            fly.transform.position = new Vector3(xPos, fly.transform.position.y, 0);
            fly.GetComponent<FlyBehavior>().Init();

            return fly;
        }

        //On Update
        public void UpdateViews(){
            // Camera, frog, water and wind updates pause while a mission is finishing. The
            // warning, zoom, arrow and multiplier below still update.
            if(!FJGameModel.instance._isFinishingMission){
                _waterFlow.UpdateFlow();
                CameraFollowFrog.instance.UpdateCamera();
                FrogBehavior.instance.UpdateFrog();
                WindGaugeManager.instance.UpdateGauge();
            }
            if(_isWarningShowing){
                Bounds camBounds = CameraUtils.OrthographicBounds(FJVO.instance._mainCamera);
                float cameraRight = camBounds.max.x;
                float distance = _leftSideOfReward - cameraRight;
                // Hides the warning once the camera's right edge is within 0.25 of the reward or
                // past it. For example, a reward at 20 and a right edge at 19.8 give 0.2.
                if(distance < 0.25f){
                    WarningBehavior.instance.Exit();
                    _isWarningShowing = false;
                }
            }

            float shouldBeShowingArrowProgress = FrogSwipeInput.instance.GetJumpPower();
            float zoomValue = shouldBeShowingArrowProgress;
            // Zoom follows jump power only while the frog is not airborne and mouse button 0 is
            // held. Devices thinner than the landscape iPhone reference get 1.3 times the zoom.
            if(FrogBehavior.instance._locationState == FrogLocationState.AIRBORNE || !Input.GetMouseButton(0)){
                zoomValue = 0;
            }else if(App.instance._device.ThinnerThan(DeviceType.APPLE_IPHONE_LANDSCAPE)){
                zoomValue *= 1.3f;
            }
            CameraPivotZoom.instance.UpdateZoom(zoomValue);

            // When the model forbids the arrow, the arrow is hidden once and the method returns
            // before the multiplier text is updated.
            if(!FJGameModel.instance.CanShowArrow()){
                if(_isShowingArrow){
                    _powerArrowAnimation.Show(false, false);
                    _isShowingArrow = false;
                }
                return;
            }

            bool shouldBeShowingArrow = shouldBeShowingArrowProgress > 0f;

            bool isDraggingFrog = FrogSwipeInput.instance.GetIsDragging();
            bool isOverPond = FrogBehavior.instance._locationState == FrogLocationState.POND;
            // When there is no next platform ahead, the arrow is never shown in its over-pond
            // form.
            if(FJGameModel.instance.GetNextPlatformBehavior(FrogBehavior.instance.transform.position) == null){
                isOverPond = false;
            }

            // Show fires only on the change into the showing state, guarded by _isShowingArrow.
            if(isDraggingFrog && shouldBeShowingArrow && !_isShowingArrow){
                _isShowingArrow = true;
                _powerArrowAnimation.Show(true, isOverPond);
            }

            bool sparkled = false;
            int multiplier = 1;
            if(shouldBeShowingArrow){
                multiplier = FJGameModel.instance.GetCurrentMultiplier();

                // Sparkle is asked for only when the multiplier is above 1 and the model allows
                // multiplying.
                if(multiplier > 1){
                    if(FJGameModel.instance.CanMultiplyScore()){
                        sparkled = FJGameModel.instance.ShouldSparkleMultiplier(multiplier);
                    }
                }

                // The camera is re-initialised at height 0.125, scaled by the device's thinness
                // factor, when the model reports an input change and the frog may leave the
                // island.
                if(FJGameModel.instance.ConsumeInputChangeOnFollowFrog() && FJGameModel.instance._canLeaveIsland){
                    float cameraHeight = 0.125f * App.instance._device._howMuchThinnerThaniPad;
                    print(cameraHeight);
                    CameraFollowFrog.instance.Init(cameraHeight);
                }

                _powerArrowAnimation.UpdateState(shouldBeShowingArrowProgress);
                UpdatePowerArrowAngle();

                if(FJGameModel.instance.CanShowJumpPath()){
                    FrogBehavior.instance.ShowJumpPath(true);
                }
            }

            // Runs every frame the arrow is allowed, with multiplier 1 and no sparkle when there
            // is no jump power.
            MultiplierText.instance.ShowMultiplier(multiplier, sparkled);
        }

        /// <summary>
        /// Turns the arrow's parent to the drag angle shifted by -90 degrees and wrapped into 0 to
        /// 360. A drag angle of 45 gives 315, and one of 180 gives 90.
        /// </summary>
        private void UpdatePowerArrowAngle(){
            Transform arrowParent = _powerArrowAnimation.transform.parent;
            float eulerAngle = FrogSwipeInput.instance.GetDragAngle();
            eulerAngle -= 90;
            if(eulerAngle < 0){
                eulerAngle += 360;
            }
            arrowParent.eulerAngles = new Vector3(0, 0, eulerAngle);
        }

        public void ShowWindGuage(bool show){
            WindGaugeManager.instance.Show(show);
        }

        /// <summary>
        /// Ignores the jump while the frog must wait on the island or is already airborne.
        /// Otherwise it hides the multiplier text before the jump and the jump path after it.
        /// </summary>
        public void FrogJumped(Vector2 jumpPow){
            InstructionsManager.instance.StopInstructions();
            if(!FJGameModel.instance._canLeaveIsland){
                MonoBehaviour.print("Frog was waiting for girl. Couldn't jump.");
                return;
            }
            if(FJVO.instance._frog._locationState == FrogLocationState.AIRBORNE){
                MonoBehaviour.print("VIEW: Frog was airborne, and couldn't jump.");
                return;
            }
            MultiplierText.instance.Hide();

            // Restore the default sorting order before the jump.
            ResetFrogLayer(0);

            FJVO.instance._frog.DoJump(jumpPow);

            FrogBehavior.instance.ShowJumpPath(false);
        }

        /// <summary>
        /// Stops the heartbeat, plays a win or miss sound, shows the finish text and freezes each
        /// active Animator by setting its speed to 0.
        /// </summary>
        public void OnFinishMission(bool won){
            Timing.KillCoroutines(_heartbeatTag);
            string wonMissionSound = won ? "reward_get" : "reward_miss";
            SoundLibrary.instance.PlaySound(new SoundParams(wonMissionSound, 0.05f, 1f, 1));
            _finishText.Enter(won);

            Animator[] anims = GameObject.FindObjectsOfType<Animator>();
            foreach(Animator anim in anims){
                anim.speed = 0;
            }
        }
    }
}
