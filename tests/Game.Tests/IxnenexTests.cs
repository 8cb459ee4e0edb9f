using Ixnenex;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class IxnenexTests
{
    public IxnenexTests()
    {
        Engine.Reset();
    }

    [Fact]
    public void DragAimsAndReleaseJumps_TheCameraKeepsFollowing()
    {
        // The scene: event system, world, camera, the player with its jump line, and the MVC object.
        new GameObject("EventSystem", typeof(EventSystem));
        new GameObject("World");
        var cam = new GameObject("Main Camera", typeof(Camera), typeof(CameraFollowPlayer)).GetComponent<Camera>();
        cam.orthographic = true;
        cam.orthographicSize = 5;
        var player = new GameObject("Player", typeof(Rigidbody2D), typeof(JumpingCharacter));
        player.GetComponent<JumpingCharacter>()._powerCurve = AnimationCurve.Linear(0, 0, 1, 10);
        new GameObject("JumpLine", typeof(LineRenderer), typeof(JumperPathView)).transform.SetParent(player.transform);
        new GameObject("MVC", typeof(VAModel), typeof(VAView), typeof(VAController));
        Engine.Step();

        Input.SetMouse(new Vector3(960, 540), true);
        Engine.Step();
        Assert.True(VAModel.instance._isAimingJump);
        Input.SetMouse(new Vector3(1200, 800), true);
        Engine.Step(10);
        Input.SetMouse(new Vector3(1200, 800), false);
        Engine.Step();

        Assert.False(VAModel.instance._isAimingJump);
        Vector2 v = player.GetComponent<Rigidbody2D>().velocity;
        // A quarter screen of drag is full power; x is halved.
        Assert.Equal(2.5f, v.x, 2);
        Assert.True(v.y > 4f);
        // The view still frames the player after aiming.
        player.transform.position = new Vector3(20, 0, 0);
        Engine.Step(30);
        Assert.True(cam.transform.position.x > 10f);
    }
}
