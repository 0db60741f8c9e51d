// Stands in for Unity's engine: renderers and meshes (inert; they keep the values set on them).
namespace UnityEngine
{
	public class Renderer : Component
	{
		Material[] _materials;

		public bool enabled { get; set; } = true;
		public bool castShadows { get; set; }
		public bool receiveShadows { get; set; }
		public Bounds bounds { get; set; }
		// Each renderer holds its own materials, made blank on first use as Unity instantiates them.
		public Material[] materials { get { return _materials ?? (_materials = new[] { new Material((Shader)null) }); } set { _materials = value; } }
		public Material material { get { return materials[0]; } set { materials = new[] { value }; } }
	}

	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }

	public class Mesh : Object { public Bounds bounds { get; set; } }

	public class MeshFilter : Component
	{
		Mesh _mesh;
		public Mesh mesh { get { return _mesh ?? (_mesh = new Mesh()); } set { _mesh = value; } }
	}
}
