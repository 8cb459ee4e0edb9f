using UnityEngine;

namespace TroubleCat
{
    /// <summary>
    /// Fits the camera it sits on to the device. The scenes are laid out for a landscape 16:9
    /// phone, so on a fatter screen (an iPad is 4:3) the orthographic size grows until the laid-out
    /// width fits again: 4:3 gives 1.333 times the size. Thinner screens keep the size and show
    /// more at the sides.
    /// </summary>
    public class CameraDeviceModifier : KTBehavior
    {
        const DeviceType LaidOutFor = DeviceType.APPLE_IPHONE_LANDSCAPE;

        public void Init()
        {
            DeviceInfo info = DeviceDetector.GetInfo(false);
            if (!info.FatterThan(LaidOutFor))
            {
                return;
            }

            GetComponent<Camera>().orthographicSize *= DeviceDetector.GetThinness(LaidOutFor) / info._thinness;
        }
    }
}
