/*
 * Runs the match as a MEC coroutine on the fixed-update segment. It waits for the play button
 * unless quickstart is set, then plays points until the model says one side has reached the
 * winning score. During each point a per-frame input routine turns the model's touches into paddle
 * create, adjust, power and kick calls on the view. Meanwhile the game loop polls the model every
 * 0.125 seconds for a point result. Ball collisions come in from the ball behaviour and go to the
 * model first, so the model's net flag is current when the sound pitch is chosen.
 */
using TMPro;
using MEC;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PPController : KTController<PPController> {
	string _tag,
				 _inputTag;

	public void Start () {
		Begin();
	}

	public override void Begin (SceneChangeParams scp = null) {
		base.Begin(scp);
		_tag = Routines.GetTag(this, "ppcon");
		// A separate tag lets the per-point input routine be killed on its own at the end of each
		// point without stopping the game loop.
		_inputTag = Routines.GetTag(this, "ppinp");
		// The model is initialised before the view; the model's Init finds the table, ball and
		// camera bounds and starts a new game.
		PPModel.instance.Init();
		PPView.instance.Init();
		Timing.RunCoroutine(GameRoutine(), Segment.FixedUpdate, _tag);
	}

  public void OnHitPlayButton () {
  	// Ends the WaitingFor loop in GameRoutine that holds play before each match.
  	PPController.Done("PlayButton");
  }

	public IEnumerator<float> GameRoutine () {
		// Never exits: after the winner is shown, the loop goes back to the play button wait, or
		// straight into a new game when quickstart is set.
		while (true) {
			if (!PPModel.instance._quickstart) {
				SoundLibrary.instance.PlaySound("zoomIn2", 0.1f);
				PPView.instance.ShowPlayButton(true);
		  	PPController.StartWaitingFor("PlayButton");
			  while (PPController.WaitingFor("PlayButton")) {
			  	yield return Timing.WaitForOneFrame;
			  }
		  	PPView.instance.ShowPlayButton(false);	
			}

		  PPModel.instance.OnStartNewGame();
	  	PPView.instance.OnStartNewGame();

		  while (PPModel.instance.PlayingGame()) {
				// GetNextServer flips the server every point, so serves alternate, starting from
				// the side opposite the random pick made in OnStartNewGame.
				PlayerSide server = PPModel.instance.GetNextServer();
		    PPModel.instance.ResetForPaddleHit();
		    PPModel.instance.ResetForNewPoint();
				PPModel.instance.PrepareToServeBall();
				PPView.instance.PrepareToServeBall(server);

				Timing.RunCoroutine(TimeUtils.DoUpdate(DetectInputEveryFrame, this), _inputTag);
		    // Seeded as PLAYING so the poll loop runs; the first poll replaces this value.
		    PointResult result = new PointResult(PointState.PLAYING, PlayerSide.LEFT);

		    while (result._state == PointState.PLAYING) {
		      result = PPModel.instance.GetPointResult();
		      yield return Timing.WaitForSeconds(0.125f);
		    }

				// Input stops before the result is shown, so no paddle can be made or kicked
				// during the pause that follows.
				Routines.Kill(_inputTag);
		    PPView.instance.FlashPointEndReason(result);
		  	SoundLibrary.instance.PlaySound("zoomIn", 0.2f);

	      yield return Timing.WaitForSeconds(3);
		    print($"{result._winner} WINS BECAUSE: {result._state}");
		    int winnersPoints = PPModel.instance.AwardPoints(result);
		    PPView.instance.ShowPoints(result._winner, winnersPoints);
	      yield return Timing.WaitForSeconds(2.0f);
		  }

		  PlayerSide gameWinner = PPModel.instance.GetWinner();
		  PPView.instance.ShowWinner(gameWinner);

	    yield return Timing.WaitForSeconds(3);

		  PPView.instance.ShowPlayButton(true);
		}
	}

	public void OnBallCollision (Collision2D collision) {
		PPModel.instance.OnBallCollision(collision);
		if (collision.transform.name == "Net") {
			// The model call above has just set _ballWentIntoNet, so a ball whose centre is below
			// the net's top plays at pitch 1.0, and one clipping the top plays at 0.5.
			var pitch = PPModel.instance._ballWentIntoNet ? 1.0f : 0.5f;
			SoundLibrary.instance.PlaySound(new SoundParams(pitch, 1.0f, "buttonHit", 1, false));
		} else if (collision.transform.name == "Table") {
			SoundLibrary.instance.PlaySound("pixelDraw", 0.1f);
		}
	}

	public void DetectInputEveryFrame () {
    if (Input.GetKeyDown(KeyCode.Space)) {
			// This also flips the model's server, because GetNextServer toggles it on every call.
			PPView.instance.PrepareToServeBall(PPModel.instance.GetNextServer());
    }

		// Each touch already has its side and its state settled by the model; a release by a
		// player who may not hit arrives as CANCEL, so only the paddle is removed.
		List<PPTouch> touches = PPModel.instance.GetTouches();
		foreach (PPTouch touch in touches) {
			if (touch._state == PPTouchState.DOWN) {
				PPView.instance.CreatePaddle(touch);
			} else if (touch._state == PPTouchState.TOUCHING) {
				PPView.instance.AdjustPaddle(touch);
				PPView.instance.BuildPower(touch);
			} else if (touch._state == PPTouchState.UP) {
				var pitch = touch._side == PlayerSide.LEFT ? 1f : 1.2f;
				SoundLibrary.instance.PlaySound(new SoundParams(pitch, 1, "fullBump", 1, false));
				// The hit is recorded and the bounce counts cleared before the view kicks the
				// ball, so table bounces are counted fresh from this shot.
				PPModel.instance.OnPlayerHit(touch);
				PPModel.instance.ResetForPaddleHit();
				PPView.instance.DestroyPaddle(touch);
				PPView.instance.KickBall(touch);
			} else if (touch._state == PPTouchState.CANCEL) {
				PPView.instance.DestroyPaddle(touch);
			}
		}	
	}
}
