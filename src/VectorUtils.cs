using UnityEngine;

public static class VectorUtils
{
    /// <summary>
    /// The point on the unit circle at this angle: 0 degrees is (1, 0), 90 is (0, 1).
    /// </summary>
    public static Vector2 GetUnitCirclePosition(float degrees)
    {
        float rad = degrees * Mathf.Deg2Rad;
        return new Vector2(Mathf.Cos(rad), Mathf.Sin(rad));
    }

    /// <summary>
    /// 1 or -1 on each axis, chosen at random.
    /// </summary>
    public static Vector3 GetRandomDirections()
    {
        return GetRandomDirections(1f, 1f, 1f);
    }

    /// <summary>
    /// Each axis of scale with a random sign.
    /// </summary>
    public static Vector3 GetRandomDirections(Vector3 scale)
    {
        return GetRandomDirections(scale.x, scale.y, scale.z);
    }

    public static Vector3 GetRandomDirections(float x, float y, float z)
    {
        return new Vector3(x * MathUtils.RandDirection(), y * MathUtils.RandDirection(), z * MathUtils.RandDirection());
    }

    /// <summary>
    /// Direction from one point to another as 0..360 degrees, measured clockwise from up:
    /// up is 0, right 90, down 180, left 270. GetUnitCirclePosition of the result, with x
    /// and y swapped, gives the direction back.
    /// </summary>
    public static float Get360Angle(Vector2 from, Vector2 to)
    {
        Vector2 d = to - from;
        float angle = Mathf.Atan2(d.x, d.y) * Mathf.Rad2Deg;
        if (angle < 0f)
        {
            angle += 360f;
        }
        return angle;
    }

    /// <summary>
    /// Even-odd test of a point against a polygon given by its corners in order.
    /// </summary>
    public static bool ContainsPoint(Vector2[] polygon, Vector2 point)
    {
        bool inside = false;
        for (int i = 0, j = polygon.Length - 1; i < polygon.Length; j = i++)
        {
            Vector2 a = polygon[i];
            Vector2 b = polygon[j];
            if ((a.y > point.y) != (b.y > point.y) &&
                point.x < (b.x - a.x) * (point.y - a.y) / (b.y - a.y) + a.x)
            {
                inside = !inside;
            }
        }
        return inside;
    }

    /// <summary>
    /// Where a world position lies inside screen bounds (e.g. CameraUtils.OrthographicBounds):
    /// (0, 0) at the bottom left corner, (1, 1) at the top right. Not clamped.
    /// </summary>
    public static Vector2 WorldObjPosToScreenPercent(Vector3 worldPos, Bounds screenBounds)
    {
        Vector3 size = screenBounds.size;
        return new Vector2(
            size.x == 0f ? 0f : (worldPos.x - screenBounds.min.x) / size.x,
            size.y == 0f ? 0f : (worldPos.y - screenBounds.min.y) / size.y);
    }

    /// <summary>
    /// Lerps Euler angles the short way round on each axis, e.g. 350 to 10 passes through 0.
    /// </summary>
    public static Vector3 AngleLerp(Vector3 from, Vector3 to, float t)
    {
        return new Vector3(
            Mathf.LerpAngle(from.x, to.x, t),
            Mathf.LerpAngle(from.y, to.y, t),
            Mathf.LerpAngle(from.z, to.z, t));
    }

    /// <summary>
    /// The transform's scale in world space, its own scale times all its parents'.
    /// </summary>
    public static Vector3 GetBoundsScale(Transform t)
    {
        return t.lossyScale;
    }
}
