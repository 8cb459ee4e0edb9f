using TMPro;
using UnityEngine;

/// <summary>
/// Sits beside a TextMeshPro or TextMeshProUGUI and writes its translation key's text, in the
/// font that FontSettings picks for the current language. A localizer without a key keeps the
/// text it was given, and only has its font refreshed.
/// </summary>
public class KTLocalize : MonoBehaviour
{
    public string _translationKey = string.Empty;
    public string _fontSettingName;
    [HideInInspector] public TextMeshProUGUI _textUGUI;

    TextMeshPro _text3D;
    bool _initted;

    public void Init()
    {
        _initted = false;
        FindText();
        UpdateText();
    }

    void FindText()
    {
        if (_initted) return;
        _textUGUI = GetComponent<TextMeshProUGUI>();
        _text3D = GetComponent<TextMeshPro>();
        _initted = true;
    }

    /// <summary>
    /// Re-translates the key.
    /// </summary>
    public void UpdateText(bool log = false)
    {
        if (string.IsNullOrEmpty(_translationKey))
        {
            ApplyFont();
            return;
        }
        UpdateText(SingletonMonoBehavior<Translation>.instance.Get(_translationKey), log);
    }

    /// <summary>
    /// Writes text that is already translated.
    /// </summary>
    public void UpdateText(string text, bool log = false)
    {
        FindText();
        if (_textUGUI != null) _textUGUI.text = text;
        if (_text3D != null) _text3D.text = text;
        ApplyFont();
        if (log)
        {
            print("KTLOCALIZE: " + gameObject.name + " now reads: " + text);
        }
    }

    public void ChangeKeyAndUpdate(string key, bool log = false)
    {
        _translationKey = key;
        UpdateText(log);
    }

    void ApplyFont()
    {
        FindText();
        FontSettings settings = SingletonMonoBehavior<FontSettings>.instance;
        if (settings == null) return;
        string settingName = string.IsNullOrEmpty(_fontSettingName) ? "default" : _fontSettingName;
        KTFontSetting setting = settings.GetSetting(settingName, gameObject.name);
        if (setting == null || setting._sdfFont == null) return;
        if (_textUGUI != null) _textUGUI.font = setting._sdfFont;
        if (_text3D != null) _text3D.font = setting._sdfFont;
    }
}
