// Stands in for Unity's engine: UnityEngine.ParticleSystem (nothing is emitted; a play is done at once
// unless it loops).
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		bool _playing;
		public float duration { get; set; }
		public bool loop { get; set; }
		public Color startColor { get; set; } = Color.white;
		public float startRotation { get; set; }
		public float startSize { get; set; } = 1f;
		public float startSpeed { get; set; } = 5f;
		public float startLifetime { get; set; } = 5f;
		public float playbackSpeed { get; set; } = 1f;
		public bool playOnAwake { get; set; } = true;
		public bool enableEmission { get; set; } = true;
		public bool isPlaying { get { return _playing && loop; } }
		public bool isStopped { get { return !isPlaying; } }
		public void Play(bool withChildren = true) { _playing = true; }
		public void Stop(bool withChildren = true) { _playing = false; }
		public void Pause(bool withChildren = true) { _playing = false; }
		public void Clear(bool withChildren = true) { }
	}
}
