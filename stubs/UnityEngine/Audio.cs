// Stand-in for the Unity engine: AudioClip (samples kept as floats, channels interleaved) and AudioType.
// No sound is played. WWW.GetAudioClip decodes WAV (PCM 8/16/24/32-bit, IEEE float); other data gives an
// empty clip and a warning (MP3 is decoded by the Mp3Sharp stand-in in stubs/Plugins, as the SDK does).
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{

    public sealed partial class AudioClip : Object
    {
        float[] m_Data = new float[0];
        int m_Samples;
        int m_Channels = 1;
        int m_Frequency = 44100;

        AudioClip() { }

        /// <summary>Samples per channel.</summary>
        public int samples { get { return m_Samples; } }
        public int channels { get { return m_Channels; } }

        [Obsolete("The _3D argument of AudioClip is deprecated. Use the spatialBlend property of AudioSource instead to morph between 2D and 3D playback.")]
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
        {
            return Create(name, lengthSamples, channels, frequency, stream);
        }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            if (channels <= 0) throw new ArgumentException("Number of channels in created clip must be greater than 0.");
            if (frequency <= 0) throw new ArgumentException("Frequency in created clip must be greater than 0.");
            if (lengthSamples < 0) throw new ArgumentException("Length of created clip must be larger than 0.");
            AudioClip clip = new AudioClip();
            clip.name = name;
            clip.m_Samples = lengthSamples;
            clip.m_Channels = channels;
            clip.m_Frequency = frequency;
            clip.m_Data = new float[(long)lengthSamples * channels];
            return clip;
        }

        /// <summary>Writes interleaved samples from offsetSamples (per channel) on; what doesn't fit is dropped.</summary>
        public bool SetData(float[] data, int offsetSamples)
        {
            if (data == null || offsetSamples < 0 || offsetSamples > m_Samples) return false;
            int start = offsetSamples * m_Channels;
            int n = Math.Min(data.Length, m_Data.Length - start);
            Array.Copy(data, 0, m_Data, start, n);
            return true;
        }

        /// <summary>Reads interleaved samples from offsetSamples (per channel) on, as many as fit in data.</summary>
        public bool GetData(float[] data, int offsetSamples)
        {
            if (data == null || offsetSamples < 0 || offsetSamples > m_Samples) return false;
            int start = offsetSamples * m_Channels;
            int n = Math.Min(data.Length, m_Data.Length - start);
            Array.Copy(m_Data, start, data, 0, n);
            return true;
        }

        /// <summary>A clip from a file's bytes: WAV is decoded; anything else gives an empty clip and a warning.</summary>
        internal static AudioClip FromFileData(string name, byte[] bytes)
        {
            AudioClip clip = FromWav(name, bytes);
            if (clip != null) return clip;
            Debug.LogWarning("AudioClip '" + name + "': the engine stand-in decodes WAV only; the clip is empty");
            AudioClip empty = new AudioClip();
            empty.name = name;
            return empty;
        }

        /// <summary>Decodes a RIFF WAVE file (PCM 8/16/24/32-bit or 32-bit float); null when it is none.</summary>
        internal static AudioClip FromWav(string name, byte[] bytes)
        {
            if (bytes == null || bytes.Length < 12) return null;
            if (Encoding.ASCII.GetString(bytes, 0, 4) != "RIFF" || Encoding.ASCII.GetString(bytes, 8, 4) != "WAVE") return null;
            int pos = 12, format = 0, channels = 0, rate = 0, bits = 0;
            int dataStart = -1, dataLen = 0;
            while (pos + 8 <= bytes.Length)
            {
                string id = Encoding.ASCII.GetString(bytes, pos, 4);
                int len = BitConverter.ToInt32(bytes, pos + 4);
                int body = pos + 8;
                if (len < 0 || body + len > bytes.Length) len = bytes.Length - body;
                if (id == "fmt " && len >= 16)
                {
                    format = BitConverter.ToUInt16(bytes, body);
                    channels = BitConverter.ToUInt16(bytes, body + 2);
                    rate = BitConverter.ToInt32(bytes, body + 4);
                    bits = BitConverter.ToUInt16(bytes, body + 14);
                    if (format == 0xFFFE && len >= 26) format = BitConverter.ToUInt16(bytes, body + 24);
                }
                else if (id == "data")
                {
                    dataStart = body;
                    dataLen = len;
                }
                pos = body + len + (len & 1);
            }
            if (dataStart < 0 || channels <= 0 || rate <= 0 || bits <= 0) return null;
            if (format != 1 && !(format == 3 && bits == 32)) return null;
            int bytesPer = bits / 8;
            if (bytesPer < 1 || bytesPer > 4) return null;
            int count = dataLen / bytesPer;
            float[] f = new float[count - count % channels];
            for (int i = 0; i < f.Length; i++)
            {
                int p = dataStart + i * bytesPer;
                if (format == 3) f[i] = BitConverter.ToSingle(bytes, p);
                else if (bytesPer == 1) f[i] = (bytes[p] - 128) / 128f;
                else if (bytesPer == 2) f[i] = BitConverter.ToInt16(bytes, p) / 32768f;
                else if (bytesPer == 3) f[i] = ((bytes[p] << 8 | bytes[p + 1] << 16 | bytes[p + 2] << 24) >> 8) / 8388608f;
                else f[i] = BitConverter.ToInt32(bytes, p) / 2147483648f;
            }
            AudioClip clip = Create(name, f.Length / channels, channels, rate, false);
            clip.SetData(f, 0);
            return clip;
        }
    }
}
