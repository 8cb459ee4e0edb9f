/*
 * Turns a mouse drag into a jump. On a press that is not over UI it records the screen point.
 * While the button is held it updates the predicted path, and on release it sets the Rigidbody2D
 * velocity. The horizontal and vertical drag distances are divided by a quarter of the screen
 * width, run through _powerCurve, and scaled by _jumpPowerMult. VAController is told when aiming
 * starts and ends, so VAModel's aiming flag and the camera zoom follow the input. In debug mode a
 * floating label shows the current power as percentages.
 */
using MEC;
using TMPro;
using UnityEngine;

namespace Ixnenex
{
    public class JumpingCharacter : KTBehavior
    {
        Vector2 _jumpPowerMult = new Vector2(0.5f, 1f);

        Rigidbody2D _body;
        string _tag;
        Camera _camera;
        Transform _world;
        TextMeshPro _currDebugText;
        public bool _debug, _showJumpPath;
        public GameObject _debugPoint;
        public AnimationCurve _powerCurve;
        Bounds _cameraBounds;
        float _maxDraggableDistance;
        Vector3 _worldStartDragPoint, _worldStartDragScreenPoint;
        JumperPathView _jumperPathView;
        void Start()
        {
            Init();
        }

        public void Init()
        {
            _body = GetComponent<Rigidbody2D>();
            _world = GameObject.Find("World").transform;
            _camera = GameObject.Find("Main Camera").GetComponent<Camera>();
            _tag = Routines.GetTag(this, "jump");
            Timing.RunCoroutine(TimeUtils.DoUpdate(OnEveryFrame, this), _tag);
            _cameraBounds = _camera.OrthographicBounds();
            // A drag of a quarter of the screen width gives full power. For example, on a screen
            // 1200 pixels wide, 300 pixels is full power.
            _maxDraggableDistance = Screen.width / 4f;
            _jumperPathView = transform.Find("JumpLine").GetComponent<JumperPathView>();
            _jumperPathView.Init(_body);
            _jumperPathView.Show(false);
        }


        Vector3 GetMouseWorldPosition()
        {
            // GetPoint(0) is the ray's origin, which is used as the mouse's world position. Its z
            // is then set to the World object's z.
            var point = _camera.ScreenPointToRay(Input.mousePosition).GetPoint(0);
            point.z = _world.position.z;
            return point;
        }

        Vector2 GetJumpPowerFromDistanceDragged()
        {
            var endMouseScreenPoint = Input.mousePosition;
            var diff = endMouseScreenPoint - _worldStartDragScreenPoint;
            // x keeps its sign separately and uses the absolute distance. y uses the signed
            // distance, so dragging downward clamps to 0. For example, a drag of (150, 300) with a
            // maximum of 300 gives xP 0.5 and yP 1.
            var dir = diff.x < 0 ? -1 : 1;
            var xP = Mathf.Clamp01(Mathf.Abs(diff.x) / _maxDraggableDistance);
            var yP = Mathf.Clamp01(diff.y / _maxDraggableDistance);
            return new Vector2(_powerCurve.Evaluate(xP) * dir, _powerCurve.Evaluate(yP));
        }

        public void OnEveryFrame_Debug()
        {
            if (VAModel.instance.CanStartJump())
            {
                var point = _camera.ScreenPointToRay(Input.mousePosition).GetPoint(0);
                point.z = _world.position.z;
                // A label object is created at the press point, and its text is updated while the
                // button is held. It is destroyed when the button is released.
                var p = Instantiate(_debugPoint);
                _currDebugText = p.GetComponent<TextMeshPro>();
                p.transform.position = GetMouseWorldPosition();
            }

            else if (Input.GetMouseButton(0))
            {
                if (_currDebugText != null)
                {
                    var power = GetJumpPowerFromDistanceDragged();
                    var xText = "x:" + Mathf.RoundToInt(power.x * 100) + "%";
                    var yText = "y:" + Mathf.RoundToInt(power.y * 100) + "%";
                    _currDebugText.text = xText + "\n" + yText;
                }
            }
            else if (Input.GetMouseButtonUp(0))
            {
                if (_currDebugText != null)
                {
                    Destroy(_currDebugText.gameObject);
                }

                _currDebugText = null;
            }
        }

        public Vector3 GetLandingPosition()
        {
            return _jumperPathView.GetLandingPosition();
        }

        public void UpdateJumpPath()
        {
            var jumpPower = GetJumpPowerFromDistanceDragged();
            if (_showJumpPath)
            {
                // When _showJumpPath is off, the path view keeps no points, so GetLandingPosition
                // returns the path view's own position.
                _jumperPathView.Show(true, transform.position, jumpPower * _jumpPowerMult);
            }
        }

        public void OnEveryFrame()
        {
            if (_debug)
            {
                OnEveryFrame_Debug();
            }

            // The press check has to come first, because GetMouseButton is also true on the press
            // frame. The else-if makes sure each branch runs for only one phase of the drag.
            if (VAModel.instance.CanStartJump())
            {
                _worldStartDragScreenPoint = Input.mousePosition;
                _worldStartDragPoint = GetMouseWorldPosition();
                UpdateJumpPath();
                VAController.instance.OnPlayerStartJumpingInput();
            }
            else if (Input.GetMouseButton(0))
            {
                UpdateJumpPath();

            }
            else if (Input.GetMouseButtonUp(0))
            {
                VAController.instance.OnPlayerFinishJumpingInput();
                _jumperPathView.Show(false);
                var power = GetJumpPowerFromDistanceDragged();
                print("JUMPED: " + power);
                // The velocity is replaced, not added to. For example, a power of (0.8, 1) times
                // the multiplier (0.5, 1) gives a velocity of (0.4, 1).
                _body.velocity = power * _jumpPowerMult;
            }
        }
    }
}
