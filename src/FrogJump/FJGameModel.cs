/*
 * Keeps the state of one frog jumping level and answers the questions the rest of the game asks
 * about it. Init loads the mission from the scene parameters or from stored prefs, then sets up
 * the object lists and the difficulty ranges; it has to run before anything else reads them. After
 * that, UpdateModel runs each update: it drops destroyed objects, eases the wind, runs input,
 * decides which platforms sink and recomputes the spawn chances. The Is*Platform, TryLongJump and
 * travel-time queries read those chances. Score, best score, advice flags and mission progress are
 * written to DB prefs, and the Consume* methods each return true only once per flag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using MEC;

namespace FrogJump
{

    /// <summary>
    /// A singleton, so other systems reach this model through
    /// SingletonKTBehavior&lt;FJGameModel&gt;.instance and share one copy of its state.
    /// </summary>
    public class FJGameModel : SingletonKTBehavior<FJGameModel>
    {
        // exposed properties
        public int _startLevel = 0;
        public bool _forceStartLevel = false;
        public FJMission _currentMission;
        public AnimationCurve _difficulty;
        public AnimationCurve _windSeverity;
        public bool _skipIntro = false;
        public bool _easyLevels = false;
        public bool _comingFromSavedLevel = false;
        public bool _comingBackFromSwimming = false;

        // settings
        float _sinOffsetTime = 5f; // how long to cycle back around over?
        /// <summary>
        /// The sine wave added to difficulty is scaled by this value, so it swings the difficulty
        /// by at most plus or minus 0.2 before clamping.
        /// </summary>
        float _percentSinCanAffectDifficulty = .2f; // what perct of difficulty can be influenced by the sin time?
        /// <summary>
        /// Distance along x, measured from the last recovery point, after which the difficulty
        /// curve stops advancing.
        /// </summary>
        float _difficultyCurveDistance = 20; // how long does it take to get to the hardest part?
        /// <summary>
        /// Fraction of the gap to the wind target that _currentWind closes on each UpdateModel
        /// call.
        /// </summary>
        float _windLerpAmount = .05f;

        /// <summary>
        /// Index-paired with _multiplierPowerRequired: a jump power at or above entry i earns
        /// _multiplierAmounts[i].
        /// </summary>
        int[] _multiplierAmounts = new int[3] { 1, 2, 3 };
        float[] _multiplierPowerRequired = new float[3] { .4f, .65f, .99f };

        /// <summary>
        /// The sin offset is computed as a local in UpdateDifficultyBasedOnDistance, not kept here.
        /// </summary>
        float _sinOffset;
        /// <summary>
        /// These chances are recomputed on every UpdateModel call by interpolating the MinMax
        /// ranges that Init sets from mission intensity.
        /// </summary>
        float _chanceOfFly;
        float _chanceOfLongJump;
        float _easyPlatformChance;
        float _stationaryPlatformChance;
        float _platformTravelTime;
        MinMax _easyPlatformRange;
        MinMax _stationaryPlatformRange;
        MinMax _platformTravelRange;
        MinMax _flyChanceRange;
        MinMax _longJumpChanceRange;

        // exposed
        [HideInInspector]
        public bool _isFinishingMission = false;
        [HideInInspector]
        public bool _wonLevel = false;
        [HideInInspector]
        public bool _canLeaveIsland = true;
        [HideInInspector]
        public bool _allowInput = true;
        float _windTarget;
        [HideInInspector]
        public float _currentWind = 0f;
        [HideInInspector]
        public FJObject[] _objectsCurrentlyUsing;
        [HideInInspector]
        public FJObjectType[] _objectsInPlay;
        [HideInInspector]
        public List<GameObject> _builtObjects;
        [HideInInspector]
        public List<Transform> _shiverables;
        [HideInInspector]
        public int _currentScore;
        [HideInInspector]
        public int _bestScore = 0;
        [HideInInspector]
        public bool _forcePlatformsOffForFrogJump = false;
        [HideInInspector]
        public float _rewardFailX = 0;
        [HideInInspector]
        public bool _finishedMissionThisTime = false;
        [HideInInspector]
        public List<BuiltObjectMover> _movers;
        [HideInInspector]
        public List<BuiltObjectMover> _clouds;
        [HideInInspector]
        public bool _longJumpActivated = false;
        [HideInInspector]
        public Vector3 _winZonePosition;
        [HideInInspector]
        public bool _showingAdvice = false;
        [HideInInspector]
        public bool _showTitle = false;
        [HideInInspector]
        public int _currentMissionIndex;
        [HideInInspector]
        public bool _didFirstJump = false;
        [HideInInspector]
        public bool _isRewardThere = false;

        float _unusualSkyXIncrement = 10f;
        float _unusualXIncrement = 10f;
        float _lastUnusualX;
        float _lastUnusualSkyX;
        /// <summary>
        /// Stays true until MadePlatform is called, so the first platform built is always easy,
        /// stationary, free of flies and never triggers a long jump.
        /// </summary>
        bool _isFirstPlatform = true;
        /// <summary>
        /// One-shot flag read by ConsumeInputChangeOnFollowFrog.
        /// </summary>
        bool _consumeFirstInputForCamera = true;

        PlatformBehavior _previousPlatform;
        float _lastRecoveryPoint = 0;
        MissionResult _lastMissionResult;
        bool _reachedBoss = false;
        bool _didSillyIdle = false;
        string _recoveryPlatformName = ""; // saves a ref to the platform you were just on, so they come back to it
        [HideInInspector]
        public Session _session;

        public int _previousRun = 0;

        /// <summary>
        /// Returns true only on the first call and false on every later one, because the flag it
        /// checks is set right away.
        /// </summary>
        public bool ConsumeFirstJump()
        {
            if (!_didFirstJump)
            {
                _didFirstJump = true;
                return true;
            }
            return false;
        }

        /// <summary>
        /// The checks run in order and the first one that matches decides the result: no path at
        /// the start, always a path before the first jump, none once the boss zone has been
        /// reached, then a path only when returning to the recovery platform or while the frog is
        /// left of x 0.28.
        /// </summary>
        public bool CanShowJumpPath()
        {
            // show path until you reach the end
            if (SingletonKTBehavior<FrogBehavior>.instance._locationState == FrogLocationState.STARTING)
                return false;

            if (!_didFirstJump)
                return true;

            if (_reachedBoss) // had to reach boss first
                return false;

            // you have to not be swimming, now being on platform, and in x < .28
            if (_comingBackFromSwimming)
                return true;
            if (SingletonKTBehavior<FrogBehavior>.instance.transform.position.x < .28f)
                return true;

            return false;
        }

        /// <summary>
        /// One-shot: true on the first call only, so the silly idle plays at most once per level.
        /// </summary>
        public bool ConsumeSillyIdle()
        {
            if (!_didSillyIdle)
            {
                _didSillyIdle = true;
                return true;
            }
            return false;
        }

        public void SetShowingAdvice(bool state)
        {
            _showingAdvice = state;
        }

        /// <summary>
        /// True when the last mission was lost and CanThrowItem returns false.
        /// </summary>
        public bool UsedSavePoint()
        {
            return GetLastMissionResult() == MissionResult.LOSE && !CanThrowItem();
        }

        public bool CanThrowItem()
        {
            return false;
        }

        /// <summary>
        /// Order matters here. A forced start level is written into the scene params so the next
        /// branch reads it like a normal level change. Stored prefs are used only when the params
        /// carry no mission. The index is then clamped to the mission array, and the result is
        /// saved back to prefs before the mission's objects and difficulty ranges are set up.
        /// </summary>
        public void Init(SceneChangeParams s)
        {
            SingletonKTBehavior<FJVO>.instance.Init();
            _currentMissionIndex = -1;
            _lastMissionResult = MissionResult.NONE;

            _comingFromSavedLevel = s.Has(DBKey.FJ_ComingFromSavedLevel);

            if (_forceStartLevel)
            {
                // Clamped so an inspector value past the end of _missions still picks a real
                // mission.
                _startLevel = Mathf.Clamp(_startLevel, 0, SingletonKTBehavior<FJVO>.instance._missions.Length -1);
                print("FORCED TO LEVEL: " + _startLevel);
                _comingFromSavedLevel = true;
                s.Add(DBKey.FJ_CurrentMission, _startLevel.ToString());
                s.Add(DBKey.FJ_LastMissionResult, MissionResult.NONE.ToString());
            }

            if (s.Has(DBKey.FJ_CurrentMission))
            {
                _currentMissionIndex = int.Parse(s.Find(DBKey.FJ_CurrentMission, "0"));
                string lMissionResult = s.Find(DBKey.FJ_LastMissionResult, MissionResult.NONE.ToString());
                _lastMissionResult = EnumUtils.Parse<MissionResult>(lMissionResult);
            }
            else if(DB.HasPref(DBKey.FJ_CurrentMission))
            {
                _currentMissionIndex = DB.GetPref<int>(DBKey.FJ_CurrentMission, -1);
                _lastMissionResult = MissionResult.NONE;
            }

            // Clamping also covers the -1 default when neither params nor prefs hold a mission,
            // which maps to mission 0, and an index one past the last mission after a win on the
            // final level.
            _currentMissionIndex = Mathf.Clamp(_currentMissionIndex, 0, SingletonKTBehavior<FJVO>.instance._missions.Length - 1);
            // The title only shows on a fresh entry, meaning no result was carried over from a
            // previous level.
            _showTitle = _lastMissionResult == MissionResult.NONE;

            if (_skipIntro)
            {
                _showTitle = false;
            }

            // The sky threshold starts somewhere in [0,10) and the ground threshold in [10,20), so
            // unusual objects first appear at random distances.
            _lastUnusualSkyX = UnityEngine.Random.value * _unusualSkyXIncrement;
            _lastUnusualX = _unusualXIncrement + UnityEngine.Random.value * _unusualXIncrement;
            _session = App.instance._session;
            // The best score is read back as a string and parsed, while AddPoints writes it with
            // SetPref<int>.
            _bestScore = int.Parse(DB.GetPref<string>(DBKey.FJ_BestScore, "0"));

            _shiverables = new List<Transform>();
            _movers = new List<BuiltObjectMover>();
            _currentScore = 0;
            _builtObjects = new List<GameObject>();
            _currentMission = SingletonKTBehavior<FJVO>.instance._missions[_currentMissionIndex];

            if (_easyLevels)
            {
                // Easy mode sets the goal to one point, so the first point scored triggers
                // OnReadyForReward in AddPoints.
                _currentMission._scoreGoal = 1;
            }

            if (CanThrowItem())
            {
                int instLevel = Mathf.Clamp(_currentMissionIndex + 1, 0, SingletonKTBehavior<FJVO>.instance._houses.Length-1);
                _currentMission._housePrefab = SingletonKTBehavior<FJVO>.instance._houses[instLevel];
            }

            print("LOADED LEVEL: #" + _currentMissionIndex + ": " + _currentMission.ToString());
            if(_currentMission._thingToFind != null)
                print("REWARD = " + _currentMission._thingToFind.name);

            DB.SetPref<int>(DBKey.FJ_CurrentMission, _currentMissionIndex);
            DB.SetPref<MissionResult>(DBKey.FJ_LastMissionResult, _lastMissionResult);

            _objectsCurrentlyUsing = SingletonKTBehavior<FJVO>.instance._levelObjects;
            // Fly objects are filtered out of the pool so builders never pick them on missions
            // without flies.
            if (!_currentMission._flies)
                StripType(FJObjectType.FLY);

            SingletonKTBehavior<FrogSwipeInput>.instance.Init(SingletonKTBehavior<FJGameController>.instance.FrogJumped, _currentMission);

            float intense = _currentMission._intensity;
            // With both moving and sinking platforms, the easy and stationary ranges are halved.
            // For intensity 0.8, each range is 0 to 0.4 instead of 0 to 0.8.
            if (_currentMission._movingPlatforms && _currentMission._sinkingPlatforms)
            {
                _easyPlatformRange = new MinMax(0, intense/2);
                _stationaryPlatformRange = new MinMax(0, intense/2);
            }
            else
            {
                _easyPlatformRange = new MinMax(0, intense);
                _stationaryPlatformRange = new MinMax(0, intense);
            }

            _platformTravelRange = new MinMax(2, 6);
            _flyChanceRange = new MinMax(0, intense/2);
            // With intensity 1, the long-jump chance is at most 0.05.
            _longJumpChanceRange = new MinMax(0, 0.05f * intense);

            _currentWind = 0f;
            _windTarget = 0f;
        }

        /// <summary>
        /// Reassigns a filtered array rather than changing the original, and removes every entry
        /// whose _name equals t.
        /// </summary>
        public void StripType(FJObjectType t)
        {
            _objectsCurrentlyUsing = _objectsCurrentlyUsing.Where(item => item._name != t).ToArray();
        }

        /// <summary>
        /// A win advances the index by one, while any other result reloads the same mission. An
        /// index past the last mission is clamped back by Init when the scene loads.
        /// </summary>
        public SceneChangeParams GetNextLevelParams(MissionResult m)
        {

            var p = new SceneChangeParams(GameScene.FrogJump);

            int missionToLoad = _currentMissionIndex;
            if(m == MissionResult.WIN)
            {
               missionToLoad++;
            }
            if(_currentMission._isNewHouseLevel)
            {
               p.Add(DBKey.FJ_ComingFromSavedLevel, "true");
            }

            p.Add(DBKey.FJ_CurrentMission, missionToLoad.ToString());
            p.Add(DBKey.FJ_LastMissionResult, m.ToString());
            p.Add(DBKey.FJ_SkipDemoTimer, "true");

            return p;
        }

        /// <summary>
        /// Builds numbered advice keys such as prefix "jump" with a stored count of 2, which gives
        /// "jump3". The count is saved only when that key exists in the advice table. When it is
        /// missing, the method returns an empty string and the count stays the same, so the next
        /// call tries the same key again.
        /// </summary>
        public string GetNumberedKey(string prefix)
        {
            string countKey = DBKey.FJ_Advice + "_" + prefix + "count";
            int current = DB.GetPref<int>(countKey, 0);
            current += 1;
            string key = prefix + current.ToString();
            if (SingletonKTBehavior<FJVO>.instance._advice.ContainsKey(key))
            {
                DB.SetPref<int>(countKey, current);
                return key;
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Uses the same prefixed pref key as ConsumeAdvice but only reads it, so calling it never
        /// marks the advice as seen.
        /// </summary>
        public bool CanConsumeAdvice(string key)
        {
            key = DBKey.FJ_Advice + key;
            bool consumed = DB.GetPref<bool>(key, false);
            return !consumed;
        }

        /// <summary>
        /// Returns true only the first time a key is consumed, across sessions, because the flag is
        /// saved in prefs.
        /// </summary>
        public bool ConsumeAdvice(string key)
        {
            key = DBKey.FJ_Advice + key;
            bool consumed = DB.GetPref<bool>(key, false);
            if (!consumed)
            {
                DB.SetPref<bool>(key, true);
                return true;
            }

            return false;
        }

        public string GetAdviceText(string key)
        {
            // Throws if the key is missing from the advice table. GetNumberedKey returns only keys
            // that exist, but its empty result must not be passed here.
            return SingletonKTBehavior<FJVO>.instance._advice[key];
        }

        /// <summary>
        /// Latches once the frog is more than 70% of the way to the boss. From then on
        /// CanShowJumpPath returns false and AutoFailed starts checking _rewardFailX.
        /// </summary>
        public bool ConsumeReachedBoss(float percentClose)
        {
            if (percentClose > .7f && !_reachedBoss)
            {
                _reachedBoss = true;
                return true;
            }
            return false;
        }

        public void SetWindTarget()
        {
            // Samples the wind curve at a random point in [-1, 1]. UpdateModel then eases
            // _currentWind toward this value instead of jumping to it.
            _windTarget = _windSeverity.Evaluate(UnityEngine.Random.value * 2 - 1);
        }

        public void PreventFrogFromLeavingIsland(float delay)
        {
            // Killing the tagged routine first means a new call restarts the timer rather than
            // stacking a second one.
            Timing.KillCoroutines("LeaveIslandRoutine");
            Timing.RunCoroutine(LeaveIslandRoutine(delay), "LeaveIslandRoutine");
        }

        /// <summary>
        /// Input stays blocked for the whole delay because UpdateModel only calls UpdateInput while
        /// _canLeaveIsland is true.
        /// </summary>
        IEnumerator<float> LeaveIslandRoutine(float delay)
        {
            _canLeaveIsland = false;
            yield return Timing.WaitForSeconds(delay);
            _canLeaveIsland = true;
        }

        /// <summary>
        /// "happy" blocks leaving for 1.5 seconds and "throw" for 3 seconds. Any other animation
        /// name leaves input as it is.
        /// </summary>
        public void OnGirlFrogAnimation(string name)
        {
            float delay = 0;
            if (name == "happy")
                delay = 1.5f;
            else if (name == "throw")
                delay = 3f;

            if(delay > 0)
                PreventFrogFromLeavingIsland(delay);
        }

        /// <summary>
        /// Also records beh as the previous platform, so a second call with the same platform
        /// returns false.
        /// </summary>
        public bool IsNewPlatform(PlatformBehavior beh)
        {
            bool isNew = beh != _previousPlatform;
            
            _previousPlatform = beh;
            
            return isNew;
        }

        public void OnFinishedLevel(bool won)
        {
            _isFinishingMission = true;
            _allowInput = false;
            _wonLevel = won;
        }

        /// <summary>
        /// True once only. Later calls return false until the model is recreated.
        /// </summary>
        public bool ConsumeInputChangeOnFollowFrog()
        {
            if (_consumeFirstInputForCamera)
            {
                _consumeFirstInputForCamera = false;
                return true;
            }
            return false;
        }

        /// <summary>
        /// True only for the top multiplier, which is 3.
        /// </summary>
        public bool ShouldSparkleMultiplier(int multiplier)
        {
            int bestLevel = _multiplierAmounts[_multiplierAmounts.Length-1];
            return multiplier == bestLevel;
        }

        /// <summary>
        /// Thresholds are checked in ascending order and the last one met wins. A power of 0.3
        /// meets none, leaves index 0 and returns 1. A power of 0.7 returns 2, and 0.99 or more
        /// returns 3. The STARTING check comes first, so it returns 0 even on missions without
        /// multipliers.
        /// </summary>
        public int GetCurrentMultiplier()
        {
            float power = SingletonKTBehavior<FrogSwipeInput>.instance.GetJumpPower();
            int multAmount = 0;
            if (SingletonKTBehavior<FrogBehavior>.instance._locationState == FrogLocationState.STARTING)
            {
                return 0;
            }
            if (!_currentMission._pointMultipliers)
            {
                return 1;
            }
            for (int i = 0; i < _multiplierPowerRequired.Length; i++)
            {
                if (power >= _multiplierPowerRequired[i])
                {
                    multAmount = i;
                }
            }
            return _multiplierAmounts[multAmount];
        }

        public bool CanShowArrow()
        {
            return (SingletonKTBehavior<FrogBehavior>.instance._locationState == FrogLocationState.PLATFORM ||
                        SingletonKTBehavior<FrogBehavior>.instance._locationState == FrogLocationState.STARTING) &&
                    SingletonKTBehavior<FrogSwipeInput>.instance.GetIsDragging();
        }

        public bool CanMultiplyScore()
        {
            return (SingletonKTBehavior<FrogBehavior>.instance._locationState == FrogLocationState.PLATFORM);
        }

        public bool ConsumeLongJump()
        {
            if (_longJumpActivated)
            {
                _longJumpActivated = false;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only applies after the boss zone is reached. From then on, any x past the reward's right
        /// edge, as set by SetLastRewardX, counts as a fail.
        /// </summary>
        public bool AutoFailed(Vector3 pos)
        {
            if (_reachedBoss)
            {
                return pos.x > SingletonKTBehavior<FJGameModel>.instance._rewardFailX;
            }
            return false;
        }

        /// <summary>
        /// Finds the nearest platform ahead of the frog. The first platform found ahead is taken
        /// whatever its sunken state. After that, a platform replaces it only if it is closer and
        /// not sunken.
        /// </summary>
        public PlatformBehavior GetNextPlatformBehavior(Vector3 frogPos)
        {
            PlatformBehavior closestPlatform = null;
            foreach (GameObject go in _builtObjects)
            {
                PlatformBehavior p = go.GetComponent<PlatformBehavior>();
                if (p != null)
                {
                    if (p.transform.position.x > frogPos.x)
                    {
                        // check to see if it's closeish to the other one
                        bool isCloser = false;
                        if (closestPlatform != null)
                        {
                            isCloser = p.transform.position.x < closestPlatform.transform.position.x;
                        }
                        bool isUp = p._isSunken == false;
                        if ((isCloser && isUp) || closestPlatform == null)
                        {
                            closestPlatform = p;
                        }
                    }
                }
            }
            return closestPlatform;
        }

        public Vector2 GetNextPlatformJump(Vector2 currJump, Vector3 frogPos)
        {
            PlatformBehavior closestPlatform = GetNextPlatformBehavior(frogPos);
            if (closestPlatform == null)
            {
                print("No closest platform found.");
                return currJump;
            }

            // Remembers which platform the jump aims at. OnLandedOnPlatform compares names against
            // this to set _comingBackFromSwimming.
            _recoveryPlatformName = closestPlatform.name;

            // The x component is 35% of the distance. A platform 4 units ahead gives (1.4, 1).
            return new Vector2((closestPlatform.transform.position - frogPos).x * .35f, 1);
        }

        /// <summary>
        /// Needs rewardObj to have at least one child, because the rightmost child is read after
        /// the loop. That child's sprite right edge, or its position when it has no SpriteRenderer,
        /// plus 0.1 becomes the fail line.
        /// </summary>
        public void SetLastRewardX(GameObject rewardObj)
        {
            _isRewardThere = true;
            Transform closest = null;
            foreach (Transform t in rewardObj.transform)
            {
                if (closest == null || t.position.x > closest.position.x)
                {
                    closest = t;
                }

                if (t.name == "FloatingReward")
                {
                    _winZonePosition = t.transform.position;
                }
            }

            _rewardFailX = closest.position.x;
            if (closest.GetComponent<SpriteRenderer>())
            {
                _rewardFailX = closest.GetComponent<SpriteRenderer>().bounds.max.x;
            }

            _rewardFailX += 0.1f;
        }

        /// <summary>
        /// Adds the sine offset to the curve value, clamps to [0,1] and inverts it before
        /// interpolating. Curve 0.6 plus offset 0.1 gives 0.7, which becomes 0.3. So the harder it
        /// gets, the nearer the value is to the range's first bound, for example fewer easy or
        /// stationary platforms.
        /// </summary>
        float GetDifficultyFromRange(float travelled, float sinOffset, MinMax range)
        {
            float percentHard = _difficulty.Evaluate(travelled / _difficultyCurveDistance);
            percentHard += sinOffset;
            percentHard = 1 - Mathf.Clamp01(percentHard);
            return range.GetLerped(percentHard);
        }

        public void FrogJumped(Vector2 jump)
        {
            
            // While this is set, UpdateModel passes false to every platform instead of comparing
            // the frog's height.
            _forcePlatformsOffForFrogJump = true;
        }

        /// <summary>
        /// Travelled distance is measured from the last recovery point and capped at 20, so
        /// difficulty restarts after each recovery. The sine term uses real time with a period of
        /// about 31.4 seconds, so the chances drift even when the frog stands still.
        /// </summary>
        public void UpdateDifficultyBasedOnDistance()
        {
            float travelled = SingletonKTBehavior<FJVO>.instance._frog.transform.position.x - _lastRecoveryPoint;
            if (travelled > _difficultyCurveDistance)
                travelled = _difficultyCurveDistance;

            float sinOffset = Mathf.Sin(Time.realtimeSinceStartup / _sinOffsetTime) * _percentSinCanAffectDifficulty;

            _chanceOfFly = GetDifficultyFromRange(travelled, sinOffset, _flyChanceRange);
            _easyPlatformChance = GetDifficultyFromRange(travelled, sinOffset, _easyPlatformRange);
            _stationaryPlatformChance = GetDifficultyFromRange(travelled, sinOffset, _stationaryPlatformRange);
            _platformTravelTime = GetDifficultyFromRange(travelled, sinOffset, _platformTravelRange);
            _chanceOfLongJump = GetDifficultyFromRange(travelled, sinOffset, _longJumpChanceRange);

        }

        public void OnEatFly(FlyBehavior fly, int points)
        {
            AddPoints(points);
            // The fly is removed from _builtObjects here so UpdateModel and
            // GetNextPlatformBehavior stop seeing it.
            _builtObjects.Remove(fly.gameObject);
        }

        /// <summary>
        /// The best-score check runs before the reset and needs more than 2 points, so a run of 1
        /// or 2 points never counts. Setting the recovery point also restarts the distance-based
        /// difficulty.
        /// </summary>
        public bool OnFrogRecover()
        {
            _lastRecoveryPoint = SingletonKTBehavior<FJVO>.instance._frog.transform.position.x;
            bool hadBestScore = (_bestScore == _currentScore) && _currentScore > 2;
            _currentScore = 0;
            return hadBestScore;
        }

        public bool HasBestScore()
        {
            return _currentScore == _bestScore;
        }

        /// <summary>
        /// The goal checks run on every call while the score is at or above the thresholds, and
        /// only one goal per call. From 50 points on, only the 50-point goal is consumed, not the
        /// 20-point one.
        /// </summary>
        void AddPoints(int points)
        {
            _currentScore += points;

            if (_currentScore >= 50) { SingletonMonoBehavior<Goals>.instance.Consume(DBKey.GOAL_FJ_50_POINTS, 1); }
            else if (_currentScore >= 20) { SingletonMonoBehavior<Goals>.instance.Consume(DBKey.GOAL_FJ_20_POINTS, 1); }

            if (_currentScore > _bestScore)
            {
                
                _bestScore = _currentScore;
                // Writes the pref only when the stored best is lower, so a lower in-memory best
                // never overwrites a higher saved one.
                if (DB.GetPref<int>(DBKey.FJ_BestScore, 0) < _bestScore)
                {
                    DB.SetPref<int>(DBKey.FJ_BestScore, _bestScore);
                }
            }

            // The flag makes OnReadyForReward fire only once, even though later points keep
            // meeting the goal.
            if (_currentScore >= _currentMission._scoreGoal && !_finishedMissionThisTime)
            {
                _finishedMissionThisTime = true;
                SingletonKTBehavior<FJGameController>.instance.OnReadyForReward();
            }
        }

        public void OnLandedOnPlatform(int points, string name)
        {
            // Three points is the top multiplier value, as GetCurrentMultiplier returns it.
            if (points == 3)
            {
                SingletonMonoBehavior<Goals>.instance.Consume(DBKey.GOAL_FJ_MULT_3_JUMP, 1);
            }

            // Matched by name only, so this is true whenever the landing platform has the name
            // saved by the last GetNextPlatformJump.
            _comingBackFromSwimming = name == _recoveryPlatformName;

            AddPoints(points);
        }

        public void FellOffSinkingPlatform()
        {
            _comingBackFromSwimming = false;
        }


        /// <summary>
        /// Levels without sinking platforms and the first platform are always easy. Otherwise the
        /// platform is easy with the current _easyPlatformChance.
        /// </summary>
        public bool IsEasyPlatform()
        {
            if (!_currentMission._sinkingPlatforms)
                return true;

            if (_isFirstPlatform)
                return true;

            if (UnityEngine.Random.value < _easyPlatformChance)
                return true;

            return false;
        }

        /// <summary>
        /// Only raises the flag, and never twice; ConsumeLongJump clears it.
        /// </summary>
        public void TryLongJump()
        {
            if (_isFirstPlatform || _longJumpActivated)
                return;

            if (UnityEngine.Random.value < _chanceOfLongJump)
                _longJumpActivated = true;
        }

        public bool IsMovingPlatform()
        {
            if (_isFirstPlatform || !_currentMission._movingPlatforms)
                return false;

            // The chance is the probability of staying still. With _stationaryPlatformChance 0.3,
            // about 70% of platforms move.
            return UnityEngine.Random.value > _stationaryPlatformChance;
        }

        public bool IsFlyPlatform()
        {
            if (!_currentMission._flies)
                return false;

            if (_isFirstPlatform)
                return false;

            return UnityEngine.Random.value < _chanceOfFly;
        }

        public float GetPlatformTravelTime()
        {
            return _platformTravelTime;
        }

        /// <summary>
        /// Call once per update after Init. It drops destroyed entries first, so the loops below
        /// don't touch destroyed objects, and ends by refreshing the spawn chances.
        /// </summary>
        public void UpdateModel()
        {
            _builtObjects = _builtObjects.Where(item => item != null).ToList();
            _shiverables = _shiverables.Where(item => item != null).ToList();

            // Closes 5% of the gap on each call: from 0 toward 1 it goes 0.05, then 0.0975, and so
            // on.
            _currentWind = Mathf.Lerp(_currentWind, _windTarget, _windLerpAmount);

            if (_canLeaveIsland)
                SingletonKTBehavior<FrogSwipeInput>.instance.UpdateInput();

            float frogY = SingletonKTBehavior<FJVO>.instance._frog.GetComponent<BoxCollider2D>().bounds.min.y;
            // True when the frog's vertical velocity is downward. The offset then subtracts one
            // frame's time from each platform's top edge, so a falling frog counts as above the
            // platform slightly sooner.
            bool isFlying = SingletonKTBehavior<FJVO>.instance._frog._body.velocity.y < 0;
            float offset = isFlying ? -1 * Time.deltaTime : 0;
            foreach (GameObject go in _builtObjects)
            {
                PlatformBehavior plat = go.GetComponent<PlatformBehavior>();
                WindySprite wind = go.GetComponent<WindySprite>();

                if (plat != null)
                {
                    bool forceSunken = false;
                    if (_forcePlatformsOffForFrogJump)
                    {
                        forceSunken = false;
                    }
                    else forceSunken = (frogY > plat._collider.bounds.max.y + offset);
                    plat.UpdateForFrogPosition(forceSunken);
                }

                if (wind != null)
                    wind.UpdateForWind(_currentWind);

            }

            foreach (BuiltObjectMover mover in _movers)
            {
                if (mover != null)
                    mover.UpdateMover();
            }

            foreach (BuiltObjectMover cloud in _clouds)
            {
                // Clouds follow the wind target directly, not the eased _currentWind, so they
                // react before the wind sprites do.
                cloud._forceMoveSpeedMult = _windTarget;
            }

            UpdateDifficultyBasedOnDistance();
        }

        /// <summary>
        /// Walks the list backward so removing entries doesn't skip any. Objects are destroyed once
        /// their x is left of the camera's left edge by a further half-width: with a view from x 5
        /// to 15, the cutoff is 0.
        /// </summary>
        public void CleanBuiltObjects()
        {

            Bounds camBounds = CameraUtils.OrthographicBounds(SingletonKTBehavior<FJVO>.instance._mainCamera);

            float camBoundsX = camBounds.min.x - camBounds.extents.x;
            for (int i = _builtObjects.Count - 1; i >= 0; i--)
            {
                GameObject go = _builtObjects[i];
                if (go == null)
                {
                    _builtObjects.RemoveAt(i);
                    continue;
                }


                Transform t = go.transform;
                if (t.position.x < camBoundsX)
                {
                    _builtObjects.Remove(t.gameObject);
                    UnityEngine.Object.Destroy(t.gameObject);
                }
            }

            _movers = _movers.Where(item => item != null).ToList();
        }

        /// <summary>
        /// The list must not be empty. Random.Range with integer bounds excludes the upper bound,
        /// so Range(0,0) gives 0 and indexing it throws.
        /// </summary>
        public Transform GetRandomShiverable()
        {
            return _shiverables[UnityEngine.Random.Range(0, _shiverables.Count)];
        }

        public void NewShiverable(Transform t)
        {
            _shiverables.Add(t);
        }

        /// <summary>
        /// Advances the threshold by one increment per true result, not up to x. With the threshold
        /// at 15 and x at 40, the first call returns true and moves it to 25, and the next call at
        /// 40 returns true again.
        /// </summary>
        public bool CanPlaceUnusualObj(float x)
        {
            if (x > _lastUnusualX)
            {
                _lastUnusualX += _unusualXIncrement;
                return true;
            }
            return false;
        }

        public bool CanPlaceUnusualSkyObj(float x)
        {
            if (x > _lastUnusualSkyX)
            {
                _lastUnusualSkyX += _unusualSkyXIncrement;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Platform spawn queries made before this call still treat the platform as the first one.
        /// </summary>
        public void MadePlatform(GameObject plat)
        {
            _isFirstPlatform = false;
        }

        public MissionResult GetLastMissionResult()
        {
            return _lastMissionResult;
        }




    }
}
