/*
 * Geometry helpers for chasables that work in world space against the main camera's orthographic
 * bounds, which Init captures once and GetCorner reads.
 */
using DG.Tweening;
using MEC;
using UnityEngine;

namespace CatchMe
{
  public class ChasableUtils
  {
    private Bounds _camBounds;

    public void Init()
    {
      _camBounds = CameraUtils.OrthographicBounds(Camera.main);
    }

    public Vector3 GetFartherWorldPos(Vector3 fromPoint, Vector3 pointA, Vector3 pointB)
    {
      // Squared distances order the same way as true distances; on a tie pointB is returned.
      float distA = Mathf.Abs(Vector3.SqrMagnitude(fromPoint - pointA));
      float distB = Mathf.Abs(Vector3.SqrMagnitude(fromPoint - pointB));
      return distA > distB ? pointA : pointB;
    }

    public float DistFromDot(Camera cam, Vector2 pos, Transform dot)
    {
      Vector3 touchPos = FingerScreenToWorld(cam, pos, dot);
      Vector3 dotPos = dot.position;
      return Vector3.Distance(touchPos, dotPos);
    }

    public Vector3 FingerScreenToWorld(Camera cam, Vector2 pos, Transform dot)
    {
      // The ray origin at distance 0 is the world point under the screen position; z is replaced
      // by the dot's z so distances are measured in the dot's plane.
      Vector3 point = cam.ScreenPointToRay(new Vector3(pos.x, pos.y, 0f)).GetPoint(0f);
      point.z = dot.position.z;
      return point;
    }

    public Vector3 GetCorner(ScreenCorner c, float mult)
    {
      Vector3 point = Vector3.zero;
      switch (c)
      {
        case ScreenCorner.NE: point = new Vector3(_camBounds.max.x, _camBounds.max.y, 0); break;
        case ScreenCorner.NW: point = new Vector3(_camBounds.min.x, _camBounds.max.y, 0); break;
        case ScreenCorner.SE: point = new Vector3(_camBounds.max.x, _camBounds.min.y, 0); break;
        case ScreenCorner.SW: point = new Vector3(_camBounds.min.x, _camBounds.min.y, 0); break;
      }
      // Scales about the world origin, not the camera centre: a max of (8, 5) with mult 0.9 gives
      // (7.2, 4.5).
      point = Vector3.Scale(point, Vector3.one * mult);
      return point;
    }
  }
}
