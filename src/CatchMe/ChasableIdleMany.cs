/*
 * Idle reaction that jolts the object with a punch rotation in a random direction each time the
 * player's squared distance is reported, scaled by how close the player is, with a cooldown
 * between punches.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

namespace CatchMe
{
  public class ChasableIdleMany : MonoBehaviour, ChasableIdle
  {
    private bool _canPunch;
    private MinMax _punchRange = new MinMax(0f, 30f);
    private float _maxSqrDist = 100f;
    private MinMax _delayRange = new MinMax(6f, 0.25f);

    public void Init()
    {
      _maxSqrDist = CameraUtils.OrthographicBounds(Camera.main).extents.y;
      _maxSqrDist = Mathf.Pow(_maxSqrDist, 2);

      _canPunch = true;
    }

    private IEnumerator PunchIt(float percentClose)
    {
      _canPunch = false;

      float dir = Random.value > 0.5 ? 1 : -1;
      float punchAmt = _punchRange.GetLerped(percentClose) * dir;
      transform.DOPunchRotation(new Vector3(0, 0, punchAmt), _delayRange._max, 10, 1);
      yield return new WaitForSeconds(_delayRange.GetLerped(percentClose));
      _canPunch = true;
    }

    public void OnPlayerDistance(float sqrDist)
    {
      if (_canPunch == false)
        return;

      // Closeness runs from 0 at the camera's squared half-height to 1 at zero distance; with a
      // half-height of 5, a sqrDist of 5 gives InverseLerp(25, 0, 5) = 0.8.
      float perc = Mathf.InverseLerp(_maxSqrDist, 0f, Mathf.Abs(sqrDist));
      StopCoroutine("PunchIt");
      StartCoroutine("PunchIt", perc);
    }
  }
}
