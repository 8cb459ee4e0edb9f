/*
 * Holds the rules state of a two-sided table game: bounce counts per side, the last hitter, the
 * server, the score, and the touch tracking that turns mouse or touch input into one paddle touch
 * per side. The controller calls Init once, which also starts a new game. Each point then resets
 * the counters, feeds collisions into OnBallCollision and polls GetPointResult. GetTouches is
 * meant to run once per frame, because it carries the touches that are still active into the next
 * call to match finger IDs.
 */
using TMPro;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Linq;

public class PPModel : SingletonKTBehavior<PPModel> {
	[HideInInspector]
	public List<PPTouch> _previousTouchesInProgress;
	[HideInInspector]
	public PlayerSide _lastPlayerToHit;
	[HideInInspector]
	public Bounds _gameBounds;
	[HideInInspector]
	public int _bouncesOnRight;
	[HideInInspector]
	public int _bouncesOnLeft;
	[HideInInspector]
	public bool _ballWentIntoNet;
	[HideInInspector]
	public int _hitsInPoint;
	[HideInInspector]
	public Transform _ball;
	[HideInInspector]
	public PlayerSide _servingPlayer;
	[HideInInspector]
	public int _leftPoints = 0;
	[HideInInspector]
	public int _rightPoints = 0;
	[HideInInspector]
	public Bounds _paddleBounds;
  public bool _quickstart = false;
  public Bounds ballBounds;
  public Bounds netBounds;
	[HideInInspector]
	public bool _isServing = true;
	ContactPoint2D[] _contacts = new ContactPoint2D[8];

	/// <summary>
	/// The game ends when either side reaches this; with 3, a score of 3–1 makes PlayingGame false.
	/// </summary>
	public int _pointsToWin = 3;

	// Return new server.
	public PlayerSide GetNextServer () {
		// Toggles on every call: for example, LEFT becomes RIGHT and is also stored as the current
		// server.
		_servingPlayer = _servingPlayer == PlayerSide.LEFT ? PlayerSide.RIGHT : PlayerSide.LEFT;
		return _servingPlayer;
	}

	private bool IsInBounds () {
		Vector3 ballPosition = _ball.transform.position;

		// Checks the bottom, then the right edge, then the left edge; the first failing check logs
		// and returns false.
		if (ballPosition.y < _gameBounds.min.y) {
			print($"Too low. ({ballPosition.y} vs {_gameBounds.min.y})");
			return false;
		} else if (ballPosition.x > _gameBounds.max.x) {
			print($"Too far right. ({ballPosition.x} vs {_gameBounds.max.x})");
			return false;
		} else if (ballPosition.x < _gameBounds.min.x) {
			print($"Too far left. ({ballPosition.x} vs {_gameBounds.min.x})");
			return false;
		}

		return true;
	}


	/// <summary>
	/// The counts are cleared on every hit, so any bounce on the hitter's own side means the ball
	/// came back without the other player returning it.
	/// </summary>
	private bool BouncedOnYourSide () {
  	if (_lastPlayerToHit == PlayerSide.LEFT) {
  		return _bouncesOnLeft > 0;
  	}

  	return _bouncesOnRight > 0;
	}

	/// <summary>
	/// A second bounce on the side opposite the last hitter.
	/// </summary>
	private bool BouncedTooManyTimes () {
  	if (_lastPlayerToHit == PlayerSide.LEFT) {
  		return _bouncesOnRight > 1;
  	}

  	return _bouncesOnLeft > 1;
	}

	public void ResetForPaddleHit () {
		_bouncesOnRight = 0;
		_bouncesOnLeft = 0;
		_ballWentIntoNet = false;
		// This also clears serving, which is why the controller calls PrepareToServeBall after
		// this reset at the start of each point.
		_isServing = false;
	}

	public void ResetForNewPoint () {
		_hitsInPoint = 0;
	}

	public void OnPlayerHit (PPTouch touch) {
		_lastPlayerToHit = touch._side;
		_hitsInPoint++;
	}

	public void PrepareToServeBall () {
		_isServing = true;
	}

	/// Award players points, and return the winner's score.
	public int AwardPoints (PointResult result) {
		if (result._winner == PlayerSide.LEFT) {
			_leftPoints++;
			return _leftPoints;
		} else {
			_rightPoints++;
			return _rightPoints;
		}
	}

	public bool CanPlayerHit (PPTouch touch) {
		// A ball at exactly x = 0 counts as LEFT.
		PlayerSide sideOfBall = _ball.transform.position.x > 0 ? PlayerSide.RIGHT : PlayerSide.LEFT;

		// The server may hit whatever the ball's side or who hit last.
		if (IsPlayerServing(touch)) {
			return true;
		}

		// The same side cannot hit twice in a row.
		if (_lastPlayerToHit == touch._side) {
			return false;
		}
		return sideOfBall == touch._side;
	}

	private bool IsPlayerServing (PPTouch touch) {
		return _isServing && _servingPlayer == touch._side;
	}

	public void OnBallCollision (Collision2D collision) {
		if (collision.transform.name == "Net") {
  		// The ball is the collider receiving the callback and the net is the other one; the ball
  		// counts as having gone into the net when its centre is below the net's top.
  		Transform ball = collision.otherCollider.transform;
  		Transform net = collision.collider.transform;
  		ballBounds = ball.GetComponent<SpriteRenderer>().bounds;
  		netBounds = net.GetComponent<SpriteRenderer>().bounds;
    	_ballWentIntoNet = ballBounds.center.y < netBounds.max.y;
		} else if (collision.transform.name == "Table") {
			// A ball at exactly x = 0 adds no bounce to either side.
			if (_ball.transform.position.x < 0) {
	  		_bouncesOnLeft++;
	  	} else if (_ball.transform.position.x > 0) {
	  		_bouncesOnRight++;
	  	}
		}
	}

	public PointResult GetPointResult () {
		// Here receivingPlayer is the last hitter and hittingPlayer is the other side. The checks
		// run in order, so a bounce on the last hitter's side outranks too many bounces, out of
		// bounds and the net.
		PlayerSide receivingPlayer = _lastPlayerToHit;
		PlayerSide hittingPlayer = _lastPlayerToHit == PlayerSide.LEFT ? PlayerSide.RIGHT : PlayerSide.LEFT;
  	

  	if (BouncedOnYourSide()) {
  		return new PointResult(PointState.BOUNCE_YOUR_SIDE, hittingPlayer);
  	} else if (BouncedTooManyTimes()) {
  		return new PointResult(PointState.TOO_MANY_BOUNCES, receivingPlayer);
		} else if (!IsInBounds()) {
			// They hit it out of bounds.
			// This means the "bounces" on their side (0 or 1) determines who won.
			int bounces = _lastPlayerToHit == PlayerSide.LEFT ? _bouncesOnRight : _bouncesOnLeft;
			// Example: LEFT hits, the ball bounces once on the right and then falls below the
			// table. bounces is 1, so LEFT wins, reported as WINNER if the point had more than one
			// hit and as ACE otherwise; with no bounce, RIGHT wins as OUT_OF_BOUNDS.
			PlayerSide winner = bounces == 0 ? hittingPlayer : receivingPlayer;

			if (bounces == 0) {
				return new PointResult(PointState.OUT_OF_BOUNDS, winner);
			} else {
				if (_hitsInPoint > 1) {
					return new PointResult(PointState.WINNER, winner);
				} else {
					return new PointResult(PointState.ACE, winner);
				}
			}
  	} else if (_ballWentIntoNet) {
  		// A ball stopped by the net gives the point to the side that did not hit last.
  		return new PointResult(PointState.BALL_HIT_NET, hittingPlayer);
  	} else {
	  	// PLAYING keeps the controller polling; the side here is not used.
	  	return new PointResult(PointState.PLAYING, receivingPlayer);
    }
	}

	public bool PlayingGame () {
		return _leftPoints < _pointsToWin && _rightPoints < _pointsToWin;
	}

	public PlayerSide GetWinner () {
		// Points come one at a time and this is called once a side reaches the winning score, so
		// the scores differ; a tie would give RIGHT.
		return _leftPoints > _rightPoints ? PlayerSide.LEFT : PlayerSide.RIGHT;
	}

	public void OnStartNewGame () {
		// This pick is flipped by GetNextServer before the first serve.
		_servingPlayer = UnityEngine.Random.value > 0.5 ? PlayerSide.LEFT : PlayerSide.RIGHT;
		ResetForPaddleHit();
		ResetForNewPoint();
		_leftPoints = 0;
		_rightPoints = 0;
	}

	public void Init () {
    _gameBounds = UnityEngine.GameObject.Find("World/Table").GetComponent<SpriteRenderer>().bounds;
		_ball = UnityEngine.GameObject.Find ("World/Ball").transform;
    _paddleBounds = CameraUtils.OrthographicBounds (UnityEngine.GameObject.Find ("Main Camera").GetComponent<UnityEngine.Camera> ());
    _paddleBounds.extents *= 0.95f;
    // The camera bounds shrink to 95% in x and y, and the z extent is set to 10 so depth does not
    // leave points outside the box.
    _paddleBounds.extents = new UnityEngine.Vector3 (_paddleBounds.extents.x, _paddleBounds.extents.y, 10);
    OnStartNewGame();
	}

	/// <summary>
	/// Simulates a single touch from the left mouse button, mapping press, hold and release to
	/// Began, Moved and Ended; with no button activity it returns an empty array.
	/// </summary>
	UnityEngine.Touch[] GetEditorTouches () {
    UnityEngine.Touch touch;
    touch = new UnityEngine.Touch();

    if (UnityEngine.Input.GetMouseButtonDown (0)) {
      touch.phase = UnityEngine.TouchPhase.Began;
    } else if (UnityEngine.Input.GetMouseButton (0)) {
      touch.phase = UnityEngine.TouchPhase.Moved;
    } else if (UnityEngine.Input.GetMouseButtonUp (0)) {
      touch.phase = UnityEngine.TouchPhase.Ended;
    } else {
      return new UnityEngine.Touch[0];
    }
    // A fresh random ID for a new press, replaced by the ID of any previous touch still DOWN or
    // TOUCHING (the last one found wins), so a held press keeps its identity and side.
    int id = UnityEngine.Random.Range (0, 100000000);
    if (_previousTouchesInProgress.Count > 0) {
	    for (int i = 0; i < _previousTouchesInProgress.Count; i++) {
	    	PPTouch previousTouch = _previousTouchesInProgress[i];
	    	if (previousTouch._state == PPTouchState.TOUCHING || previousTouch._state == PPTouchState.DOWN) {
	    		id = previousTouch._fingerID;
	    	}
	    }
    }
    touch.position = UnityEngine.Input.mousePosition;
    touch.fingerId = id;

    return new UnityEngine.Touch[] { touch };
	}

	public List<PPTouch> GetTouches () {
		List<PPTouch> touchesNow = new List<PPTouch>();
		UnityEngine.Touch[] unityTouches = UnityEngine.Application.isEditor ? GetEditorTouches () : UnityEngine.Input.touches;

		float halfScreenWidth = UnityEngine.Screen.width / 2f;
		for (int i = 0; i < unityTouches.Length; i++) {
			PPTouch newTouch = new PPTouch(unityTouches[i]);
			bool addTouch = true;
			// The side comes from the same finger's previous touch, so a paddle dragged across the
			// centre stays with its player; the movement is the change in position since that
			// touch.
			foreach (PPTouch previousTouch in _previousTouchesInProgress) {
				if (previousTouch._fingerID == newTouch._fingerID) {
					newTouch._side = previousTouch._side;
					newTouch._movementThisFrame = newTouch._mousePosition - previousTouch._mousePosition;
				}
			}
			// Computed after the side is carried over, so it judges the player who owns the paddle.
			bool canThisPlayerHit = CanPlayerHit(newTouch);
			foreach (PPTouch previouslyCreatedTouch in touchesNow) {
				if (newTouch._side == previouslyCreatedTouch._side) {
					// There already was another finger with that same side.
					addTouch = false;
					
					// That other finger could have been a recently completed swipe, that
					// hasn't been removed yet from `touchesNow`.
					// So check all previous fingers to see if that other finger was there in the previous frame.
					foreach (PPTouch previousTouch in _previousTouchesInProgress) {
						if (newTouch._fingerID == previousTouch._fingerID) {
							// The other finger was in the last frame, so let this new finger be added anyway.
							addTouch = true;
						}
					}
					if (!addTouch) {
						UnityEngine.Debug.LogWarning($"Ignoring new touch on side, already had one for that side: {newTouch}");
					}
				}
			}
			if (addTouch) {
				// A release by a player who may not hit becomes CANCEL, so the controller removes
				// the paddle without a kick.
				if (!canThisPlayerHit) {
					if (newTouch._state == PPTouchState.UP) {
						newTouch._state = PPTouchState.CANCEL;
					}
	 			}
	 			// Drops any earlier touch on the same side, so at most one touch per side is
	 			// returned.
	 			touchesNow = touchesNow
	 				.Where(x => newTouch._side != x._side)
	 				.ToList();
	 			touchesNow.Add(newTouch);
			}
		}

	  // Only active touches carry over, so a finger lifted this frame is treated as new if its ID
	  // shows up again.
	  _previousTouchesInProgress = touchesNow
	  	.Where(x => x._state != PPTouchState.UP && x._state != PPTouchState.CANCEL)
	  	.ToList();

		return touchesNow;
	}
}
