using UnityEngine;

public static class TransformUtils
{
    public static TransformData CopyData(Transform t)
    {
        return new TransformData(t.position, t.rotation, t.localScale, t.name);
    }

    /// <summary>
    /// Gives to the same world position and rotation, and the same local scale, as from.
    /// </summary>
    public static void PasteData(Transform from, Transform to)
    {
        PasteData(to, CopyData(from));
    }

    public static void PasteData(Transform t, TransformData data)
    {
        t.position = data._position;
        t.rotation = data._rotation;
        t.localScale = data._scale;
    }

    /// <summary>
    /// World bounds of the transform's renderer, and of its children's too when asked. With no
    /// renderer it is an empty box at the transform's position.
    /// </summary>
    public static Bounds Get3DBounds(Transform t, bool includeChildren)
    {
        Renderer[] renderers = includeChildren ? t.GetComponentsInChildren<Renderer>() : t.GetComponents<Renderer>();
        if (renderers.Length == 0)
        {
            return new Bounds(t.position, Vector3.zero);
        }
        Bounds b = renderers[0].bounds;
        for (int i = 1; i < renderers.Length; i++)
        {
            b.Encapsulate(renderers[i].bounds);
        }
        return b;
    }

    /// <summary>
    /// The first T on the transform or on one of its parents, or null.
    /// </summary>
    public static T FindInParent<T>(Transform t) where T : Component
    {
        while (t != null)
        {
            T found = t.GetComponent<T>();
            if (found != null)
            {
                return found;
            }
            t = t.parent;
        }
        return null;
    }

    /// <summary>
    /// Puts the transform and everything under it on the layer.
    /// </summary>
    public static void SetLayerRecursively(this Transform t, int layer)
    {
        t.gameObject.layer = layer;
        foreach (Transform child in t)
        {
            SetLayerRecursively(child, layer);
        }
    }

    /// <summary>
    /// Puts everything under the transform on the named layer, and the transform itself too
    /// when includeSelf. An unknown layer name changes nothing.
    /// </summary>
    public static void SetLayerRecursively(this Transform t, string layerName, bool includeSelf)
    {
        int layer = LayerMask.NameToLayer(layerName);
        if (layer < 0)
        {
            Debug.LogWarning("SetLayerRecursively: no layer named " + layerName);
            return;
        }
        if (includeSelf)
        {
            SetLayerRecursively(t, layer);
            return;
        }
        foreach (Transform child in t)
        {
            SetLayerRecursively(child, layer);
        }
    }

    public static void RecursivelyEnableRenderers(Transform t, bool state)
    {
        foreach (Renderer r in t.GetComponentsInChildren<Renderer>(true))
        {
            r.enabled = state;
        }
    }

    /// <summary>
    /// The sizeDelta that gives rt this rect size under its current anchors.
    /// </summary>
    public static Vector2 GetSizeDelta(Vector2 size, RectTransform rt)
    {
        // rect.size is sizeDelta plus the part stretched between the anchors.
        Vector2 anchorStretch = rt.rect.size - rt.sizeDelta;
        return size - anchorStretch;
    }

    /// <summary>
    /// The sizeDelta that gives rt the same rect size as target.
    /// </summary>
    public static Vector2 GetSizeDelta(RectTransform target, RectTransform rt)
    {
        return GetSizeDelta(target.rect.size, rt);
    }

    /// <summary>
    /// The anchoredPosition for a scroll view's content that brings one of its rows to the
    /// view's origin.
    /// </summary>
    public static Vector2 GetSnapScrollRectPosition(RectTransform row, RectTransform scrollRect, RectTransform content)
    {
        return (Vector2)scrollRect.InverseTransformPoint(content.position)
            - (Vector2)scrollRect.InverseTransformPoint(row.position);
    }

    /// <summary>
    /// A new object showing a white square one unit wide, hidden unless visible.
    /// Centred on its position, or with its bottom left corner there.
    /// </summary>
    public static GameObject MakeSquareSprite(bool visible, bool centered)
    {
        Texture2D tex = new Texture2D(1, 1);
        tex.SetPixel(0, 0, Color.white);
        tex.Apply();
        Vector2 pivot = centered ? new Vector2(0.5f, 0.5f) : Vector2.zero;
        GameObject go = new GameObject("Square");
        SpriteRenderer sr = go.AddComponent<SpriteRenderer>();
        sr.sprite = Sprite.Create(tex, new Rect(0, 0, 1, 1), pivot, 1f);
        sr.enabled = visible;
        return go;
    }

    /// <summary>
    /// The names from the root down to this transform, e.g. "Canvas/Window/Button".
    /// </summary>
    public static string GetHierarchyString(this Transform t)
    {
        string s = t.name;
        for (Transform p = t.parent; p != null; p = p.parent)
        {
            s = p.name + "/" + s;
        }
        return s;
    }
}
