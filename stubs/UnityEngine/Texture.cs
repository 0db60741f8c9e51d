// Stands in for Unity's engine: textures, shaders and materials (inert; they keep the values set on them).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TextureWrapMode { Repeat, Clamp }

	public class Texture : Object
	{
		public int width { get; set; }
		public int height { get; set; }
		public TextureWrapMode wrapMode { get; set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	public class Shader : Object
	{
		/// <summary>
		/// Always returns a new shader, unlike Unity, which gives null for a name it cannot find.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
		public static void WarmupAllShaders() { }
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> _properties = new Dictionary<string, object>();

		public Material(Shader shader) { this.shader = shader; }
		/// <summary>
		/// Leaves shader null, unlike Unity, which copies the source material's shader as well.
		/// </summary>
		public Material(Material source) { CopyPropertiesFromMaterial(source); }
		public Shader shader { get; set; }
		public Texture mainTexture { get; set; }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public int renderQueue { get; set; } = 2000;
		public void SetColor(string propertyName, Color value) { _properties[propertyName] = value; }
		Color GetColor(string propertyName) { return _properties.TryGetValue(propertyName, out object v) ? (Color)v : Color.white; }
		public void SetFloat(string propertyName, float value) { _properties[propertyName] = value; }
		public void CopyPropertiesFromMaterial(Material mat)
		{
			foreach (KeyValuePair<string, object> p in mat._properties) _properties[p.Key] = p.Value;
			mainTexture = mat.mainTexture;
			renderQueue = mat.renderQueue;
		}
	}
}
