using UnityEngine;
using UnityEngine.EventSystems;

public static class UIUtils
{
    /// <summary>
    /// True when the mouse, or any touch, is over a UI object of this event system.
    /// </summary>
    public static bool IsPointerOverGameObject(EventSystem eventSystem)
    {
        if (eventSystem == null)
        {
            return false;
        }
        if (eventSystem.IsPointerOverGameObject())
        {
            return true;
        }
        for (int i = 0; i < Input.touchCount; i++)
        {
            if (eventSystem.IsPointerOverGameObject(Input.GetTouch(i).fingerId))
            {
                return true;
            }
        }
        return false;
    }
}
