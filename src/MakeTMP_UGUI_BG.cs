using TMPro;
using UnityEngine;

/// <summary>
/// Fits this background to a TextMeshProUGUI's text: as wide as the text runs (never wider than its
/// box), as tall as its lines, plus padding on each side, and moved by offset from the text.
/// </summary>
public class MakeTMP_UGUI_BG : MonoBehaviour
{
    public void Init(RectTransform text, Vector2 offset, Vector2 padding)
    {
        RectTransform rt = GetComponent<RectTransform>();
        TextMeshProUGUI tmp = text.GetComponent<TextMeshProUGUI>();
        float width = Mathf.Min(tmp.preferredWidth, text.rect.width);
        float height = tmp.preferredHeight;
        rt.sizeDelta = new Vector2(width, height) + padding * 2f;
        rt.anchoredPosition = text.anchoredPosition + offset;
    }
}
