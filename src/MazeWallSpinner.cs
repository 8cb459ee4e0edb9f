/*
 * Spins the object about z at _speed degrees per second, every frame, while Go(true) is in effect;
 * Init must run first to create the tag.
 */
using DG.Tweening;
using MEC;
using UnityEngine;


public class MazeWallSpinner : KTBehavior
{
  string _tag;

  public float _speed = 1f;

  public void Init()
  {
    _tag = Routines.GetTag(this, "spin");
  }

  public void Go(bool state)
  {
    Routines.Kill(_tag);
    if (state)
    {
      Timing.RunCoroutine(TimeUtils.DoUpdate(OnEveryFrame, this), _tag);
    }
  }

  private void OnEveryFrame()
  {
    transform.Rotate(0f, 0f, Time.deltaTime * _speed); 
  }
}
