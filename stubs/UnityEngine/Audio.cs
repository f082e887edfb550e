// Stand-in for the Unity 4 engine's audio: clips read from PCM WAV data, sources that play silently on the game clock.
using System;
using System.Text;

namespace UnityEngine
{
	public enum AudioType { UNKNOWN, ACC, AIFF, IT, MOD, MPEG, OGGVORBIS, S3M, WAV, XM, XMA, VAG }
	public enum FFTWindow { Rectangular, Triangle, Hamming, Hanning, Blackman, BlackmanHarris }

	/// <summary>
	/// The outputSampleRate getter is fixed at 44100 in this stub, whereas Unity reports the rate
	/// that the device's audio mixer actually runs at.
	/// </summary>
	public sealed class AudioSettings
	{
		/// <summary>The phone's mixer rate.</summary>
		public static int outputSampleRate { get { return 44100; } }
	}

	public sealed class AudioListener : Behaviour { }

	public sealed class AudioClip : Object
	{
		int frames, channelCount = 1, rate = 44100, bits = 16, format = 1, offset;
		byte[] pcm;
		WWW source;

		/// <summary>A silent clip of lengthSamples samples per channel.</summary>
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D = false, bool stream = false)
		{
			// The _3D and stream arguments are ignored here, whereas Unity uses them to make the
			// clip positional or streamed.
			return new AudioClip { name = name, frames = lengthSamples, channelCount = channels, rate = frequency };
		}
		internal static AudioClip FromWav(string name, byte[] bytes)
		{
			var c = new AudioClip { name = name };
			return c.Parse(bytes) ? c : null;
		}
		internal static AudioClip FromWww(WWW www) { return new AudioClip { source = www }; }

		bool Ready
		{
			get {
				if (source != null && source.isDone) {
					if (source.error == null && !Parse(source.bytes)) Debug.LogWarning("Audio data from " + source.url + " is not a PCM WAV file");
					source = null;
				}
				return source == null;
			}
		}
		public bool isReadyToPlay { get { return Ready; } }
		public int samples { get { return Ready ? frames : 0; } }
		public int channels { get { return channelCount; } }
		public int frequency { get { return rate; } }
		public float length { get { return Ready ? (float)frames / rate : 0f; } }

		bool Parse(byte[] b)
		{
			if (b == null || b.Length < 12 || Encoding.ASCII.GetString(b, 0, 4) != "RIFF" || Encoding.ASCII.GetString(b, 8, 4) != "WAVE") return false;
			for (int p = 12; p + 8 <= b.Length;) {
				string id = Encoding.ASCII.GetString(b, p, 4);
				int len = BitConverter.ToInt32(b, p + 4);
				if (id == "fmt " && p + 24 <= b.Length) {
					format = BitConverter.ToUInt16(b, p + 8);
					channelCount = Math.Max(1, (int)BitConverter.ToUInt16(b, p + 10));
					rate = Math.Max(1, BitConverter.ToInt32(b, p + 12));
					bits = BitConverter.ToUInt16(b, p + 22);
				} else if (id == "data") {
					if (bits != 8 && bits != 16 && bits != 24 && bits != 32) return false;
					offset = p + 8;
					pcm = b;
					frames = Math.Min(len, b.Length - offset) / (channelCount * bits / 8);
					return true;
				}
				p += 8 + len + (len & 1);
			}
			return false;
		}

		internal float Sample(int frame, int channel)
		{
			if (pcm == null || frame < 0 || frame >= frames) return 0f;
			int i = offset + (frame * channelCount + Math.Min(channel, channelCount - 1)) * (bits / 8);
			switch (bits) {
				case 8: return (pcm[i] - 128) / 128f;
				case 16: return BitConverter.ToInt16(pcm, i) / 32768f;
				case 24: return (pcm[i] << 8 | pcm[i + 1] << 16 | pcm[i + 2] << 24) / 2147483648f;
				default: return format == 3 ? BitConverter.ToSingle(pcm, i) : BitConverter.ToInt32(pcm, i) / 2147483648f;
			}
		}
	}

	/// <summary>Plays nothing aloud; its playhead advances with the scaled game clock while playing.</summary>
	public sealed class AudioSource : Behaviour
	{
		[SerializeField] AudioClip m_Clip;
		public float volume = 1f;
		public bool loop, mute, playOnAwake = true;
		float pos, from;
		bool playing, seeked;

		public AudioClip clip { get { return m_Clip; } set { m_Clip = value; Stop(); } }

		float Head
		{
			get {
				if (!playing) return pos;
				float len = m_Clip == null ? 0f : m_Clip.length, t = pos + (Time.time - from) ;
				if (t < len) return t;
				if (loop && len > 0) return t % len;
				playing = false;
				return pos = 0f;
			}
		}
		public bool isPlaying { get { float h = Head; return playing; } }
		public float time
		{
			get { return Head; }
			set {
				pos = Mathf.Clamp(value, 0f, m_Clip == null ? 0f : m_Clip.length);
				from = Time.time;
				seeked = true;
			}
		}
		public int timeSamples
		{
			get { return m_Clip == null ? 0 : (int)(Head * m_Clip.frequency); }
			set { if (m_Clip != null) time = (float)value / m_Clip.frequency; }
		}

		/// <summary>Starts from the playhead (where Pause left it, or a time set since); restarts when already playing.</summary>
		public void Play()
		{
			if (m_Clip == null) return;
			float h = Head;
			pos = playing && !seeked ? 0f : h;
			from = Time.time;
			playing = true;
			seeked = false;
		}
		public void Pause()
		{
			pos = Head;
			playing = false;
		}
		public void Stop()
		{
			playing = seeked = false;
			pos = 0f;
		}

		void OnEnable() { if (playOnAwake) Play(); }
		void OnDisable() { Stop(); }

		/// <summary>The clip's samples just before the playhead (zeros when not playing), scaled by volume.</summary>
		public void GetOutputData(float[] samples, int channel)
		{
			bool on = isPlaying && !mute;
			int end = timeSamples;
			for (int i = 0; i < samples.Length; i++)
				samples[i] = on ? m_Clip.Sample(end - samples.Length + 1 + i, channel) * volume : 0f;
		}

		/// <summary>Magnitudes of a DFT over the 2 * samples.Length output samples before the playhead.</summary>
		public void GetSpectrumData(float[] samples, int channel, FFTWindow window)
		{
			// Any array length is accepted here, whereas Unity requires the samples array to be a
			// power of two from 64 to 8192.
			int n = samples.Length, m = 2 * n;
			var x = new float[m];
			GetOutputData(x, channel);
			var cos = new double[m];
			var sin = new double[m];
			for (int i = 0; i < m; i++) {
				double a = 2 * Math.PI * i / m, c = Math.Cos(2 * Math.PI * i / (m - 1));
				cos[i] = Math.Cos(a);
				sin[i] = Math.Sin(a);
				double w;
				switch (window) {
					case FFTWindow.Triangle: w = 1 - Math.Abs(2.0 * i / (m - 1) - 1); break;
					case FFTWindow.Hamming: w = 0.54 - 0.46 * c; break;
					case FFTWindow.Hanning: w = 0.5 - 0.5 * c; break;
					case FFTWindow.Blackman: w = 0.42 - 0.5 * c + 0.08 * Math.Cos(4 * Math.PI * i / (m - 1)); break;
					case FFTWindow.BlackmanHarris:
						w = 0.35875 - 0.48829 * c + 0.14128 * Math.Cos(4 * Math.PI * i / (m - 1)) - 0.01168 * Math.Cos(6 * Math.PI * i / (m - 1));
						break;
					default: w = 1; break;
				}
				x[i] *= (float)w;
			}
			for (int k = 0; k < n; k++) {
				double re = 0, im = 0;
				for (int i = 0; i < m; i++) {
					int j = (int)((long)k * i % m);
					re += x[i] * cos[j];
					im -= x[i] * sin[j];
				}
				samples[k] = (float)(Math.Sqrt(re * re + im * im) / n);
			}
		}
	}
}
