/*
 * Turns device tilt, or arrow keys in the editor, into a smoothed 0..1 position on each axis. Init
 * sets the tilt ranges around an offset and centers the input at 0.5, 0.5. Each UpdateInput call
 * reads raw input and passes each axis through its own AverageFilter. While _checkForMovement is
 * set, it also records which directions the player has pushed past a threshold.
 * GetScreenPercentPosition returns the filtered value, and DirectionsTried counts the recorded
 * directions.
 */
using TMPro;
using UnityEngine;

namespace MoonRider
{
    public class MoonAccelInput : KTBehavior
    {
        private Vector3 _rawPosition = new Vector3();
        private Vector3 _filteredPosition = new Vector3();
        private Vector2 _accelInput = new Vector2();
        private Vector3 _offset = Vector3.zero;

        private float _rangeOfFullMotionToUse;
        private int _filterSize = 6;
        private AverageFilter _xFilter;
        private AverageFilter _yFilter;

        private TextMeshProUGUI _debugText;
        private float _keySpeed = 1f;

        MinMax _accelYRange;
        MinMax _accelXRange;

        private bool _movedUp;
        private bool _movedDown;
        private bool _movedLeft;
        private bool _movedRight;

        private float _percentNeededToHaveMoved = .15f;
        
        public bool _checkForMovement = false;

        /// <summary>
        /// Each axis spans _rangeOfFullMotionToUse on either side of the offset, so with the
        /// default .075 and a zero offset the x range is -0.075 to 0.075.
        /// </summary>
        void SetAccelRanges()
        {
            _accelXRange = new MinMax(_offset.x - _rangeOfFullMotionToUse, _offset.x + _rangeOfFullMotionToUse);
            _accelYRange = new MinMax(_offset.y - _rangeOfFullMotionToUse, _offset.y + _rangeOfFullMotionToUse);
        }
        
        public void Init(float rangeOfFullMotionToUse = .075f)
        {
            _rangeOfFullMotionToUse = rangeOfFullMotionToUse;
            // A GameObject named DebugAccel must exist; otherwise Find returns null and this line
            // throws.
            _debugText = GameObject.Find("DebugAccel").GetComponent<TextMeshProUGUI>();
                       
            SetAccelRanges();

            // Starting centered also builds both filters, so they exist before the first
            // UpdateInput call.
            ForceInput(Vector2.one * .5f);
        }

        public Vector2 GetScreenPercentPosition()
        {
            return _filteredPosition;
        }

        /// <summary>
        /// The new offset recenters both tilt ranges around itself.
        /// </summary>
        public void SetOffset(Vector3 offset)
        {
            _offset = offset;
            SetAccelRanges();
        }

        /// <summary>
        /// New filters are created with the forced value, so earlier samples no longer affect the
        /// output.
        /// </summary>
        public void ForceInput(Vector2 screenPercent)
        {
            _rawPosition = screenPercent;
            _filteredPosition = _rawPosition;
            _xFilter = new AverageFilter(_filterSize, screenPercent.x);
            _yFilter = new AverageFilter(_filterSize, screenPercent.y);
        }

        public void UpdateDebug()
        {
            _debugText.text = "Accel: " + Input.acceleration;
            _debugText.text += "\nRaw%: " + _rawPosition;
            _debugText.text += "\nXR: " + _accelXRange;
            _debugText.text += "\nYR: " + _accelYRange;
            }

        /// <summary>
        /// Counts how many of the four directions have been reached. The flags are only ever set to
        /// true, so the result only grows, from 0 to 4.
        /// </summary>
        public int DirectionsTried()
        {
            int count = 0;
            if (_movedDown)
            {
                count++;
            }
            if (_movedUp)
            {
                count++;
            }
            if (_movedRight)
            {
                count++;
            }
            if (_movedLeft)
            {
                count++;
            }
            return count;
        }
         
        public void UpdateInput()
        {
            // in editor we are using the arrow keys to mock tilting the phone
            if(Application.isEditor)
            {
                // Keys move the raw value by _keySpeed per second, so holding one crosses the full
                // 0..1 range in one second before the clamp below.
                if(Input.GetKey(KeyCode.DownArrow))
                {
                    _rawPosition.y-= Time.deltaTime * _keySpeed;
                }
                
                if(Input.GetKey(KeyCode.UpArrow))
                {
                    _rawPosition.y+= Time.deltaTime * _keySpeed;
                }
                
                if(Input.GetKey(KeyCode.RightArrow))
                {
                    _rawPosition.x+= Time.deltaTime * _keySpeed;
                }
                
                if(Input.GetKey(KeyCode.LeftArrow))
                {
                    _rawPosition.x -= Time.deltaTime * _keySpeed;
                }

                _rawPosition = new Vector2(Mathf.Clamp01(_rawPosition.x), Mathf.Clamp01(_rawPosition.y));
            }
            // on mobile we use the accelerometer
            else
            {
                // Tilt is clamped into its range and turned into a fraction. Example: with range
                // -0.075..0.075, an x reading of 0.0375 gives 0.75, and anything beyond 0.075
                // gives 1.
                _accelInput = Input.acceleration;
                Vector2 clampedAccel = new Vector3(_accelXRange.Clamp(_accelInput.x), _accelYRange.Clamp(_accelInput.y));
                _rawPosition = new Vector2(_accelXRange.PercentIn(clampedAccel.x), _accelYRange.PercentIn(clampedAccel.y));
            }
            
            // filter out the input
            _filteredPosition = new Vector2(_xFilter.Filter(_rawPosition.x), _yFilter.Filter(_rawPosition.y));

            // The checks form an else-if chain, so one update marks at most one direction, with
            // horizontal first. The .15 threshold means beyond 0.65 or below 0.35, and a diagonal
            // tilt marks only its horizontal side.
            if (_checkForMovement)
            {
                if (_filteredPosition.x > .5f + _percentNeededToHaveMoved)
                {
                    _movedRight = true;
                }

                else if (_filteredPosition.x < .5 - _percentNeededToHaveMoved)
                {
                    _movedLeft = true;
                }

                else if (_filteredPosition.y > .5f + _percentNeededToHaveMoved)
                {
                    _movedUp = true;
                }

                else if (_filteredPosition.y < .5 - _percentNeededToHaveMoved)
                {
                    _movedDown = true;
                }
            }
        }

    }

}
