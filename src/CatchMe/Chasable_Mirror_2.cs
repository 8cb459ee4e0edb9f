/*
 * Moves the dot to a mirror of the finger position, kept inside bounds 95% the size of the camera
 * view. Hitting that edge while the filtered speed is above 5 stuns it: StunRoutine knocks it back
 * and spins it, then LerpReturn eases it back into tracking. Near the camera centre the dot fades
 * out and the level cannot be won. Active_Update and the two coroutines share _isStunned,
 * _currentLerp and _lastMirrorPosition.
 */
using DG.Tweening;
using MEC;
using System.Collections.Generic;
using UnityEngine;

namespace CatchMe
{
  public class Chasable_Mirror_2 : Chasable_Mirror
  {
    #region Variables

    private Vector3 _lastMirrorPosition;
    private AverageFilter _speed;
    private Bounds _inBounds; // The bounds where the chasable can go, a little smaller than the camera. 
    private string _stunTag, _lerpTag;
    private bool _isStunned;
    private float _currentLerp = 1f;

    #endregion

    // ================================================================================

    #region On Start

    public override void OnStartLevel()
    {
      base.OnStartLevel();
      _stunTag = Routines.GetTag(this, "stun");
      _lerpTag = Routines.GetTag(this, "lerp");
      _speed = new AverageFilter(5, 0);

      // Bounds is a struct, so this copy can shrink without changing _camBounds; the centre z
      // moves to the dot's plane so that Contains tests at the dot's own depth.
      _inBounds = _camBounds; // Set this level's in bounds to a little smaller than the camera. 
      _inBounds.extents *= 0.95f;
      _inBounds.center = new Vector3(_inBounds.center.x, _inBounds.center.y, _dot.position.z);
    }

    public override void OnReset()
    {
      Routines.Kill(_stunTag);
      _isStunned = false;
    }

    #endregion

    // ================================================================================

    #region Update

    public override void Inactive_Update()
    {
      base.Inactive_Update();
      _speed.Filter(0f);
    }

    private IEnumerator<float> StunRoutine(Vector3 direction)
    {
      float time = 0.75f;
      float dir = Random.value > 0.5f ? 1 : -1;
      // Random.Range on ints excludes 360, so the spin is 180 to 539 degrees in a random
      // direction.
      float newAngle = (180 + Random.Range(0, 360)) * dir;

      _dot.DOMove(_dot.position + direction * 0.5f, time).SetEase(Ease.OutCubic).SetId(_stunTag);
      _renderer.transform.DORotate(new Vector3(0, 0, newAngle), time * 1.5f).SetEase(Ease.OutCubic).SetId(_stunTag);
      yield return Timing.WaitForSeconds(time * 1.5f);
      Timing.RunCoroutine(LerpReturn(), _lerpTag);
      // Becomes the new reference point, so the next speed sample measures from where the stun
      // left the dot.
      _lastMirrorPosition = _dot.position;
      _isStunned = false;
    }

    private IEnumerator<float> LerpReturn()
    {
      _currentLerp = 0f;
      while (_currentLerp < 1f)
      {
        // Rises at 2 per second, so tracking is back at full strength in about half a second;
        // until then each frame covers only part of the gap to the target.
        _currentLerp += Time.deltaTime * 2f;
        yield return float.NegativeInfinity;
      }

      _currentLerp = 1f;
    }

    public override void Active_Update(Vector2 position)
    {
      if (_isStunned)
        return;

      Vector3 pos = _mainCamera.ScreenPointToRay(new Vector3(position.x, position.y, 0f)).GetPoint(0f);
      pos.z = _dot.position.z;
      Vector3 dotPos = _camBounds.center;
      dotPos.z = _dot.position.z;

      Vector3 finalPos = GetExactMirrorPosition(pos);
      Vector3 donePos = dotPos - finalPos;
      float dist = Vector3.Distance(donePos, Vector3.zero);
      float alpha = 1;
      SetCanWinLevel(dist > 2f);
      if (dist < 2f)
      {
        // Between distance 1 and 2 the dot fades linearly, so 1.5 gives alpha 0.5; at 1 or less it
        // is invisible.
        alpha = Mathf.Clamp01((dist - 1f) / 1f);
      }

      _renderer.color = new Color(1, 1, 1, alpha);

      float diff = (finalPos - _lastMirrorPosition).sqrMagnitude;
      float speed = _speed.Filter(diff);
      _dot.position = Vector3.Lerp(_dot.position, finalPos, _currentLerp);

      if (_inBounds.Contains(_dot.position) == false)
      {
        _dot.position = _inBounds.ClosestPoint(_dot.position); // Find the closet point within the bounds from this position, then set that as the position of this chaser.
        if (speed > 5f)
        {
          print(speed);
          _isStunned = true;
          Routines.Kill(_stunTag);
          Routines.Kill(_lerpTag);
          // The direction points from the target back to the clamped spot, so the knockback pushes
          // the dot inward.
          Timing.RunCoroutine(StunRoutine(_dot.position - finalPos), _stunTag);
        }
      }

      _lastMirrorPosition = _dot.position;
    }

    #endregion
  }
}
