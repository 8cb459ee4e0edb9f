/*
 * Turns a Unity touch into a player's paddle touch, taking its side from the screen half and its
 * state from the touch phase; PointResult pairs a point's end reason with the side that won it.
 */
using UnityEngine;

[System.Serializable]
public class PPTouch {
  public PlayerSide _side;
  public Vector3 _mousePosition;
  public PPTouchState _state;
  public Vector3 _movementThisFrame;
  public int _fingerID;
  public PPTouch (Touch touch) {
    // A touch at exactly half the screen width counts as RIGHT; for a finger seen the frame
    // before, the model replaces this side with the earlier one.
    _side = touch.position.x < Screen.width / 2 ? PlayerSide.LEFT : PlayerSide.RIGHT;
    _mousePosition = touch.position;
    _fingerID = touch.fingerId;
    if (touch.phase == TouchPhase.Began) {
    	_state = PPTouchState.DOWN;
    }  else if (touch.phase == TouchPhase.Canceled || touch.phase == TouchPhase.Ended) {
      _state = PPTouchState.UP;
    } else if (touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary) {
      _state = PPTouchState.TOUCHING;
    }
  }

  public override string ToString()
  {
  	return $"{_side}:{_state} ({_fingerID})";
  }
}

public class PointResult {
	public PointState _state;
	public PlayerSide _winner;
	public PointResult (PointState state, PlayerSide winner) {
		_state = state;
		_winner = winner;
	}
}
