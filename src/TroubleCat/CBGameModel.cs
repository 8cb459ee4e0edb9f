/*
 * Holds the running state of a cat battle: the level list, score, current fight phase, swipe input
 * phase and tutorial flags. Init loads the normal or hard level set, gathers the "s_" and "b_"
 * sprites, deals shuffled items to the levels and resets the score. NextLevel advances to the next
 * level and initializes it. During a level, StartAttackPhase and StartHidePhase alternate, and the
 * input phase moves NONE → READY (StartAttack/StartHide) → SWIPING (StartSwipe) → FINISHED
 * (OnFinishSwipe). UpdateFightDataOnFinishSwipe applies each swipe, GetBattleResult decides the
 * outcome and Finishlevel banks the time bonus. Swipe geometry and progress live in the
 * CatSwipeInput singleton.
 */
using System.Collections.Generic;
using UnityEngine;
using TroubleCat;
using DG.Tweening;
using System.Linq;
using System;
using UnityEngine.Serialization;
using Random = System.Random;

namespace TroubleCat
{
    public class CBGameModel : SingletonKTBehavior<CBGameModel>
    {
        /// <summary>
        /// Starts at -1 to mean no level has begun; NextLevel increments before indexing, so its
        /// first call loads index 0.
        /// </summary>
        public int _levelCount = -1;
        public bool _useDebugLevel;
        public bool _tutorialActive;
        [HideInInspector] 
        public bool _isPausedForTutorial;

        [HideInInspector] 
        public bool _consumeLogTutorial;
        [HideInInspector] 
        public TargetCollection _currentTargets;

        public CatBattleLevel _currentLevel;

        public string _statusString;
        [HideInInspector]
        public FightPhase _currentPhase;
        [HideInInspector]
        public SwipeReason _currentSwipeReason;
        [HideInInspector]
        public SwipeInputPhase _inputPhase;
        [HideInInspector]
        public int _currentGameScore;
        [HideInInspector]
        public int _previousLevelGameScore;
        [HideInInspector]
        public int _lastTimeBonus;
        private SpriteHolder _spriteHolder;
        private Sprite[] _smallSprites;
        private Sprite[] _bigSprites;
        private Transform _thingLayer;

        public Sprite _bigBoss, _littleBoss;
        public Transform _bossBackgroundObj;
        public UIPopupSeries _tutorial;



        //the player has hit on Attack before
        public bool _hitAttackYet;

        public bool _hitHideYet;

        //The player has finished an attack swipe
        public bool _finishedAttackYet;


        /// <summary>
        /// Cleared by StartHidePhase and set by FinishedSwipe whenever it is polled under the HIDE
        /// reason.
        /// </summary>
        public bool _hidThisHidePhase;


        //tutorial sequence
        public bool _firstTelegraphDone;
        public bool _hardMode;
        [FormerlySerializedAs("_wasHitThisRound")]
        public bool _wasHitThisLevel;

        [FormerlySerializedAs("_normalHitThisRound")]
        public bool _normalHitThisLevel;
        /// <summary>
        /// Keyed by popup transform name and filled only when the tutorial is active, so lookups
        /// rely on CanShowTutorialPopup checking _tutorialActive first.
        /// </summary>
        public Dictionary<string, bool> _tutorialFlags;
        /// <summary>
        /// Holds the same array reference as the CBVO level list, so the writes in GetAllTargets
        /// land in that list too.
        /// </summary>
        private CatBattleLevel[] _levelSet;

        public void Init(bool isTutorial, bool isHard)
        {
            // CBVO must be initialized before its level arrays are read on the next lines.
            SingletonKTBehavior<CBVO>.instance.Init();
            _hardMode = isHard;
            _levelSet = _hardMode ? SingletonKTBehavior<CBVO>.instance._hardLevels : SingletonKTBehavior<CBVO>.instance._levels;
            
       
            _tutorialActive = isTutorial;
            _thingLayer = GameObject.Find("CatBattleThingLayer").transform;
            _spriteHolder = GameObject.Find("VO").GetComponent<SpriteHolder>();
            _smallSprites = _spriteHolder.GetSpritesWithPattern("s_");
            _bigSprites = _spriteHolder.GetSpritesWithPattern("b_");

            // Sorting both arrays by name lets one index pick a matching small/big pair in
            // FillLevel, provided the two sets are named in the same order.
            _smallSprites = _smallSprites.OrderBy(x => x.name).ToArray();
            _bigSprites = _bigSprites.OrderBy(x => x.name).ToArray();
            // Sprites must be loaded before this call, since the shuffled item indices are built
            // from _smallSprites.
            _currentTargets = GetAllTargets();
            Reset();
            _inputPhase = SwipeInputPhase.NONE;
            
            SingletonKTBehavior<CatSwipeInput>.instance.Init();

            _tutorialFlags = new();

            if (_tutorialActive)
            {
                _consumeLogTutorial = DB.ConsumePref(DBKey.TC_LogTutorial);

                foreach (UIPopup p in _tutorial._allPopups)
                {
                    // Dictionary.Add throws if two popups share a transform name.
                    _tutorialFlags.Add(p._transform.name, false);
                }
                
            }
        

        }

        /// <summary>
        /// Clears the attack popups' flags and resets them in the view so they can show again; with
        /// _hitAttackYet false, TUTORIAL_ATTACK cannot be finished until StartAttack runs again.
        /// </summary>
        public void ResetAttackTutorial()
        {
         _hitAttackYet = false;
         _tutorialFlags["TUTORIAL_SWIPEBAD"] = false;
         _tutorialFlags["TUTORIAL_ATTACK"] = false;
         _tutorialFlags["TUTORIAL_SWIPE"] = false;
         SingletonKTBehavior<CBGameView>.instance._tutorialSeries.ResetPopup("TUTORIAL_ATTACK");
         SingletonKTBehavior<CBGameView>.instance._tutorialSeries.ResetPopup("TUTORIAL_SWIPE");
         SingletonKTBehavior<CBGameView>.instance._tutorialSeries.ResetPopup("TUTORIAL_SWIPEBAD");


        }

        /// <summary>
        /// Builds a 1-based title: level 0 with sprite "s_cup" gives the TC_LEVEL_TEXT text, then
        /// "1: ", then the TC_ITEM_CUP translation.
        /// </summary>
        public string GetLevelText(int level)
        {
            string itemStr = "???";
            string spriteStr = _levelSet[level]._targetItemSmallSprite.name;
            string[] split = spriteStr.Split('_');
            // A name without exactly one underscore keeps the "???" placeholder.
            if (split.Length == 2)
            {
                string locStr = "TC_ITEM_" + split[1].ToUpper();
                itemStr = Translation.instance.Get(locStr);
            }

            string str = Translation.instance.Get("TC_LEVEL_TEXT") + (level + 1) + ": " +itemStr;
            return str;
        }


        
        /// <summary>
        /// When the tutorial is active, name must be one of the keys added in Init, or the indexer
        /// throws.
        /// </summary>
        public bool CanShowTutorialPopup(string name)
        {
           if (_tutorialActive && !_tutorialFlags[name])
           {
               return true;
           }

           return false;
        }

        /// <summary>
        /// Maps lost cat health to a 1–4 anger level when angry. At full health, t=0 gives 1; at
        /// 0.5, Lerp gives 2.5, which Mathf.RoundToInt rounds to 2; at 0 or below, it is clamped to
        /// 4.
        /// </summary>
        public int GetWomanAngerLevel(bool isAngry)
        {
            if (!isAngry)
            {
                return 0;
            }

            float factor = GetCatHealthPercent();
            int m = Mathf.RoundToInt(Mathf.Lerp(1, 4, 1 - factor));
            return m;
            
            
            
        }


        /// <summary>
        /// Shared by all instances and replaced in Reset; used to pick the random motion curves.
        /// </summary>
        static Random rnd = new();

        /// <summary>
        /// Level i takes the i-th entry of the shuffled indices, so non-boss levels get distinct
        /// items as long as i stays below the sprite count. The background is a child of the thing
        /// layer named after the small sprite, and it is null when no child matches.
        /// </summary>
        public CatBattleLevel FillLevel(int[] itemNdxes, CatBattleLevel l, int i)
        {
            l._targetItemBigSprite = _bigSprites[itemNdxes[i]];
            l._targetItemSmallSprite = _smallSprites[itemNdxes[i]];
            l._backgroundTransform = _thingLayer.Find(l._targetItemSmallSprite.name);
            return l;
        }

        public CatBattleLevel FillBossLevel(CatBattleLevel l)
        {
            l._targetItemBigSprite = _bigBoss;
            l._targetItemSmallSprite = _littleBoss;
            l._backgroundTransform = _bossBackgroundObj;
            return l;
        }

        /// <summary>
        /// Builds the identity list 0..n-1, shuffles it, then deals one item per level. Boss levels
        /// still consume their own index slot, so that item goes unused.
        /// </summary>
        public TargetCollection GetAllTargets()
        {
            int[] itemNdxes = new int[_smallSprites.Length];
            for (int i = 0; i < _smallSprites.Length; i++)
            {
                itemNdxes[i] = (i);
            }

            itemNdxes = CollectionUtils.Shuffle(itemNdxes);

           
                
            
            for (int i = 0; i < _levelSet.Length; i++)
            {
                CatBattleLevel level = _levelSet[i];
                if (level._isBossLevel)
                {
                    level = FillBossLevel(level);
                }
                else
                {
                    level = FillLevel(itemNdxes, level, i);
                }

                // Levels record their own position so later code can find them without searching.
                level._levelNdx = i;
                // A missing background only logs a warning; the level stays in the set with a null
                // background.
                if (level._backgroundTransform == null)
                {
                    Debug.LogWarning("GETALLTARGETS: Couldn't find background game object w/ name " +
                                     level._targetItemSmallSprite.name);
                }

                // Written back so the filled level ends up in the array.
                _levelSet[i] = level;
            }

            return new TargetCollection();
        }


        public CatBattleLevel[] GetAllLevels()
        {
            return _levelSet;
        }

        public int GetGameScore()
        {
            return _currentGameScore;
        }


        public int GetPreviousLevelScore()
        {
            return _previousLevelGameScore;
        }

        public int GetLevelTimeBonus()
        {
            return _lastTimeBonus;
        }

        public float GetTargetHealthPercent()
        {
            // The float casts avoid integer division; 30 of 120 hit points gives 0.25 rather than
            // 0.
            return (float)_currentLevel._target._hitPoints / (float)_currentLevel._target._maxHitPoints;
        }

        public void ReceiveSwipeInput()
        {
            Vector2 pos = CameraUtils.MouseClickToWorldPos(Input.mousePosition);
            SingletonKTBehavior<CatSwipeInput>.instance.ReceiveSwipeInput(pos);
        }

        /// <summary>
        /// Reuses the level's swipe reaction with the HIDE reason, passing the human attack's
        /// accuracy as the value and false as the last flag.
        /// </summary>
        public bool TryHitCat(HumanAttack atk)
        {
            bool didHit = _currentLevel.ReactToSwipe(SwipeReason.HIDE, atk._accuracy, false);
            return didHit;
            
        }

        public bool[] GetNodesReached()
        {
            return SingletonKTBehavior<CatSwipeInput>.instance._reachedNodes;
        }

        public float GetCatHealthPercent()
        {
            return (float)_currentLevel._cat._hitPoints / (float)_currentLevel._cat._maxHitPoints;
        }

        public bool CanTickPhase()
        {
            // A tick needs a running phase; this returns false between levels, after CleanUpLevel
            // or Reset, and during tutorial pauses.
            return _currentPhase != null && !_isPausedForTutorial;
        }

        public Vector2 GetScreenPercentPosition()
        {
            // Gives 0–1 on each axis while the pointer is on screen.
            Vector2 normPos = new Vector2(Input.mousePosition.x / Screen.width,
                Input.mousePosition.y / Screen.height);
            return normPos;
        }

        public AnimationCurve GetXCurve()
        {
            return _currentLevel._xCurves[rnd.Next(_currentLevel._xCurves.Length)];
        }

        public AnimationCurve GetYCurve()
        {
            return _currentLevel._yCurves[rnd.Next(_currentLevel._yCurves.Length)];
        }

        /// <summary>
        /// Returns null once past the last level, leaving _levelCount beyond the array.
        /// </summary>
        public CatBattleLevel NextLevel()
        {
            _levelCount++;
            
            if (_levelCount >= _levelSet.Length)
            {
                DBug.print("No more levels.");
                return null;
            }
            
      
           
                 
                if (_useDebugLevel)
                {
                    DBug.print("HERE COMES DEBUG LEVEL!");
                    // The debug level takes index 0, the first sprite pair in sorted name order.
                    _currentLevel = FillLevel(new int[1],SingletonKTBehavior<CBVO>.instance._debugLevel, 0);
                }
                else
                {
                    if (SingletonKTBehavior<CBAppController>.instance._gameState == GameState.QUICK_LAST_LEVEL)
                    {
                        
                        DBug.print("HERE COMES LAST LEVEL!");

                        // Jumping _levelCount to the last index also makes GetBattleResult report
                        // WON_GAME on a win.
                        _levelCount = _levelSet.Length - 1;
                        _currentLevel = _levelSet[_levelCount];
                    }
                    else
                    {
                        DBug.print ("HERE COMES LEVEL: " + _levelCount);
                        _currentLevel = _levelSet[_levelCount];
                    }

              
                }
          
            
            
            // The cheat edits the level's values in place before Init, so Init runs with the
            // boosted numbers.
            if (SingletonKTBehavior<CBAppController>.instance._superStrengthCat)
            {
                _currentLevel._cat._power *= 10;
                _currentLevel._human.power = 0;
                _currentLevel._human._dodgeRequired = 0.1f;
                _currentLevel._target._dodgePercent = 0.05f;
                _currentLevel._percentAccuracyForFullHit = 0.5f;
            }
            
         
            
            


                
            _currentLevel.Init(_hardMode);
            return _currentLevel;
        }

        /// <summary>
        /// Snapshots the score before adding the bonus so both can be shown. From 400 with a bonus
        /// of 150, previous is 400 and current is 550.
        /// </summary>
        public void Finishlevel()
        {
           
            _wasHitThisLevel = false;
            _normalHitThisLevel = false;
            _previousLevelGameScore = _currentGameScore;
            _lastTimeBonus = _currentLevel.GetTimeScore(_levelCount);
            _currentGameScore += _lastTimeBonus;
            ClearSwipe(); 
        }

        public void ClearSwipe()
        {
            SingletonKTBehavior<CatSwipeInput>.instance.ClearSwipe();
        }

        /// <summary>
        /// Cat defeat is checked first, so if both sides reach 0 together, the result is LOST.
        /// </summary>
        public LevelResult GetBattleResult()
        {
            
            
            if (_currentLevel._cat._hitPoints <= 0)
            {
                return LevelResult.LOST;
            }

            if (_currentLevel._target._hitPoints <= 0)
            {
                // Only a win on the last index of the set counts as WON_GAME.
                if (_levelCount < _levelSet.Length - 1)
                {
                    return LevelResult.WON;
                }
                
                return LevelResult.WON_GAME;
                
            }

            return LevelResult.IN_PROGRESS;
        }

        


        public void OnFinishSwipe()
        {
            _inputPhase = SwipeInputPhase.FINISHED;
        }

        public void KillDodge()
        {
            _currentLevel._cat.KillDodge();
        }

        /// <summary>
        /// Scores the finished swipe from CatSwipeInput's completion percentage and keeps it for
        /// IsSuperAttack. In HIDE, a dodge needs strictly more than _dodgeRequired, so 0.6 against
        /// 0.5 succeeds and 0.5 does not. In attack, the value is a full hit when it is at least
        /// _percentAccuracyForFullHit and counts as a hit when above _dodgePercent.
        /// </summary>
        public bool UpdateFightDataOnFinishSwipe()
        {
            bool didHit = false;
            _lastSwipePower = SingletonKTBehavior<CatSwipeInput>.instance.EvaluatePercentSwipeComplete();

            if (_currentSwipeReason == SwipeReason.HIDE)
            {
          
                _currentLevel.ReceiveCatDodge(_lastSwipePower); //for recovery tick
                didHit = _lastSwipePower > _currentLevel._human._dodgeRequired;

            }
            else
            {
                _currentLevel.ReactToSwipe(_currentSwipeReason, _lastSwipePower,
                    _lastSwipePower >= _currentLevel._percentAccuracyForFullHit);
                didHit = _lastSwipePower > _currentLevel._target._dodgePercent;

            }

            UpdateStatusString();
            // Cleared after scoring so the next swipe starts from empty input.
            ClearSwipe();
            return didHit;

        }

        public void UpdateStatusString()
        {
            _statusString = "C: " + _currentLevel._cat._hitPoints + ", T: " + _currentLevel._target._hitPoints;
        }

        public void OnLevelStart()
        {
            if (_tutorialActive)
            {
                
            }
        }

        /// <summary>
        /// Unlike Reset, this keeps the score and level index, so the run continues to the next
        /// level.
        /// </summary>
        public void CleanUpLevel()
        {
            _statusString = string.Empty;
            _currentPhase = null;
            _currentSwipeReason = SwipeReason.ATTACK;
            _inputPhase = SwipeInputPhase.NONE;
            ClearSwipe();
        }


        /// <summary>
        /// True for a continued hold while SWIPING or a new tap while READY. Either one is refused
        /// when the pointer is too far from the first swipe node.
        /// </summary>
        public bool CanSwipe()
        {
            bool ret = false;
          
          
            bool mouseHeldDown = Input.GetMouseButton(0) && _inputPhase == SwipeInputPhase.SWIPING;
            bool tappedScreen = Routines.TapScreen() && _inputPhase == SwipeInputPhase.READY;
            
            Vector2 pos = CameraUtils.MouseClickToWorldPos(Input.mousePosition);
            if (SingletonKTBehavior<CatSwipeInput>.instance.TooFarFromFirstNode(pos))
            {
                return ret;
            }
            
            if (mouseHeldDown || tappedScreen)
            {
                ret = true;
            }

            return ret;
        }

        public bool IsSuperAttack()
        {
            return _lastSwipePower >=  _currentLevel._percentAccuracyForFullHit;
        }
        public bool IsFighting()
        {
            return GetBattleResult() == LevelResult.IN_PROGRESS;
        }

        /// <summary>
        /// Hands condition/key pairs, in this order, to GoalChecklist and returns what
        /// GetFirstUnaccomplished yields, possibly null. The heart goal holds at or below 0.40; for
        /// example, 2 of 5 hit points gives exactly 0.4.
        /// </summary>
        public DBKey? GetFinishedLevelGoal()
        {
            GoalChecklist goals;
            List<object[]> conds = new List<object[]>();
            conds.Add(new object[]{GetCatHealthPercent() <= 0.40f, DBKey.GOAL_TC_FINISH_LEVEL_ONE_HEART});
            conds.Add(new object[]{_levelCount == 0, DBKey.GOAL_TC_WIN_FIRST_ROUND});
            conds.Add(new object[]{_normalHitThisLevel == false, DBKey.GOAL_TC_ONLY_SUPER_HITS});
            conds.Add(new object[]{_wasHitThisLevel == false, DBKey.GOAL_TC_NOT_HIT_IN_LEVEL});
            conds.Add(new object[]{GetGameScore() > 600, DBKey.GOAL_TC_600_POINTS});
            goals = new (conds);
            DBKey? k = goals.GetFirstUnaccomplished();
            return k;

        }

       


        /// <summary>
        /// Sets _hidThisHidePhase on every call under the HIDE reason, before checking for a
        /// release. It returns true only on the frame the button comes up mid-swipe.
        /// </summary>
        public bool FinishedSwipe()
        {
            if (_currentSwipeReason == SwipeReason.HIDE)
            {
                _hidThisHidePhase = true;
            }

          return Input.GetMouseButtonUp(0) && _inputPhase == SwipeInputPhase.SWIPING;
        }

        public void StartSwipe()
        {
            _inputPhase = SwipeInputPhase.SWIPING;
        }

       

        /// <summary>
        /// Replaces any running phase; input waits in NONE until StartAttack moves it to READY.
        /// </summary>
        public void StartAttackPhase(float length)
        {
            _inputPhase = SwipeInputPhase.NONE; 
            ClearSwipe();
            _currentPhase = new FightPhase("attack", length);
            _currentSwipeReason = SwipeReason.ATTACK;
        }

        /// <summary>
        /// Returns false to keep the attack or hide popup open until the player has started that
        /// action. Otherwise it resumes the phase paused for the popup and lifts the pause.
        /// </summary>
        public bool TryFinishingTutorialPopup(string name, int ndx)
        {
            if (name == "TUTORIAL_ATTACK")
            {
                if (!_hitAttackYet)
                {
                    return false;
                }
            }
            if (name == "TUTORIAL_HIDEPHASE") //if player hasn't dodged yet, let them heckin
            {
                if (!_hitHideYet)
                {
                    return false;
                }
            }
            if(_currentPhase != null)
            { 
                _currentPhase.Resume();
            }
            _isPausedForTutorial = false;
            return true;
        }

        public void StartHidePhase(float length)
        {
            _hidThisHidePhase = false;
            _inputPhase = SwipeInputPhase.NONE;
            ClearSwipe();
            _currentPhase = new FightPhase("hide", length);
            _currentSwipeReason = SwipeReason.HIDE;
        }

        /// <summary>
        /// Starts a fresh run: the score is zeroed and _levelCount goes back to -1, so the next
        /// NextLevel loads index 0.
        /// </summary>
        public void Reset()
        {
            _previousLevelGameScore = 0;
            _currentGameScore = 0;
            _lastTimeBonus = 0;
            _levelCount = -1;
            _statusString = string.Empty;

            _currentPhase = null;
            _currentSwipeReason = SwipeReason.ATTACK;
            _inputPhase = SwipeInputPhase.NONE;
            rnd = new Random();
            ClearSwipe();
        }

        /// <summary>
        /// Shrinks the swipe area to 0.65 only for the first level on an iPad in landscape.
        /// </summary>
        float GetAreaScale()
        {
            if (_levelCount == 0 && DeviceDetector.GetInfo(false)._type == DeviceType.APPLE_IPAD_LANDSCAPE)
            {
                return 0.65f;
            }

            return 1;
        }
        /// <summary>
        /// Marks the hide action as used for the tutorial, arms input in READY and returns the
        /// swipe node positions from CatSwipeInput.
        /// </summary>
        public Vector2[] StartHide()
        {
            _hitHideYet = true;
            SingletonKTBehavior<CBGameModel>.instance._currentSwipeReason = SwipeReason.HIDE;
            _inputPhase = SwipeInputPhase.READY;
            return SingletonKTBehavior<CatSwipeInput>.instance.GenerateSwipe(
                SwipeReason.HIDE, GetAreaScale());
        }

        public Vector2[] StartAttack()
        {
            _hitAttackYet = true;
            SingletonKTBehavior<CBGameModel>.instance._currentSwipeReason = SwipeReason.ATTACK;
            _inputPhase = SwipeInputPhase.READY;
            return SingletonKTBehavior<CatSwipeInput>.instance.GenerateSwipe(
                SwipeReason.ATTACK, GetAreaScale());
        }

        
        
        /// <summary>
        /// Set in UpdateFightDataOnFinishSwipe and read by IsSuperAttack, so that call must come
        /// first.
        /// </summary>
        [HideInInspector]
        public float _lastSwipePower;
        
    }
}
