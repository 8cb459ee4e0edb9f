/*
 * Runs the view of a two-player paddle-and-ball game. Init looks up scene objects, builds a
 * PlayerData for each side, tightens physics settings that OnDestroy restores, and starts a game.
 * For each touch, AdjustPaddle creates the paddle on its first call and otherwise places it a
 * fixed distance from the ball toward the touch, clamped to the bounds. BuildPower adds up hold
 * time; KickBall turns the paddle angle and power into ball velocity and then resets the power;
 * DestroyPaddle flies the paddle off and destroys it. PlayerData keeps each side's power, paddle
 * scale range, serving spot and score-text tag.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using MEC;
using TMPro;
using UnityEngine.UI;

public class PPView : SingletonKTBehavior<PPView> {
    string _paddleAnimationTag;
    string _pointEndReasonTag;
    Camera _mainCamera;
    public GameObject _paddle;
    Rigidbody2D _ball;
    TrailRenderer _ballTrail;
    Dictionary<PlayerSide, PlayerData> _players;
    /// <summary>
    /// The paddle's centre is kept this many units from the ball's centre.
    /// </summary>
    float _paddleDistance = 1f;
    PPBallBehavior _ballBeh;
    public ButtonHider _playButton;

    public void Init() {
        SingletonKTBehavior<SoundLibrary>.instance.Init();

        _paddleAnimationTag = Routines.GetTag(this, "pad");
        _pointEndReasonTag = Routines.GetTag(this, "perte");
        _mainCamera = GameObject.Find("Main Camera").GetComponent<Camera>();
        _ball = GameObject.Find("Ball").GetComponent<Rigidbody2D>();
        _ballTrail = _ball.transform.Find("Trail").GetComponent<TrailRenderer>();
        _ballBeh = _ball.GetComponent<PPBallBehavior>();
        _ballBeh.Init();
        _pointEndReasonText = GameObject.Find("PointEndReason").GetComponent<TextMeshProUGUI>();
        _pointEndReasonText.color = new Color(1, 1, 1, 0);
        _players = new Dictionary<PlayerSide, PlayerData>();

        _playButton = new ButtonHider("PlayButton", new Vector2(0, 20), this, true);

        // Kick direction 1 is the left side and -1 the right; PlayerData uses it only to choose
        // the starting paddle angle.
        _players[PlayerSide.LEFT] = new PlayerData(
            1, this,
            GameObject.Find("PowerBarLeft").GetComponent<RectTransform>(),
            GameObject.Find("LeftServingPosition").transform,
            GameObject.Find("LeftPoints").GetComponent<TextMeshPro>()
        );


        _players[PlayerSide.RIGHT] = new PlayerData(
            -1, this,
            GameObject.Find("PowerBarRight").GetComponent<RectTransform>(),
            GameObject.Find("RightServingPosition").transform,
            GameObject.Find("RightPoints").GetComponent<TextMeshPro>()
        );

        // The old values are saved first so OnDestroy can put them back. The timestep of 0.008
        // gives 125 physics steps per second.
        _oldVelocityThreshhold = Physics2D.velocityThreshold;

        Physics2D.velocityThreshold = 0.01f;

        _oldPhysicsTimestep = Time.fixedDeltaTime;

        Time.fixedDeltaTime = 0.008f;

        DeviceInfo info = DeviceDetector.GetInfo(false);

        if (info.FatterThan(DeviceType.APPLE_IPHONE_LANDSCAPE)) {
            _mainCamera.orthographicSize = 11;
        }

        // Must come last, because OnStartNewGame reads _players.
        OnStartNewGame();
    }

    public void OnStartNewGame() {
        foreach (KeyValuePair<PlayerSide, PlayerData> kvp in _players) {
            // A score of zero is drawn fully transparent, so both scores start hidden.
            ShowPoints(kvp.Key, 0);
        }
        PrepareToServeBall(PlayerSide.LEFT);
    }

    public void ShowWinner(PlayerSide gameWinner) {
        PlayerData winner = _players[gameWinner];
        // Killing the score tweens stops a running ShowPoints fade from fighting the throb. The
        // loops of -1 repeat until the tag is killed again, for example by the next ShowPoints.
        Routines.Kill(winner._scoreTextTag);
        winner._scoreText.DOFade(1, 1).SetEase(Ease.InOutCubic).SetLoops(-1, LoopType.Yoyo).SetId(winner._scoreTextTag);
        winner._scoreText.DOScale(1.2f, 1).SetEase(Ease.InOutCubic).SetLoops(-1, LoopType.Yoyo).SetId(winner._scoreTextTag);
    }

    public void FlashPointEndReason(PointResult result) {
        // The enum name is the fallback when _endReasonTexts has no entry for the state.
        _pointEndReasonText.text = result._state.ToString();
        if (_endReasonTexts.ContainsKey(result._state)) {
            _pointEndReasonText.text = _endReasonTexts[result._state];
        }
        _pointEndReasonText.color = new Color(1, 1, 1, .5f);
        // The text object itself is the tween id here, not a string tag.
        _pointEndReasonText.DOFade(0, 2f).SetId(_pointEndReasonText);
    }

    public void ShowPlayButton(bool state) {
        _playButton.Show(state, 0, false);
    }

    public void ShowPoints(PlayerSide winner, int pointsToShow) {
        PlayerData data = _players[winner];
        Routines.Kill(data._scoreTextTag);

        TextMeshPro tmp = data._scoreText;
        tmp.text = pointsToShow.ToString();
        tmp.transform.localScale = Vector3.one * 1.2f;
        // The score pops from 1.2 back to 1 over 4s. A nonzero score starts at .75 alpha and fades
        // to .05 over 2s.
        tmp.transform.DOScale(Vector3.one, 4).SetId(data._scoreTextTag).SetEase(Ease.OutCubic);

        if (pointsToShow == 0) {
            tmp.alpha = 0;
        } else {
            tmp.alpha = .75f;
            tmp.DOFade(.05f, 2f).SetId(data._scoreTextTag);
        }
    }

    public override void OnDestroy() {
        Time.fixedDeltaTime = _oldPhysicsTimestep;
        Physics2D.velocityThreshold = _oldVelocityThreshhold;
        base.OnDestroy();
    }

    public void PrepareToServeBall(PlayerSide server) {
        // Clearing the trail avoids a streak across the jump to the serving spot.
        _ballTrail.Clear();
        PlayerData pd = _players[server];
        // A static ball stays at the serving spot until KickBall makes it dynamic.
        _ball.bodyType = RigidbodyType2D.Static;
        _ball.transform.position = pd._servingPosition.position;
    }

    float _oldVelocityThreshhold;
    float _oldPhysicsTimestep;

    public void KickBall(PPTouch t) {
        _ball.bodyType = RigidbodyType2D.Dynamic;

        PlayerData playerData = _players[t._side];
        // The velocity and power percent must be read before ResetPower, because both depend on
        // _currPower.
        _ball.velocity = playerData.GetKickPower();
        float power = playerData.GetPowerPercent();
        playerData.ResetPower();
        playerData.UpdatePowerBar();
        _ballBeh.OnHitBall(power);
    }

    public void BuildPower(PPTouch t) {
        PlayerData data = _players[t._side];
        // Power counts seconds held; GetPowerPercent reaches 100% at _timeToReachMaxPower, so .25s
        // held gives 50%.
        data._currPower += Time.deltaTime;
        data.UpdatePowerBar();
    }

    public void DestroyPaddle(PPTouch t) {
        SpriteRenderer currentPaddle = _players[t._side]._currentPaddle;
        if (currentPaddle == null) return;
        Transform paddle = currentPaddle.transform;
        // Clearing the slot at once lets the next AdjustPaddle create a fresh paddle while this
        // one animates away.
        _players[t._side]._currentPaddle = null;

        float disapearPercent = .75f;

        Vector3 dir = (_ball.transform.position - paddle.position).normalized;
        Vector3 target = paddle.position + dir;
        // No power gives a move of .75s, and full power gives .1875s. The fade starts after .75s,
        // lasts .375s, and then the object is destroyed.
        float speedFactor = Mathf.Lerp(1f, .25f, _players[t._side].GetPowerPercent());
        paddle.DOMove(target, disapearPercent * speedFactor).SetEase(Ease.OutBack).SetId(_paddleAnimationTag);
        paddle.GetComponent<SpriteRenderer>().DOFade(0, disapearPercent * .5f).SetId(_paddleAnimationTag).SetDelay(disapearPercent).OnComplete(() => {
            Destroy(paddle.gameObject);
        });
    }

    public void CreatePaddle(PPTouch t) {
        PlayerData playerData = _players[t._side];
        Transform newPaddle = Instantiate(_paddle).transform;

        newPaddle.transform.name = "p" + t._fingerID;

        playerData.SetPaddle(newPaddle.GetComponent<SpriteRenderer>());
        playerData.UpdatePowerBar();
        // _currentPaddle is now set, so this call positions the new paddle instead of creating
        // another.
        AdjustPaddle(t);
    }

    TextMeshProUGUI _pointEndReasonText;
    public Dictionary<PointState, string> _endReasonTexts = new Dictionary<PointState, string> {
        {PointState.ACE, "Ace!"},
        {PointState.BALL_HIT_NET, "Net!"},
        {PointState.BOUNCE_YOUR_SIDE, "Bounced on own side."},
        {PointState.OUT_OF_BOUNDS, "Out!"},
        {PointState.TOO_MANY_BOUNCES, "Double bounce!"},
        {PointState.WINNER, "Winning shot!"},
        {PointState.PLAYING, "Still playing?"},
    };

    public void AdjustPaddle(PPTouch t) {
        PlayerData playerData = _players[t._side];

        if ((playerData._currentPaddle == null)) {
            CreatePaddle(t);
            return;
        }
        Transform paddle = playerData._currentPaddle.transform;
        Vector3 ballWorldPos = _ball.transform.position;
        Ray ray = _mainCamera.ScreenPointToRay(t._mousePosition);
        float dist = ballWorldPos.z - _mainCamera.transform.position.z;
        // With a camera looking straight along z, the point this far along the ray lies at the
        // ball's depth.
        Vector3 currentTouchWorldPosition = ray.GetPoint(dist);

        Vector3 ballPaddleDirection = (currentTouchWorldPosition - ballWorldPos).normalized;
        ballPaddleDirection *= _paddleDistance;
        // For example, with the ball at (0,0) and the touch at (3,4), the direction is (.6,.8) and
        // the paddle sits at (.6,.8).
        Vector3 paddlePos = ballWorldPos + ballPaddleDirection;

        float newPaddleAngle = VectorUtils.Get360Angle(Vector2.zero, new Vector2(ballPaddleDirection.x, ballPaddleDirection.y));

        // The stored angle drives both the paddle's rotation and the direction KickBall later
        // applies.
        playerData._paddleAngle = newPaddleAngle;

        float newAngle = playerData._paddleAngle;

        var bounds = SingletonKTBehavior<PPModel>.instance._paddleBounds;

        if (!bounds.Contains(paddlePos)) {
            // The paddle's centre is pulled onto the nearest point of the model's paddle bounds.
            paddlePos = bounds.ClosestPoint(paddlePos);
        }

        paddle.transform.eulerAngles = new Vector3(0, 0, newAngle);
        paddle.transform.position = paddlePos;
    }

}

[Serializable]
public class PlayerData {

    public float _timeToReachMaxPower = .5f;
    public float _currPower;
    public RectTransform _powerBar;
    /// <summary>
    /// GetKickPower maps the power percent through this range of 3 to 15.
    /// </summary>
    public MinMax _ballKickPowerRange = new MinMax(3, 15);
    public int _kickDirection;
    public Transform _servingPosition;
    public TextMeshPro _scoreText;
    public SpriteRenderer _currentPaddle;
    public float _paddleAngle;
    public Vector3 _startingTouchPosition;
    public float _initialPaddleAngle;

    Vector2 _maxPowerBarSizeDelta;
    Vector2 _minPowerBarSizeDelta;
    Vector2 _minPaddleScale;
    Vector2 _maxPaddleScale;
    public string _scoreTextTag;


    public PlayerData(int kickDirection, KTBehavior thisKT, RectTransform powerBar, Transform servingPosition, TextMeshPro scoreText) {
        _scoreTextTag = Routines.GetTag(thisKT, "ppctt");
        _powerBar = powerBar;
        _kickDirection = kickDirection;
        _servingPosition = servingPosition;
        // The starting angle used by SetPaddle until AdjustPaddle replaces it.
        _initialPaddleAngle = kickDirection == 1 ? -135 : 135;
        _scoreText = scoreText;
        _maxPowerBarSizeDelta = _powerBar.sizeDelta;
        _minPowerBarSizeDelta = _powerBar.sizeDelta;
        // At no power the bar is 1 wide; at full power it keeps the width and height it had at
        // construction.
        _minPowerBarSizeDelta.x = 1;
    }



    public void ResetPower() {
        _currPower = 0;
    }

    public float GetPowerPercent() {
        // For example, .3s held with a .5s maximum gives .6; holding longer stays at 1.
        return Mathf.Clamp01(_currPower / _timeToReachMaxPower);
    }

    public Vector2 GetKickPower() {
        Vector3 UCPos = VectorUtils.GetUnitCirclePosition(_paddleAngle);
        float power = _ballKickPowerRange.GetLerped(GetPowerPercent());
        // The unit-circle components are applied swapped, y to x and x to y, then scaled by the
        // lerped power.
        return new Vector2(power * UCPos.y, power * UCPos.x);
    }


    public void UpdatePowerBar() {
        float currPowerPercent = GetPowerPercent();
        _powerBar.sizeDelta = Vector2.Lerp(_minPowerBarSizeDelta, _maxPowerBarSizeDelta, currPowerPercent);

        if (_currentPaddle != null) {
            // The paddle grows from zero height to its spawn scale as power rises.
            _currentPaddle.transform.localScale = Vector3.Lerp(_minPaddleScale, _maxPaddleScale, currPowerPercent);
        }
    }

    public void SetPaddle(SpriteRenderer paddle) {
        _currentPaddle = paddle;
        _maxPaddleScale = paddle.transform.localScale;
        _minPaddleScale = _maxPaddleScale;
        // The prefab's scale is the maximum and a zero-height copy is the minimum, so a new paddle
        // starts flat until UpdatePowerBar scales it.
        _minPaddleScale.y = 0;
        _paddleAngle = _initialPaddleAngle;
    }
}
