// Stands in for Unity's engine: what draws, plays or touches a device (inert; keeps the values set on it).
namespace UnityEngine
{
	public class Texture : Object { public int width { get; set; } public int height { get; set; } }
	public class Texture2D : Texture { public Texture2D(int width, int height) { this.width = width; this.height = height; } }
	public class Shader : Object { }
	public class Material : Object { public Material(Shader shader) { this.shader = shader; } public Shader shader { get; set; } }
	public class AudioClip : Object { }
	public class AnimationClip : Object { }
	public class Animation : Behaviour { }
	public class Collider : Component { }
	public class Renderer : Component { }
	public class Camera : Behaviour { }
	public class Rigidbody : Component { }
	public class AudioSource : Behaviour { }
	public class ParticleSystem : Component { }
}
