/*
 * Drives the cartridge-cleaning minigames in the living room console: it deals minigame types and
 * insert sounds from decks, scores dust motes hit by the cartridge reticle, and turns the share of
 * motes destroyed into a list of insert animations. Init must run first, since it finds the
 * EventSystem, fills the decks and picks the microphone. A blow-the-mic round runs from
 * OnStartMicrophoneGame to OnFinishMicrophoneGame. A tagged coroutine feeds loudness into two
 * averaging filters, which CanHitMotes reads each frame. Mote scoring needs PrepareForMoteScoring
 * before GetMotesDestroyed, because that call stores the starting count used as the divisor.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;
using UnityEngine.EventSystems;
using MEC;

namespace LivingRoom
{
    public class ConsoleModel : SingletonKTBehavior<ConsoleModel>
    {

        /// <summary>
        /// Coroutine tag made in Init; OnFinishMicrophoneGame kills the loudness coroutine through
        /// it.
        /// </summary>
        private string _loudCheckTag;
        public GameCartridge _chosenCart;
        public string _microphoneToUse = string.Empty;
        public bool _useMicrophone;
        public AverageFilter _averageLoudness;
        public AverageFilter _averageInput;
        public BlowMicInput _currentInput;

        /// <summary>
        /// Angle window, in degrees, that GetMinigameAngleAccuracy treats as the largest useful
        /// error.
        /// </summary>
        private float _oscillationAngle = 80f;
        /// <summary>
        /// Per-axis position window for GetMinigamePositionAccuracy; only x and z are read there.
        /// </summary>
        private Vector3 _minigamePositionRange = new Vector3(0.15f, 0f, 0.08f);
        private Deck<ConsoleMinigameType> _minigameDeck;
        public bool _spedUpLoadingAlready;
        /// <summary>
        /// Mote count at the start of scoring; stays 0 until PrepareForMoteScoring is called.
        /// </summary>
        private int _maxMotes = 0;
        public Deck<string> _badInsertSoundNames;
        public Deck<string> _perfectInsertSoundNames;

        private EventSystem _eventSystem;

        public float GetOscillationAngle()
        {
            return _oscillationAngle;
        }

        public Vector3 GetPositionRange()
        {
            return _minigamePositionRange;
        }

        public void Init()
        {
            _eventSystem = GameObject.Find("EventSystem").GetComponent<EventSystem>();

            _badInsertSoundNames = new Deck<string>();
            _badInsertSoundNames.Init(new string[]{
                "angryCat",
                "badShake",
                "badzap",
                "badzap_2",
                "comboLoss",
                "crash",
                "fart",
                "klaxon",
                "squeak",
                "vcr_bad",
                "brokenGlass"
            } );

            _perfectInsertSoundNames = new Deck<string>();
            _perfectInsertSoundNames.Init(new string[]{
                "Hat-Fanfare",
                "Hat-Guzheng",
                "Hat-Nautical",
                "Hat-Whip"
            } );



            _loudCheckTag = Routines.GetTag( this, "loud" );

            // NONE is added once and each of the other three types twice, so the deck holds seven
            // entries.
            List<ConsoleMinigameType> types = new List<ConsoleMinigameType>();
            types.Add( ConsoleMinigameType.NONE );

            types.Add( ConsoleMinigameType.ANGLE_AIM );
            types.Add( ConsoleMinigameType.POSITION_AIM );
            types.Add( ConsoleMinigameType.BLOW_MIC );

            types.Add( ConsoleMinigameType.ANGLE_AIM );
            types.Add( ConsoleMinigameType.POSITION_AIM );
            types.Add( ConsoleMinigameType.BLOW_MIC );

            var devices = Microphone.devices;
            if( devices.Length > 0 )
            {
                // Use first one always. Only time we don't is if there's no mic.
                _microphoneToUse = devices[0];
                print("Will use mic: " + _microphoneToUse + ". There were " + devices.Length + " available.");
            }
            else
            {
                print("No microphones available.");
            }

            // True only when Init found a device, which gates the whole blow-mic path.
            _useMicrophone = !string.IsNullOrEmpty( _microphoneToUse );

            _minigameDeck = new Deck<ConsoleMinigameType>();
            _minigameDeck.Init( types.ToArray() );
        }

        public ConsoleMinigameType GetMinigameType()
        {
            return _minigameDeck.Get();
        }

        public void CompleteTutorialsIfNecessary()
        {
            // Each call adds one to the stored demo count and consumes all four demo goals; only
            // the first and second completions advance tutorial steps.
            int countOfDemosPlayed = DB.GetPref( DBKey.DEMO_COMPLETE_COUNT, 0 );
            countOfDemosPlayed += 1;
            DB.SetPref( DBKey.DEMO_COMPLETE_COUNT, countOfDemosPlayed );
            foreach( DBKey goal in new[] { DBKey.GOAL_ROOM_DEMOS_COMPLETED_1, DBKey.GOAL_ROOM_DEMOS_COMPLETED_2, DBKey.GOAL_ROOM_DEMOS_COMPLETED_3, DBKey.GOAL_ROOM_DEMOS_COMPLETED_4 } )
                Goals.instance.Consume( goal );

            print("HAVE COMPLETED " + countOfDemosPlayed + " DEMOS!");
            if( countOfDemosPlayed == 1 )
            {
                TutorialTracker.instance.CompletedStep( AppTutorialStep.GO_GAMES_1 );
            }
            else if( countOfDemosPlayed == 2 )
            {
                TutorialTracker.instance.CompletedStep( AppTutorialStep.GO_GAMES_2 );
            }
        }
        public void AssignMousePositionsToMotes( List<DustMoteBehavior> behs )
        {
            for( int i = 0; i < behs.Count; i++ )
            {
                // Projects each mote into screen space through the main camera and keeps x and y,
                // dropping the depth.
                Vector3 positionOnScreen = ModuleModel.instance._mainCamera.WorldToScreenPoint( behs[i].transform.position );
                behs[i]._mousePosition = new Vector2( positionOnScreen.x, positionOnScreen.y );
            }
        }
        public List<DustMoteBehavior> GetMotesHit( List<DustMoteBehavior> behs, GameCartridge cart, float difficulty )
        {
            // Lower difficulty raises the roll: at difficulty 0.6 and a random value of 0.5, 0.4 ×
            // 0.5 × 2.5 = 0.5. The result is clamped to 0–1 and picks a point in the first mote's
            // life range, so every mote hit in this call takes the same damage. The list must not
            // be empty.
            float roll = Mathf.Clamp01( ( 1f - difficulty ) * UnityEngine.Random.value * 2.5f);
            int damage = Mathf.RoundToInt( behs[0]._lifeRange.GetLerped( roll ) );

            Bounds bounds = cart._reticle.bounds;

            List<DustMoteBehavior> hitTargets = new List<DustMoteBehavior>();
            // Walks the list from the end so hits come back in reverse list order.
            for( int i = behs.Count - 1; i >= 0; i-- )
            {
                DustMoteBehavior mote = behs[i];                
                
                Bounds moteBounds = mote._moteRenderer.bounds;
                Bounds moteBoundsWithDifficulty = new Bounds( bounds.center, bounds.extents );
                const float multiplier = 2f;
                moteBoundsWithDifficulty.Expand( moteBounds.extents * multiplier );

                // A mote counts as hit only when its centre lies inside the cartridge reticle's
                // bounds.
                if( bounds.Contains( moteBounds.center ) )
                {   
                    hitTargets.Add( mote );
                    mote.Hit( damage );
                }
            }

            return hitTargets;
        }
        public void PrepareForMoteScoring( List<DustMoteBehavior> motes )
        {
            // Must run before GetMotesDestroyed, which divides by this count.
            _maxMotes = motes.Count;
        }

        public List<DustMoteBehavior> RemoveDeadMotes( List<DustMoteBehavior> motes )
        {
            // Drops destroyed objects as well as motes flagged dead, giving the list that
            // GetMotesDestroyed counts.
            return motes.Where( x => x != null && !x._isDead ).ToList();
        }
        public float GetMotesDestroyed( List<DustMoteBehavior> motes )
        {
            // Share of the starting motes that are gone: 10 at start and 4 left gives 1 − 0.4 =
            // 0.6.
            float percent = 1f - ( (float)motes.Count / (float)_maxMotes );
            return percent;
        }

        public List<CartInsertAnimation> GetCartInsertAnimations( float percentMotesDestroyed )
        {
            List<CartInsertAnimation> anims = new List<CartInsertAnimation>();
            float percentMotesDestroyedWorking = percentMotesDestroyed;
            int numMistakes = 0;
            float timeWorking = 0f;
            const float rate = 0.15f;
            const float timeAdd = 0.75f;
            // Each step adds 0.15 until the working share reaches 0.9. Starting at 0.5 gives 0.65,
            // 0.8 and 0.95, so there are three mistakes at times 0.75, 1.5 and 2.25, and only the
            // first is flagged as the first mistake.
            while( percentMotesDestroyedWorking < 0.9f )
            {
                percentMotesDestroyedWorking += rate;
                numMistakes += 1;
                timeWorking += timeAdd;

                // In easy mode the mistakes are still counted, which affects the final sound and
                // the flawless flag, but no bad animations are added.
                if( SingletonMonoBehavior< ModuleModel >.instance._easyMinigames )
                {
                    //skip making the bad ones for easy mode!
                }
                else
                {
                    anims.Add( new CartInsertAnimation( timeWorking, _badInsertSoundNames.Get(), false, false, numMistakes == 1, percentMotesDestroyedWorking ) );
                }
            }

            bool wasFlawlessVictory = numMistakes == 0;
            // Above 0.4 the final insert succeeds, with "InsertGood" for fewer than two mistakes.
            // At or below 0.4 it plays buzzer1 to buzzer3, since the integer random range excludes
            // 4.
            if( percentMotesDestroyed > 0.4f )
            {
                string soundName = numMistakes < 2 ? "InsertGood" : "InsertCart";
                anims.Add( new CartInsertAnimation( 0.75f, soundName, true, true, wasFlawlessVictory, 1f ) );
            }
            else
            {
                anims.Add( new CartInsertAnimation( 0.75f, "buzzer" + UnityEngine.Random.RandomRange(1, 4), false, true, wasFlawlessVictory, 1f ) );
            }

            return anims;
        }

        public void OnStartMicrophoneGame()
        {
            if( _useMicrophone )
            {
                // Both filters are rebuilt at the start of each microphone round, so CanHitMotes
                // reads fresh averages.
                _averageLoudness = new AverageFilter( 20, 0.5f );
                _averageInput = new AverageFilter( 5, 0f );

                // The mic input component is added to this object and destroyed when the round
                // finishes or this object is destroyed.
                _currentInput = gameObject.AddComponent< BlowMicInput >();
                _currentInput.Init( _microphoneToUse );
                Timing.RunCoroutine( GetAverageLoudnessRoutine(), _loudCheckTag );
            }
        }

        private IEnumerator<float> GetAverageLoudnessRoutine()
        {
            // Waits one second before sampling, then feeds both filters once per frame until the
            // tag is killed.
            yield return Timing.WaitForSeconds(1f);

            while( true )
            {
                if( _currentInput != null )
                {
                    float loudness = _currentInput.GetLoudness();
                    _averageLoudness.Filter( loudness );
                    _averageInput.Filter( loudness );
                }

                yield return float.NegativeInfinity;
            }
        }

        public void OnFinishMicrophoneGame()
        {
            Routines.Kill( _loudCheckTag );
            if( _currentInput != null )
            {
                Destroy( _currentInput );
            }
        }

        public bool CanGetInputForMinigame()
        {
            // Passes only on the frame the left button goes down while the pointer is not over UI.
            if( Input.GetMouseButtonDown(0) && !UIUtils.IsPointerOverGameObject(_eventSystem) )
            {
                print("Hit motes because mouse.");
                return true;
            }

            return false;
        }
        public override void OnDestroy()
        {
            if( _currentInput != null )
            {
                Destroy( _currentInput );
            }

            base.OnDestroy();
        }

        public float GetMinigamePositionAccuracy( Vector3 perfectPosition, GameCartridge cart, string axis )
        {
            Vector3 positionInWorld = cart.transform.position;

            float relative = positionInWorld.x - perfectPosition.x;
            if( axis == "z" )
            {
                relative = positionInWorld.z - perfectPosition.z;
            }

            relative = Mathf.Abs( relative );

            float maxDis = _minigamePositionRange.x;
            if( axis == "z" )
            {
                maxDis = _minigamePositionRange.z;
            }

            // Lerp clamps its factor to 0–1, so the score runs from 0.505 on target down to 0.010
            // at or beyond the window. For example, an x error of 0.075 against 0.15 gives a
            // factor of 0.5 and a score of about 0.2575. Any axis other than "z" uses x.
            float distancePercent = Mathf.Lerp( 0.010f, 0.505f, ( maxDis - relative ) / maxDis );
            return distancePercent;
        }
        public float GetMinigameAngleAccuracy( Vector3 perfectAngle, GameCartridge cart, string axis )
        {
            Vector3 angleInWorld = cart.transform.eulerAngles;

            float relative = angleInWorld.x - perfectAngle.x;
            if( axis == "y" )
            {
                relative = angleInWorld.y - perfectAngle.y;
            }
            else if( axis == "z" )
            {
                relative = angleInWorld.z - perfectAngle.z;
            }

            // Wraps the difference into 0–360 and then folds it to 0–180, so 350° or −10° both
            // become 10°.
            relative %= 360f;
            if( relative < 0f )
            {
                relative += 360f;
            }
            if( relative > 180f )
            {
                relative = 180f - ( relative - 180f );
            }
            relative = Mathf.Abs( relative );

            float maxDis = _oscillationAngle;
            

            // With the 80° window, a 10° error gives a factor of 0.875 and a score of about 0.303;
            // the best score here is 0.345, lower than the position ceiling.
            float distancePercent = Mathf.Lerp( 0.010f, 0.345f, ( maxDis - relative ) / maxDis );
            return distancePercent;
        }

        public bool CanHitMotes()
        {
            // Uses the microphone only while a round's input exists; otherwise this falls straight
            // back to the mouse check.
            if( _currentInput != null )
            {
                float valNow = _averageInput._lastValue;
                float avgNow = _averageLoudness._lastValue + 0.40f; // You must exceed the average by this much!

                // An average of 0.3 sets the threshold at 0.7, so input of 0.8 counts. An average
                // of 0.6 pushes the threshold to 1.0, and the mic is then ignored.
                if( avgNow < 0.99f ) // Don't get locked in super high noise levels.
                {    
                    if( valNow > avgNow )
                    {
                        print("Hit motes because loudness.");
                        print( valNow + " vs " + _averageLoudness._lastValue + " desires " + avgNow ); 
                        return true;
                    }   
                }
            }

            return CanGetInputForMinigame();           
        }
    }
}
