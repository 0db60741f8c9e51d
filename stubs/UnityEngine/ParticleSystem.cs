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
		public bool isPlaying { get { return _playing && loop; } }
		public void Play(bool withChildren = true) { _playing = true; }
		public void Stop(bool withChildren = true) { _playing = false; }
	}
}
