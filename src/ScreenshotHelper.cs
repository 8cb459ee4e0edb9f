using System.IO;
using UnityEngine;

/// <summary>
/// Saves what is on screen as folder/file.png, making the folder first.
/// </summary>
public class ScreenshotHelper : MonoBehaviour
{
    public void MakeScreenshot(string folder, string file)
    {
        Directory.CreateDirectory(folder);
        string path = Path.Combine(folder, file + ".png");
        ScreenCapture.CaptureScreenshot(path);
        Debug.Log("SCREENSHOT: Saved " + path);
    }
}
