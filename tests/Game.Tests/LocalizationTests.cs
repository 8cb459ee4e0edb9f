using TMPro;
using UnityEngine;
using Xunit;

// Translation's language change, reaching the text objects through their KTLocalize.
public class LocalizationTests
{
    public LocalizationTests()
    {
        Engine.Reset();
    }

    [Fact]
    public void NextLanguageReTextsTheLocalizedText()
    {
        var translation = new GameObject("Translation").AddComponent<Translation>();
        var label = new GameObject("Hint");
        var text = label.AddComponent<TextMeshProUGUI>();
        label.AddComponent<KTLocalize>()._translationKey = "GOAL_TEST_HINT";

        translation.ChangeLanguage(TLanguage.EN);
        Assert.Equal("Press K.", text.text);

        // The settings button: EN steps past the unsupported ES and RU to JA.
        translation.NextLanguage();

        Assert.Equal(TLanguage.JA, translation._currentLanguage);
        Assert.Equal("Kを押してね。", text.text);
    }
}
