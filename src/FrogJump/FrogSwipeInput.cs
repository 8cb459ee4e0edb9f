using System;
using UnityEngine;

namespace FrogJump
{
    /// <summary>
    /// Press, drag and release to jump: the drag's length sets the power (0..1) and, on missions
    /// with dragging angles, its direction sets the angle. The last power is kept after release,
    /// so the landing can still read it.
    /// </summary>
    public class FrogSwipeInput : SingletonKTBehavior<FrogSwipeInput>
    {
        /// <summary>
        /// A drag this part of the screen width long gives full power.
        /// </summary>
        public float _fullPowerScreenPercent = 0.3f;
        public float _defaultAngle = 45f;
        public MinMax _angleRange = new MinMax(20f, 80f);

        Action<Vector2> _onJump;
        FJMission _mission;
        bool _isDragging;
        Vector3 _dragStart;
        float _power;
        float _angle;

        public void Init(Action<Vector2> onJump, FJMission mission)
        {
            _onJump = onJump;
            _mission = mission;
            _isDragging = false;
            _power = 0;
            _angle = _defaultAngle;
        }

        public void UpdateInput()
        {
            if (!FJGameModel.instance._allowInput)
            {
                _isDragging = false;
                return;
            }

            if (Input.GetMouseButtonDown(0))
            {
                _isDragging = true;
                _dragStart = Input.mousePosition;
                _power = 0;
                FJGameController.instance.OnStartDrag();
            }
            else if (_isDragging && Input.GetMouseButton(0))
            {
                Vector2 drag = Input.mousePosition - _dragStart;
                _power = Mathf.Clamp01(drag.magnitude / (Screen.width * _fullPowerScreenPercent));
                if (_mission._draggingAngles)
                {
                    _angle = _angleRange.Clamp(Mathf.Atan2(drag.y, drag.x) * Mathf.Rad2Deg);
                }
            }
            else if (_isDragging)
            {
                // Released: a drag with no length is no jump.
                _isDragging = false;
                if (_power > 0)
                {
                    float a = _angle * Mathf.Deg2Rad;
                    _onJump(new Vector2(Mathf.Cos(a), Mathf.Sin(a)) * _power);
                }
            }
        }

        public float GetJumpPower()
        {
            return _power;
        }

        public bool GetIsDragging()
        {
            return _isDragging;
        }

        /// <summary>
        /// Degrees counter-clockwise from the right.
        /// </summary>
        public float GetDragAngle()
        {
            return _angle;
        }
    }
}
