/*
 * Forwards 2D trigger entries to whichever owner called Init; a fall-down owner takes priority
 * over a maze owner, and with neither set the hit is ignored.
 */
using DG.Tweening;
using UnityEngine;

namespace CatchMe
{
  public class MazeWallTrigger : KTBehavior
  {
    private Chasable_Maze _maze;
    private Chasable_FallDown _fallDown;

    public void Init(Chasable_Maze maze)
    {
      _maze = maze;
    }

    public void Init(Chasable_FallDown fallDown)
    {
      _fallDown = fallDown;
    }

    public void OnTriggerEnter2D(Collider2D c)
    {
      if (_fallDown != null)
      {
        _fallDown.HitWallTrigger(c);
      }
      else if (_maze != null)
      {
        _maze.HitMazeWallTrigger(c);
      }

    }

  }
}
