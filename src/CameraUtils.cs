using UnityEngine;

public static class CameraUtils
{
    /// <summary>
    /// What an orthographic camera sees, in world units: centred on the camera, flat in z.
    /// </summary>
    public static Bounds OrthographicBounds(this Camera camera)
    {
        float height = camera.orthographicSize * 2f;
        return new Bounds(camera.transform.position, new Vector3(height * camera.aspect, height, 0f));
    }

    /// <summary>
    /// What a perspective camera sees at depth units in front of it, in world units, for a
    /// camera looking along z.
    /// </summary>
    public static Bounds GetPerspectiveBounds(Camera camera, float depth)
    {
        float height = 2f * depth * Mathf.Tan(camera.fieldOfView * 0.5f * Mathf.Deg2Rad);
        Vector3 center = camera.transform.position + camera.transform.forward * depth;
        return new Bounds(center, new Vector3(height * camera.aspect, height, 0f));
    }

    /// <summary>
    /// World x/y under a screen position (pixels), seen through the main camera.
    /// </summary>
    public static Vector2 MouseClickToWorldPos(Vector2 screenPos)
    {
        return Camera.main.ScreenToWorldPoint(screenPos);
    }

    /// <summary>
    /// Screen pixels to 0..1 of the screen's width and height.
    /// </summary>
    public static Vector2 ToScreenPercent(Vector2 screenPx)
    {
        return new Vector2(screenPx.x / Screen.width, screenPx.y / Screen.height);
    }

    /// <summary>
    /// A screen-percent amount as world units of the given screen bounds. Only scales, so it
    /// suits deltas: (0.5, 0) is half the bounds' width.
    /// </summary>
    public static Vector2 FromScreenPercent(Bounds screenBounds, Vector2 percent)
    {
        return new Vector2(percent.x * screenBounds.size.x, percent.y * screenBounds.size.y);
    }

    /// <summary>
    /// The rect's four world corners: bottom left, top left, top right, bottom right.
    /// </summary>
    public static Vector3[] GetWorldCorners(this RectTransform rt)
    {
        Vector3[] corners = new Vector3[4];
        rt.GetWorldCorners(corners);
        return corners;
    }
}
