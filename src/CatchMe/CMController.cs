/*
 * Runs the level loop for this mode by pairing CMModel state with CMView visuals. Begin sets up
 * both singletons and starts GameRoutine under a tag made from this controller. For each level the
 * model hands out, the routine waits until the finger is in position. It then feeds finger
 * positions to the view while the finger stays in play and resets the attempt on finger-up, until
 * the model reports the level finished. The playing flag is shared with ForceNextLevel, which
 * clears it to end the current level early.
 */
using DG.Tweening;
using MEC;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

namespace CatchMe
{
  public class CMController : KTController<CMController>, IControllable
  {
    private string _tag;
    private bool playing = true;

    public void Begin(SceneChangeParams s)
    {
      _tag = Routines.GetTag(this, "catchcon");
      CMModel.instance.Init(s);
      CMView.instance.Init();
      Timing.RunCoroutine(GameRoutine(), _tag);
    }

    public void OnForceResetLevel()
    {
      CMModel.instance.OnResetLevel(); // resets here once; a forced finger-up flag would reset the next attempt again
      Chasable c = CMView.instance.GetCurrentChasable();
      CMView.instance.OnResetLevel(c);
    }

    /// <summary>
    /// Cleans up the current chasable and clears playing. GameRoutine sees this at its next check,
    /// leaves its inner loops and runs the win and level-complete steps as if the level had been
    /// caught.
    /// </summary>
    public void ForceNextLevel()
    {
      Chasable c = CMModel.instance.GetCurrentChasable();
      c.CleanUp();
      playing = false;
    }

    ///////////////////////////////////////////////////////

    public IEnumerator<float> GameRoutine()
    {
      while (CMModel.instance.NextLevel() != null)
      {
        ChaseLevel level = CMModel.instance.GetLevel();
        CMModel.instance.OnStartLevel(level);
        Chasable chasable = CMView.instance.OnStartLevel(level);
        CMModel.instance.SetCurrentChasable(chasable);

        // Set again for each level so that a level ended by ForceNextLevel does not end the next
        // one at once.
        playing = true;
        while (playing)
        {
          print("Started waiting for start of level");

          chasable.StartIdle();
          while (!CMModel.instance.IsFingerInPosition())
          {
            CMView.instance.Inactive_Update(chasable);
            yield return float.NegativeInfinity;
          }
          print("User touched down.");
          CMView.instance.OnFingerInPosition();

          bool isActive = false;
          // Exits when the finger leaves play or the level ends; the outer loop then waits for the
          // finger again unless playing went false.
          while (CMModel.instance._fingerInPlay && playing)
          {
            if (CMModel.instance.IsFingerDown())
            {
              Vector2 pos = CMModel.instance.GetFingerScreenPosition();
              if (!isActive)
              {
                isActive = true;
                CMView.instance.StartActive(chasable, pos);
              }
              CMView.instance.Active_Update(chasable, pos);
            }

            if (CMModel.instance.IsFingerUp())
            {
              CMModel.instance.OnResetLevel();
              CMView.instance.OnResetLevel(chasable);
            }

            playing = !CMModel.instance.IsLevelFinished(chasable);

            yield return 0f;
          }
          print("User finished touching.");
        }

        CMView.instance.OnPlayerWin();

        yield return Timing.WaitForSeconds(2f);

        CMModel.instance.OnLevelComplete();
        CMView.instance.OnLevelComplete();
      }
    }

    RoutineManager IControllable._routines
    {
      get { return _routines; }
      set { _routines = value; }
    }

    ModalCallback IControllable._highScoreCallback
    {
      get { return _highScoreCallback; }
      set { _highScoreCallback = value; }
    }

    ModalCallback IControllable._pauseMenuCallback
    {
      get { return _pauseMenuCallback; }
      set { _pauseMenuCallback = value; }
    }
  }
}
