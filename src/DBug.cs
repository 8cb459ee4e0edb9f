using UnityEngine;

/// <summary>
/// Debug logging for callers that already decide whether to log.
/// </summary>
public static class DBug
{
    public static void print(object message)
    {
        Debug.Log(message);
    }
}
