using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The start: App boots through its eight setup tasks from the host's boot objects.
public class BootTests
{
    public BootTests()
    {
        Engine.Reset();
    }

    [Fact]
    public void BootCompletesAllEightTasksAndOpensTheFirstScheduledScene()
    {
        App app = Program.BuildBootObjects();
        Engine.Step(120);

        Assert.Equal(8, app._tasks.Count(t => t._complete));
        // A player build schedules the splash before _startScene.
        Assert.Equal(GameScene.Splash, app._currentScene);
        Assert.Equal("Splash", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void ExpiredBuildStaysOnTheLoadingSceneWithTheWayOnHidden()
    {
        // A build made 31 days ago, with the expiry check on.
        DB.SetPref(DBKey.LAST_BUILD_TIME, TimeUtils.GetUnixTime() - 31 * 86400L);
        App app = Program.BuildBootObjects();
        app._expiring = true;
        LoadingController loading = null;
        // The Loading scene's own objects, as the scene asset holds them.
        SceneManager.sceneLoaded += (scene, mode) =>
        {
            if (scene.name != "Loading") return;
            loading = new GameObject("MVC").AddComponent<LoadingController>();
            loading._msg = new GameObject("Message").AddComponent<TextMeshProUGUI>();
            loading._XButton = new GameObject("XButton");
        };
        Engine.Step(600);

        Assert.True(app._tasks.All(t => t._complete));
        Assert.Equal(GameScene.Loading, app._currentScene);
        Assert.Equal("Loading", SceneManager.GetActiveScene().name);
        Assert.False(loading._XButton.activeSelf);
        Assert.Contains("LOCKED OUT", loading._msg.text);
    }
}
