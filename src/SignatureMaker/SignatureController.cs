/*
 * Runs the signature scene. Begin sets up the model and view, restores any saved signature, then
 * either starts the tutorial or shows every button. The tutorial advances by named waits:
 * StartWaitingFor raises a flag, WaitingFor is polled once per frame, and button clicks, finger
 * strokes and bottom taps clear the flag through Done. OnHitOK saves, optionally runs the
 * high-score flow, then consumes the signature goals, waits for achievements and changes to the
 * next scheduled scene.
 */
using System.Collections;
using System.Collections.Generic;
using MEC;
using UnityEngine;

namespace SignatureMaker
{
  public class SignatureController : KTController<SignatureController>, IControllable
  {
    string _tag;
    string _tutorialTag;

    public override void Begin( SceneChangeParams scp )
    {
      base.Begin( scp );

      // Separate tags keep the tutorial routine in its own group, apart from the scene's exit
      // routines.
      _tag = Routines.GetTag( this, "sigcon" );
      _tutorialTag = Routines.GetTag( this, "sigtut" );

      SingletonKTBehavior<SignatureModel>.instance.Init( scp );
      SingletonKTBehavior<SignatureView>.instance.Init();

      // A null result means there is no saved signature; otherwise the view is put into that state
      // before any tutorial starts.
      var savedState = SingletonKTBehavior<SignatureModel>.instance.RecoverSavedState();

      if( savedState == null )
        Debug.Log( "Didn't have any previous signature, couldn't recover one." );
      else
        SingletonKTBehavior<SignatureView>.instance.ForceState( savedState );

      // The magic happens here:
      if( SingletonKTBehavior<SignatureModel>.instance.CanShowTutorial() )
        Timing.RunCoroutine( TutorialRoutine( scp ), _tutorialTag );
      else
        SingletonKTBehavior<SignatureView>.instance.ShowAllButtons( true, true );
    }

    void WelcomeCallback( AppModal.Response response, AppModal m )
    {
      // Only a COMPLETE response releases the wait; any other response leaves the tutorial held at
      // the welcome step.
      if( response == AppModal.Response.COMPLETE )
        SingletonKTBehavior<SignatureController>.Done( "WelcomeModal" );
    }

    public IEnumerator<float> TutorialRoutine( SceneChangeParams scp )
    {
      yield return Timing.WaitForSeconds( 1f );

      // Drawing is blocked until the welcome step and a short pause are over.
      SingletonKTBehavior<SignatureView>.instance.AllowPixelCanvasInput( false );

      // Let user know what is going on.
      if( SingletonKTBehavior<SignatureModel>.instance.CanShowTutorialWelcomeWindow( scp ) )
      {
        ModalCallback cb = new ModalCallback();
        cb.AddListener( WelcomeCallback );
        SingletonMonoBehavior<ModalManager>.instance.ShowModal( ModalType.SIGNATURE_WELCOME, cb, null );
        SingletonKTBehavior<SignatureController>.StartWaitingFor( "WelcomeModal" );
        while( SingletonKTBehavior<SignatureController>.WaitingFor( "WelcomeModal" ) ) yield return float.NegativeInfinity;
      }

      yield return Timing.WaitForSeconds( 0.25f );

      SingletonKTBehavior<SignatureView>.instance.AllowPixelCanvasInput( true );

      // One round per view button: ShowNextTutorialButton returns the name to wait for, and
      // ClickedButton releases it through Done.
      for( int i = 0; i < SingletonKTBehavior<SignatureView>.instance._buttons.Count; i++ )
      {
        yield return Timing.WaitForSeconds( 0.25f );
        string buttonName = SingletonKTBehavior<SignatureView>.instance.ShowNextTutorialButton();

        // Wait for the world (or button) to cancel us.
        SingletonKTBehavior<SignatureController>.StartWaitingFor( buttonName );
        while( SingletonKTBehavior<SignatureController>.WaitingFor( buttonName ) )
          yield return float.NegativeInfinity;

        yield return Timing.WaitForSeconds( 0.5f );
        // Draw and Text then wait for a tap on the lower area, which PixelCanvas reports from
        // SetColor and AddText. Zoom waits for the first drawn pixel of a stroke, which DoInput
        // reports.
        if( buttonName == "DrawButton" || buttonName == "TextButton" )
        {
          SingletonKTBehavior<SignatureView>.instance.ShowBottomTap( true );
          SingletonKTBehavior<SignatureController>.StartWaitingFor( "TappingBottom" );
          while( SingletonKTBehavior<SignatureController>.WaitingFor( "TappingBottom" ) ) yield return float.NegativeInfinity;
          SingletonKTBehavior<SignatureView>.instance.ShowBottomTap( false );
        }
        else if( buttonName == "ZoomButton" )
        {
          SingletonKTBehavior<SignatureView>.instance.ShowDragHand( true );
          SingletonKTBehavior<SignatureController>.StartWaitingFor( "Drawing" );
          while( SingletonKTBehavior<SignatureController>.WaitingFor( "Drawing" ) ) yield return float.NegativeInfinity;
          SingletonKTBehavior<SignatureView>.instance.ShowDragHand( false );
        }
        else if( buttonName == "UndoButton" )
        {
          // Wait a second for the ui to clear.
          yield return Timing.WaitForSeconds( 1f );
        }
      }
    }

    /// <summary>
    /// Called by PixelCanvas at the start of each stroke; it releases the Zoom step's wait.
    /// </summary>
    public void OnDrewWithFinger()
    {
      SingletonKTBehavior<SignatureController>.Done( "Drawing" );
    }

    /// <summary>
    /// Called by PixelCanvas on color or letter taps; it releases the wait in the Draw and Text
    /// steps.
    /// </summary>
    public void OnTappedBottom()
    {
      SingletonKTBehavior<SignatureController>.Done( "TappingBottom" );
    }

    public void ClickedButton( string buttonName )
    {
      SingletonKTBehavior<SignatureView>.instance.PlaySoundForButton( buttonName );
      SingletonKTBehavior<SignatureController>.Done( buttonName ); // Else if you do a mode switch in tutorial.
    }

    // Leaves whatever ended the high-score flow: a COMPLETE or INELIGIBLE reply, remote scores
    // off, or a running demo timer (the last two show no modal).
    IEnumerator<float> HighScoresThenExit()
    {
      // Runs the high-score step to its end before starting the exit, both under _tag.
      yield return Timing.WaitUntilDone( ShowHighScores( SingletonKTBehavior<SignatureModel>.instance._hsScore, SingletonKTBehavior<SignatureModel>.instance._hsGame ), _tag );
      yield return Timing.WaitUntilDone( ExitRoutine(), _tag );
    }

    public void EnterDrawMode()
    {
      SingletonKTBehavior<SignatureView>.instance.EnterDrawMode( false );
    }

    public void EnterTextMode()
    {
      SingletonKTBehavior<SignatureView>.instance.EnterTextMode( false );
    }

    public void EnterFullScreenMode()
    {
      SingletonKTBehavior<SignatureView>.instance.EnterFullScreenMode( false );
    }

    public void SwapBG()
    {
      var nextBG = SingletonKTBehavior<SignatureModel>.instance.GetNextBackground();
      SingletonKTBehavior<SignatureView>.instance.SwapBG( nextBG );
    }

    IEnumerator<float> ExitRoutine()
    {
      // Each finished signature consumes one unit of both signature goals before the achievement
      // wait.
      SingletonMonoBehavior<Goals>.instance.Consume( DBKey.GOAL_ROOM_SIGNATURE_CREATE, 1 );
      SingletonMonoBehavior<Goals>.instance.Consume( DBKey.GOAL_ROOM_SIGNATURE_CREATE_3X, 1 );

      yield return Timing.WaitUntilDone( WaitForAchievement(), _tag );

      // Nav back.
      var nextSCP = SceneSchedule.Next();
      // Tells the next scheduled scene that it was entered from here.
      nextSCP.Add( "fromSignatureScene", "yes" );

      // Demo mode is restored only when the model holds the exact string "yes".
      if( SingletonKTBehavior<SignatureModel>.instance._returningToDemo == "yes" )
        SingletonMonoBehavior<App>.instance._isInDemo = true;

      SingletonMonoBehavior<App>.instance.ChangeScene( nextSCP );
    }

    public void OnHitOK()
    {
      // Buttons are hidden and the signature is saved before either exit path starts.
      SingletonKTBehavior<SignatureView>.instance.ShowAllButtons( false, false );
      DB.SetPref( DBKey.SIG_SEE_TUTORIAL, "no" ); // Never view again.

      SingletonKTBehavior<SignatureModel>.instance.SaveSignature();

      if( SingletonKTBehavior<SignatureModel>.instance._needToSubmitHighScore )
      {
        // Drawing is locked while the high-score flow runs, then the exit follows.
        SingletonKTBehavior<SignatureView>.instance.EnableCanvasDrawing( false );
        Timing.RunCoroutine( HighScoresThenExit(), _tag );
      }
      else
        Timing.RunCoroutine( ExitRoutine(), _tag );
    }

    #region IControllable Implementation
    RoutineManager IControllable._routines { get { return _routines; } set { _routines = value; } }
    ModalCallback IControllable._highScoreCallback { get { return _highScoreCallback; } set { _highScoreCallback = value; } }
    ModalCallback IControllable._pauseMenuCallback { get { return _pauseMenuCallback; } set { _pauseMenuCallback = value; } }
    #endregion
  }
}
