// Stand-in for the engine's audio (UnityEngine.AudioClip, AudioSource, Microphone): clips hold
// float samples. The devices are WAV files: what the speaker plays is written to speaker.wav in the
// data folder; the microphone hears a WAV file (MIC_WAV, or Microphone.Hear) as game time passes.
// As in the engine, clips and the microphone throw when called off the main thread.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        internal float[] _data;
        // Run before a read: the microphone fills its clip up to the present.
        internal Action _beforeRead;
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream) =>
            new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, _data = new float[lengthSamples * channels] };

        // Both lock the clip: the microphone fills it as time passes.
        public bool SetData(float[] data, int offsetSamples)
        {
            EngineLoop.MainThreadOnly("AudioClip.SetData");
            lock (this) Array.Copy(data, 0, _data, offsetSamples * channels, Math.Min(data.Length, _data.Length - offsetSamples * channels));
            return true;
        }

        public bool GetData(float[] data, int offsetSamples)
        {
            EngineLoop.MainThreadOnly("AudioClip.GetData");
            _beforeRead?.Invoke();
            lock (this) Array.Copy(_data, offsetSamples * channels, data, 0, Math.Min(data.Length, _data.Length - offsetSamples * channels));
            return true;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool mute { get; set; }

        /// <summary>The speaker: the clip, mixed to mono, is written to WavFile.speakerPath.</summary>
        public void PlayOneShot(AudioClip clip)
        {
            float[] data = new float[clip.samples * clip.channels], mono = new float[clip.samples];
            clip.GetData(data, 0);
            for (int i = 0; i < data.Length; i++) mono[i / clip.channels] += data[i] / clip.channels;
            WavFile.Write(WavFile.speakerPath, mono, clip.frequency);
        }
    }

    /// <summary>
    /// One device. While recording, its looping clip fills as game time passes with the WAV file it
    /// hears (silence without one, and after the file's end).
    /// </summary>
    public static class Microphone
    {
        static readonly object _lock = new object();
        static AudioClip _clip;
        static bool _loop;
        static double _startTime, _heardAt = double.NaN; // NaN: the file waits for Start
        static long _filled;
        static float[] _heard;

        public static string[] devices => new[] { "Stand-in Microphone" };

        /// <summary>
        /// Stand-in only: the microphone hears this WAV file (16-bit PCM, 44100 Hz) once, from now,
        /// or from the next Start when it is not recording.
        /// </summary>
        public static void Hear(string path)
        {
            float[] heard = WavFile.Read(path);
            lock (_lock)
            {
                Fill();
                _heard = heard;
                _heardAt = _clip == null ? double.NaN : Time.time;
            }
        }

        /// <summary>Starts recording; the file of MIC_WAV is heard from here when none was given.</summary>
        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            EngineLoop.MainThreadOnly("Microphone.Start");
            string env = Environment.GetEnvironmentVariable("MIC_WAV");
            lock (_lock)
            {
                if (_heard == null && !string.IsNullOrEmpty(env)) _heard = WavFile.Read(env);
                AudioClip clip = AudioClip.Create("Microphone", lengthSec * frequency, 1, frequency, false, false);
                clip._beforeRead = () => { lock (_lock) if (_clip == clip) Fill(); };
                _clip = clip;
                _loop = loop;
                _startTime = Time.time;
                _filled = 0;
                if (_heard != null && double.IsNaN(_heardAt)) _heardAt = _startTime;
                return clip;
            }
        }

        public static int GetPosition(string deviceName)
        {
            EngineLoop.MainThreadOnly("Microphone.GetPosition");
            lock (_lock)
            {
                if (_clip == null) return 0;
                Fill();
                return (int)(_filled % _clip.samples);
            }
        }

        public static bool IsRecording(string deviceName)
        {
            lock (_lock) return _clip != null;
        }

        public static void End(string deviceName)
        {
            EngineLoop.MainThreadOnly("Microphone.End");
            lock (_lock) _clip = null;
        }

        // A fresh engine: no recording, no file.
        internal static void Reset()
        {
            lock (_lock)
            {
                _clip = null;
                _heard = null;
                _heardAt = double.NaN;
            }
        }

        // Writes the samples recorded since the last fill, up to the present game time.
        static void Fill()
        {
            if (_clip == null) return;
            int length = _clip.samples, rate = _clip.frequency;
            long now = (long)(((double)Time.time - _startTime) * rate);
            if (!_loop) now = Math.Min(now, length);
            long heardFrom = _heard == null || double.IsNaN(_heardAt) ? long.MaxValue : (long)Math.Round((_heardAt - _startTime) * rate);
            lock (_clip)
                for (long s = Math.Max(_filled, now - length); s < now; s++)
                {
                    long i = s - heardFrom;
                    _clip._data[s % length] = i >= 0 && i < _heard.Length ? _heard[i] : 0f;
                }
            _filled = Math.Max(_filled, now);
        }
    }

    /// <summary>Stand-in only: 16-bit PCM WAV files, the speaker's and the microphone's.</summary>
    public static class WavFile
    {
        /// <summary>What the speaker played last: speaker.wav in the data folder.</summary>
        public static string speakerPath => Path.Combine(Application.persistentDataPath, "speaker.wav");

        public static void Write(string path, float[] samples, int frequency = 44100)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            using BinaryWriter w = new BinaryWriter(File.Create(path));
            w.Write("RIFF"u8);
            w.Write(36 + samples.Length * 2);
            w.Write("WAVEfmt "u8);
            w.Write(16);
            w.Write((short)1); // PCM
            w.Write((short)1); // mono
            w.Write(frequency);
            w.Write(frequency * 2);
            w.Write((short)2);
            w.Write((short)16);
            w.Write("data"u8);
            w.Write(samples.Length * 2);
            foreach (float f in samples) w.Write((short)Math.Round(Math.Clamp(f, -1f, 1f) * 32767));
        }

        /// <summary>The samples of a 16-bit PCM WAV file, its channels mixed to one.</summary>
        public static float[] Read(string path)
        {
            byte[] b = File.ReadAllBytes(path);
            int channels = 1;
            for (int p = 12; p + 8 <= b.Length; p += 8 + ((BitConverter.ToInt32(b, p + 4) + 1) & ~1))
            {
                string id = Encoding.ASCII.GetString(b, p, 4);
                if (id == "fmt ")
                {
                    channels = BitConverter.ToInt16(b, p + 10);
                    if (BitConverter.ToInt16(b, p + 8) != 1 || BitConverter.ToInt16(b, p + 22) != 16)
                        throw new InvalidDataException(path + ": not 16-bit PCM");
                }
                else if (id == "data")
                {
                    int frames = Math.Min(BitConverter.ToInt32(b, p + 4), b.Length - p - 8) / 2 / channels;
                    float[] samples = new float[frames];
                    for (int i = 0; i < frames * channels; i++)
                        samples[i / channels] += BitConverter.ToInt16(b, p + 8 + 2 * i) / 32767f / channels;
                    return samples;
                }
            }
            throw new InvalidDataException(path + ": no data");
        }
    }
}
