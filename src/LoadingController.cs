/*
 * Loading screen: Begin recolors each line of the version notes, hides the close button and starts
 * a half-second loop. The loop rebuilds the status text from the version, the expiry and the app's
 * task list. Once every task is complete it renders one last time and stops, showing the close
 * button, or a lockout message instead if the build has expired.
 */
using System.Collections.Generic;
using DG.Tweening;
using MEC;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class CreditsItem
{
  public Sprite _image;
  public string _nameKey;
  public string _jobKey;
}

public class LoadingController : KTController<LoadingController>, IControllable
{
  public TextMeshProUGUI _msg;
  [TextArea( 7, 10 )]
  public string _versionMSG;
  private string _reconstructedVersionNotes;
  public GameObject _XButton;

  string _tag;

  public void HitXButton()
  {
    // Stops tweens with the "loading" id before moving to the next scheduled scene.
    DOTween.Kill( "loading" );
    SingletonMonoBehavior<App>.instance.ChangeScene( SceneSchedule.Next() );
  }

  public override void Begin( SceneChangeParams s )
  {
    base.Begin( s );

    var parts = _versionMSG.Split( '\n' );

    _reconstructedVersionNotes = string.Empty;

    for( int i = 0; i < parts.Length; i++ )
    {
      // Each line gets a newline and its own color tag in front, so the rebuilt notes open with a
      // line break.
      var c = "\n<#" + ColorUtility.ToHtmlStringRGB( ColorUtils.Random( 0.5f, 1f ) ) + ">";
      _reconstructedVersionNotes += c + parts[i];
    }

    _tag = Routines.GetTag( this, "loco" );
    _XButton.SetActive( false );

    Timing.RunCoroutine( OnEveryFrame(), _tag );
  }

  public IEnumerator<float> OnEveryFrame()
  {
    // Truncates to two decimals once, before the loop: 3.456 becomes floor(345.6) = 345, then
    // 3.45.
    float days = Mathf.FloorToInt( Expiration._daysLeft * 100f ) / 100f;

    while( true )
    {
      yield return Timing.WaitForSeconds( 0.5f );
      _msg.text = "<#FFFFFF>LIVING ROOM\nVERSION: " + SingletonMonoBehavior<App>.instance._versionNickname + " (" + Application.version + ")\n";

      if( SingletonMonoBehavior<App>.instance._expiring )
        _msg.text += "Build expires in " + days + " days.\n";
      else
        _msg.text += "Build will never expire.\n";

      _msg.text += _reconstructedVersionNotes + "\n\n";

      _msg.text += "<#FFFFFF>PERFORMING TASKS:\n-";

      bool allFinished = true;

      for( int i = 0; i < SingletonMonoBehavior<App>.instance._tasks.Count; i++ )
      {
        var task = SingletonMonoBehavior<App>.instance._tasks[i];

        if( task._complete )
          _msg.text += " <#00FF00>";
        else
        {
          allFinished = false;
          _msg.text += " <#FF0000>";
        }

        _msg.text += task._name;
      }

      if( allFinished )
      {
        if( Expiration.HasExpired() )
          _msg.text += "\n\n<#FF0000>UH OH: Build expired " + Expiration._daysLeft + " days ago. Locked out!";
        else
          _XButton.SetActive( true );
      }

      // The color tags are built from uppercase hex, so uppercasing leaves them readable.
      _msg.text = _msg.text.ToUpper();

      // The check comes after the text is written, so the finished state is shown before the loop
      // ends.
      if( allFinished )
        yield break;
    }
  }

  #region IControllable Implementation
  RoutineManager IControllable._routines { get { return _routines; } set { _routines = value; } }
  ModalCallback IControllable._highScoreCallback { get { return _highScoreCallback; } set { _highScoreCallback = value; } }
  ModalCallback IControllable._pauseMenuCallback { get { return _pauseMenuCallback; } set { _pauseMenuCallback = value; } }
  #endregion
}
