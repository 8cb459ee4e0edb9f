/*
 * Each scene change cancels the running countdown by tag and, if the new scene allows it, starts a
 * new one. When the countdown runs out with no mouse press and no jump in device acceleration, it
 * clears the database and loads the living room.
 */
using System.Collections.Generic;
using MEC;
using UnityEngine;

public class GameShowResetter : SingletonMonoBehavior<GameShowResetter>
{
  float _secondsPerReset = 30f;
  string _tag = "gameshowresetter";

  public void OnChangeScene( GameScene scene )
  {
    Timing.KillCoroutines( _tag );

    if( LivingRoomUtils.CanResetForGameShowFrom( scene ) )
      Timing.RunCoroutine( ResetRoutine( _secondsPerReset ), _tag );
  }

  public IEnumerator<float> ResetRoutine( float fuse )
  {
    print( "Resetting every: " + _secondsPerReset + " seconds." );
    float counter = fuse;
    float prevMag = 0f;

    while( true )
    {
      yield return Timing.WaitForSeconds( 0.05f );

      // The loop waits 0.05s between steps, so each step takes that much off the countdown.
      counter -= 0.05f;

      if( counter <= 0 )
      {
        DB.ClearAll();

        print( "RESET ALL, CLEARING." );

        SingletonMonoBehavior<App>.instance.ChangeScene( GameScene.LivingRoom );
        yield break;
      }

      var mag = Input.acceleration.sqrMagnitude;

      // A held press restarts the countdown. Otherwise a change above 0.2 in squared acceleration
      // restarts it, and only then moves the baseline, so slow drift adds up until it trips a
      // restart.
      if( Input.GetMouseButton( 0 ) )
        counter = fuse;
      else if( Mathf.Abs( mag - prevMag ) > 0.2f )
      {
        prevMag = mag;
        counter = fuse;
      }
    }
  }
}
