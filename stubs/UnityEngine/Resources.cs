// Stands in for Unity's engine: UnityEngine.Resources and TextAsset, reading files under Engine.ResourcesPath.
//
// Resources.Load(path[, type]) looks for a file "<path>.<ext>":
// - "<path>.prefab" is a prefab view (below) and loads as an asset GameObject that Instantiate copies;
// - a ".png" file is a blank Texture2D of the image's size (its header's), ".jpg" a blank one, ".anim" an
//   AnimationClip, ".ogg"/".wav"/".mp3" an AudioClip;
// - any other file is a TextAsset (text and bytes).
// With no file, a Texture/Texture2D/Material/AudioClip/AnimationClip/GameObject asked for by type is a
// blank placeholder named after the path's last part; untyped, a path naming a "Texture" folder gives a
// blank Texture2D, one naming "Motion" a blank AnimationClip, any other a blank GameObject; a TextAsset
// path with no file gives null. The same path gives the same asset each time.
//
// Prefab view format (text, UTF-8). '#' starts a comment line; blank lines are skipped.
//   Name : Component, Component     an object and the types (simple class names) of its components
//   Name                            an object with no components but its Transform
// The first object line is the root. Indentation (tabs, or two spaces a level) makes an object the child
// of the nearest line above it with less indentation. "-Name" makes the object inactive (activeSelf false).
//   .Type.member = value             after an object line: sets a field or property of that object's
//                                   component of that type; value is text, a number, true/false, an enum
//                                   member name, or "@a/b" for the object at path a/b below the root
//                                   ("@" alone is the root) when the member is a GameObject or component,
//                                   or a Resources path when it is another asset (a clip, a texture);
//                                   a member of array type takes its elements separated by commas.
// Components of the stand-in assemblies (engine, NGUI, plugins) are added first on every object, then the
// game's own, deepest objects first; the settings are applied, and only then are the game components'
// references still null filled (see Placeholders), so that they find the named child or the ancestor's
// component that the view holds before a blank one is made.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		internal byte[] _bytes = new byte[0];
		public TextAsset() { }
		public TextAsset(string text) { _bytes = Encoding.UTF8.GetBytes(text); }
		public string text { get { return Encoding.UTF8.GetString(_bytes).TrimStart('\uFEFF'); } }
		public byte[] bytes { get { return _bytes; } }
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> _cache = new Dictionary<string, Object>();

		internal static void Clear() { _cache.Clear(); }

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static Object Load(string path, Type systemTypeInstance)
		{
			string key = path + "|" + systemTypeInstance.Name;
			if (_cache.TryGetValue(key, out Object cached) && cached) return cached;
			Object obj = LoadFile(path, systemTypeInstance);
			if (obj != null) obj.name = Path.GetFileName(path);
			_cache[key] = obj;
			return obj;
		}
		public static void UnloadUnusedAssets() { }

		static Object LoadFile(string path, Type type)
		{
			string full = Path.Combine(Engine.ResourcesPath, path);
			string dir = Path.GetDirectoryName(full), file = null;
			if (Directory.Exists(dir))
				foreach (string f in Directory.GetFiles(dir, Path.GetFileName(full) + ".*"))
					if (Path.GetFileNameWithoutExtension(f) == Path.GetFileName(full)) { file = f; break; }
			if (file == null) return Blank(path, type);
			switch (Path.GetExtension(file).ToLowerInvariant())
			{
				case ".prefab": return PrefabView.Build(File.ReadAllLines(file, Encoding.UTF8));
				case ".png": { byte[] b = File.ReadAllBytes(file); return new Texture2D(b[16] << 24 | b[17] << 16 | b[18] << 8 | b[19], b[20] << 24 | b[21] << 16 | b[22] << 8 | b[23]); }
				case ".jpg": return new Texture2D(2, 2);
				case ".anim": return new AnimationClip();
				case ".ogg": case ".wav": case ".mp3": return new AudioClip();
			}
			return type.IsAssignableFrom(typeof(TextAsset)) ? new TextAsset { _bytes = File.ReadAllBytes(file) } : null;
		}

		static Object Blank(string path, Type type)
		{
			if (type == typeof(Object)) type = path.Contains("Texture") ? typeof(Texture2D) : path.Contains("Motion") ? typeof(AnimationClip) : typeof(GameObject);
			if (type == typeof(GameObject)) { var go = new GameObject(Path.GetFileName(path)); go._asset = true; return go; }
			if (type == typeof(Texture) || type == typeof(Texture2D)) return new Texture2D(2, 2);
			if (type == typeof(Material)) return new Material((Shader)null);
			if (type == typeof(AudioClip)) return new AudioClip();
			if (type == typeof(AnimationClip)) return new AnimationClip();
			return null;
		}
	}

	// Builds a prefab view (format in the header above) into an asset GameObject.
	static class PrefabView
	{
		class Node { public int Depth; public GameObject Go; public string[] Types = new string[0]; public List<string> Sets = new List<string>(); }

		internal static GameObject Build(string[] lines)
		{
			var nodes = new List<Node>();
			var stack = new List<Node>();
			foreach (string raw in lines)
			{
				string line = raw.TrimEnd();
				string body = line.TrimStart();
				if (body.Length == 0 || body.StartsWith("#")) continue;
				if (body.StartsWith(".")) { nodes[nodes.Count - 1].Sets.Add(body.Substring(1)); continue; }
				string indent = line.Substring(0, line.Length - body.Length);
				var node = new Node { Depth = indent.Replace("  ", "\t").Length };
				int colon = body.IndexOf(':');
				string name = (colon < 0 ? body : body.Substring(0, colon)).Trim();
				if (colon >= 0) node.Types = body.Substring(colon + 1).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
				bool inactive = name.StartsWith("-");
				node.Go = new GameObject(inactive ? name.Substring(1) : name);
				if (nodes.Count == 0) node.Go._asset = true;
				while (stack.Count > 0 && stack[stack.Count - 1].Depth >= node.Depth) stack.RemoveAt(stack.Count - 1);
				if (stack.Count > 0) node.Go.transform.SetParent(stack[stack.Count - 1].Go.transform, false);
				else if (nodes.Count > 0) throw new FormatException("prefab view: more than one root (" + name + ")");
				node.Go._activeSelf = !inactive;
				stack.Add(node);
				nodes.Add(node);
			}
			foreach (Node n in nodes)
				foreach (string t in n.Types)
				{
					Type type = FindType(t.Trim());
					if (Placeholders.IsStandIn(type) && n.Go.GetComponent(type) == null) n.Go.AddComponent(type);
				}
			var deepestFirst = new List<Node>(nodes);
			deepestFirst.Reverse();
			var games = new List<Component>();
			foreach (Node n in deepestFirst)
				foreach (string t in n.Types)
				{
					Type type = FindType(t.Trim());
					if (!Placeholders.IsStandIn(type)) games.Add(PlayerLoop.AddComponent(n.Go, type, false));
				}
			GameObject root = nodes[0].Go;
			foreach (Node n in nodes)
				foreach (string s in n.Sets) Assign(root, n.Go, s);
			foreach (Component c in games) Placeholders.Fill(c);
			return root;
		}

		static readonly Dictionary<string, Type> _types = new Dictionary<string, Type>();
		internal static Type FindType(string name)
		{
			if (_types.TryGetValue(name, out Type found)) return found;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types; }
				foreach (Type t in types)
					if (t != null && t.Name == name && typeof(Component).IsAssignableFrom(t)) return _types[name] = t;
			}
			throw new FormatException("prefab view: no component type " + name);
		}

		static void Assign(GameObject root, GameObject go, string line)
		{
			int eq = line.IndexOf('=');
			string[] target = line.Substring(0, eq).Trim().Split('.');
			string text = line.Substring(eq + 1).Trim();
			Component c = go.GetComponent(FindType(target[0]));
			MemberInfo[] ms = c.GetType().GetMember(target[1], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (ms.Length == 0) throw new FormatException("prefab view: no member " + target[0] + "." + target[1]);
			var field = ms[0] as FieldInfo;
			var prop = ms[0] as PropertyInfo;
			Type type = field != null ? field.FieldType : prop.PropertyType;
			object value;
			if (type.IsArray)
			{
				string[] items = text.Split(',');
				Array array = Array.CreateInstance(type.GetElementType(), items.Length);
				for (int i = 0; i < items.Length; i++) array.SetValue(Value(root, type.GetElementType(), items[i].Trim()), i);
				value = array;
			}
			else value = Value(root, type, text);
			if (field != null) field.SetValue(c, value); else prop.SetValue(c, value);
		}

		static object Value(GameObject root, Type type, string text)
		{
			if (text.StartsWith("@"))
			{
				Transform t = text.Length == 1 ? root.transform : root.transform.Find(text.Substring(1));
				return type == typeof(GameObject) ? (object)t.gameObject : t.GetComponent(type);
			}
			if (type == typeof(string)) return text;
			if (typeof(Object).IsAssignableFrom(type)) return Resources.Load(text, type);
			if (type.IsEnum) return Enum.Parse(type, text);
			return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
		}
	}
}
