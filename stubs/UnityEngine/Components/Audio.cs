// Stand-in for Unity's AudioSource, AudioClip, audio filters and Microphone: they keep their settings and play or record silence.

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        float[] data;

        // A blank placeholder (as Resources hands out) holds no samples.
        AudioClip() : this("", 0, 1, 44100) { }
        internal AudioClip(string name, int samples, int channels, int frequency)
        {
            this.name = name;
            this.samples = samples;
            this.channels = channels;
            this.frequency = frequency;
            data = new float[samples * channels];
        }

        public int samples { get; }
        public int channels { get; }
        public int frequency { get; }
        public float length => frequency > 0 ? (float)samples / frequency : 0f;

        // Copies samples from offsetSamples on, wrapping round the clip's end as Unity does for looping clips.
        public bool GetData(float[] buffer, int offsetSamples)
        {
            if (buffer == null || data.Length == 0) return false;
            for (int i = 0; i < buffer.Length; i++) buffer[i] = data[(offsetSamples * channels + i) % data.Length];
            return true;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get => volumeField; set => volumeField = Mathf.Clamp01(value); }
        float volumeField = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public void Play() { }
        public void Stop() { }
    }

    public sealed class AudioLowPassFilter : Behaviour
    {
        public float cutoffFrequency { get; set; } = 5000f;
    }

    public sealed class AudioHighPassFilter : Behaviour
    {
        public float cutoffFrequency { get; set; } = 5000f;
    }

    // No microphone is attached; a recording is a silent clip whose write head moves with the clock.
    public static class Microphone
    {
        static string recordingDevice;
        static float recordingStart;
        static AudioClip recording;

        public static string[] devices => new string[0];

        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            recordingDevice = deviceName ?? "";
            recordingStart = Time.realtimeSinceStartup;
            recording = new AudioClip("Microphone", lengthSec * frequency, 1, frequency);
            return recording;
        }

        public static void End(string deviceName)
        {
            if ((deviceName ?? "") == recordingDevice) { recording = null; recordingDevice = null; }
        }

        public static int GetPosition(string deviceName)
        {
            if (recording == null || (deviceName ?? "") != recordingDevice || recording.samples == 0) return 0;
            return (int)((Time.realtimeSinceStartup - recordingStart) * recording.frequency) % recording.samples;
        }
    }
}
