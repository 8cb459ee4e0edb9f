/*
 * Records the chosen microphone into a looping clip and reports a loudness level taken from its
 * newest samples. Recording starts on enable or when focus returns, and stops on disable or when
 * focus is lost.
 */
using UnityEngine;

public class BlowMicInput : MonoBehaviour {

    string _device;
    AudioClip _clipRecord;
    int _sampleWindow = 128;
    bool _isInitialized;

    /// <summary>
    /// Only stores the device name, which is read when recording starts, so call it before the
    /// component is enabled.
    /// </summary>
    public void Init(string deviceName) {
        _device = deviceName;
    }

    void InitMic() {
        // Loops a 3-second buffer at 15000 Hz, so the write position wraps back to 0 after 45000
        // samples.
        _clipRecord = Microphone.Start(_device, true, 3, 15000);
    }

    void StopMicrophone() {
        Microphone.End(_device);
    }

    public float GetLoudness() {
        float levelMax = 0;
        float[] waveData = new float[_sampleWindow];
        // The window ends one sample behind the write position. While that position is below 129,
        // including just after a wrap, the result is negative and loudness reads 0.
        int micPosition = Microphone.GetPosition(_device) - (_sampleWindow + 1);
        if (micPosition < 0) return 0;
        _clipRecord.GetData(waveData, micPosition);
        for (int i = 0; i < _sampleWindow; ++i) {
            // Squaring counts negative samples too; a sample of -0.5 gives 0.25.
            float wavePeak = waveData[i] * waveData[i];
            if (levelMax < wavePeak) {
                levelMax = wavePeak;
            }
        }
        return levelMax;
    }

    void OnEnable() {
        InitMic();
        _isInitialized = true;
    }

    void OnDisable() {
        StopMicrophone();
    }

    void OnDestory() {
        StopMicrophone();
    }

    void OnApplicationFocus(bool focus) {
        // This flag stops focus regain from starting a second recording after OnEnable has already
        // started one.
        if (focus && !_isInitialized) {
            InitMic();
            _isInitialized = true;
        }

        if (!focus) {
            StopMicrophone();
            _isInitialized = false;
        }
    }
}
