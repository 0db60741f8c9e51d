// Stands in for Unity's engine: audio (inert; keeps the values set on it). A sound that does not loop
// is done at once; a looping one plays until stopped.
namespace UnityEngine
{
	public enum AudioRolloffMode { Logarithmic, Linear, Custom }

	public class AudioClip : Object
	{
		public float length { get; set; }
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
		{
			return new AudioClip { name = name, length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
		}
	}

	public class AudioSource : Behaviour
	{
		bool _playing;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;
		public float minDistance { get; set; } = 1f;
		public float maxDistance { get; set; } = 500f;
		public AudioRolloffMode rolloffMode { get; set; }
		public float time { get; set; }
		public bool isPlaying { get { return _playing && loop && clip != null; } }
		public void Play() { _playing = true; }
		public void Pause() { _playing = false; }
		public void Stop() { _playing = false; time = 0f; }
	}
}
