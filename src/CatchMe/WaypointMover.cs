/*
 * Moves the ToMove child back and forth between children A and B without end once Go(true) runs;
 * Go always snaps it back to A first.
 */
using UnityEngine;
using DG.Tweening;

namespace CatchMe
{
  public class WaypointMover : KTBehavior
  {
    public Ease _easeType = Ease.InOutCubic;
    public float _speed = 1f;
    public float _delayBetween = 1f;
    public float _firstDelay;

    private Transform _a, _b, _toMove;
    private string _tag;
    private bool _hasMoved;

    public void Init()
    {
      _tag = Routines.GetTag(this, "wpm");
      _a = transform.Find("A");
      _b = transform.Find("B");
      _toMove = transform.Find("ToMove");
      Go(false);
    }

    public void Go(bool state)
    {
      Routines.Kill(_tag);
      _toMove.transform.position = _a.position;
      if (state)
      {
        Move(true);
      }
    }

    private void Move(bool toB)
    {
      // _speed is the tween duration in seconds; _firstDelay applies only to the very first move,
      // since _hasMoved never returns to false.
      _toMove.DOMove(toB ? _b.position : _a.position, _speed).SetDelay(!_hasMoved ? _firstDelay : _delayBetween).SetEase(_easeType).OnComplete(() =>
      {
        Move(!toB);
      }).SetId(_tag);
      _hasMoved = true;
    }
  }
}
