using System;
using System.Collections.Generic;
using MEC;
using UnityEngine;

/// <summary>
/// Renders a camera into a texture at the end of the frame and hands the texture to a callback.
/// </summary>
public class ScreenshotHandler : KTBehavior
{
    string _tag;

    public void Init()
    {
        _tag = Routines.GetTag(this, "scha");
    }

    public void TakeScreenshot(int width, int height, Camera camera, Action<Texture2D> callback)
    {
        Timing.RunCoroutine(CaptureRoutine(width, height, camera, callback), Segment.EndOfFrame, _tag);
    }

    IEnumerator<float> CaptureRoutine(int width, int height, Camera camera, Action<Texture2D> callback)
    {
        // Waits for the end of this frame, so everything changed during it is in the picture.
        yield return Timing.WaitForOneFrame;

        RenderTexture rt = new RenderTexture(width, height, 24);
        RenderTexture previousTarget = camera.targetTexture;
        RenderTexture previousActive = RenderTexture.active;
        camera.targetTexture = rt;
        camera.Render();
        RenderTexture.active = rt;

        Texture2D screenshot = new Texture2D(width, height);
        screenshot.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        screenshot.Apply();

        camera.targetTexture = previousTarget;
        RenderTexture.active = previousActive;
        Destroy(rt);

        callback(screenshot);
    }
}
