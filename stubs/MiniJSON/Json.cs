// Stands in for the MiniJSON library (MiniJSON.Json): parsing and writing are handed to System.Text.Json.
// Deserialize gives Dictionary<string,object>, List<object>, long (integers), double, string, bool or null,
// and null for text that is not JSON. ToObject/ToObjectArray fill the game's classes by field name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace MiniJSON
{
	public static class Json
	{
		static readonly JsonSerializerOptions _options = new JsonSerializerOptions {
			IncludeFields = true,
			NumberHandling = JsonNumberHandling.AllowReadingFromString | JsonNumberHandling.AllowNamedFloatingPointLiterals,
		};

		public static object Deserialize(string json)
		{
			if (json == null)
				return null;
			try {
				using (JsonDocument doc = JsonDocument.Parse(json))
					return ToValue(doc.RootElement);
			}
			catch (JsonException) {
				return null;
			}
		}

		static object ToValue(JsonElement e)
		{
			switch (e.ValueKind) {
			case JsonValueKind.Object:
				var dict = new Dictionary<string, object>();
				foreach (JsonProperty p in e.EnumerateObject())
					dict[p.Name] = ToValue(p.Value);
				return dict;
			case JsonValueKind.Array:
				var list = new List<object>();
				foreach (JsonElement item in e.EnumerateArray())
					list.Add(ToValue(item));
				return list;
			case JsonValueKind.String:
				return e.GetString();
			case JsonValueKind.Number:
				long l;
				if (e.TryGetInt64(out l))
					return l;
				return e.GetDouble();
			case JsonValueKind.True:
				return true;
			case JsonValueKind.False:
				return false;
			default:
				return null;
			}
		}

		public static string Serialize(object obj)
		{
			using (var stream = new MemoryStream()) {
				using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
					Write(writer, obj);
				return Encoding.UTF8.GetString(stream.ToArray());
			}
		}

		static void Write(Utf8JsonWriter w, object value)
		{
			switch (value) {
			case null: w.WriteNullValue(); break;
			case string s: w.WriteStringValue(s); break;
			case bool b: w.WriteBooleanValue(b); break;
			case char c: w.WriteStringValue(c.ToString()); break;
			case float f: w.WriteNumberValue(f); break;
			case double d: w.WriteNumberValue(d); break;
			case decimal m: w.WriteNumberValue(m); break;
			case ulong u: w.WriteNumberValue(u); break;
			case IDictionary dict:
				w.WriteStartObject();
				foreach (DictionaryEntry entry in dict) {
					w.WritePropertyName(entry.Key.ToString());
					Write(w, entry.Value);
				}
				w.WriteEndObject();
				break;
			case IEnumerable list:
				w.WriteStartArray();
				foreach (object item in list)
					Write(w, item);
				w.WriteEndArray();
				break;
			default:
				if (value.GetType().IsPrimitive)
					w.WriteNumberValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
				else
					w.WriteStringValue(value.ToString());
				break;
			}
		}

		/// <summary>
		/// Fills the public fields and properties of obj named by the keys of data; other members keep their values.
		/// </summary>
		public static void ToObject(object obj, Dictionary<string, object> data)
		{
			if (obj == null || data == null)
				return;
			Type type = obj.GetType();
			object filled = JsonSerializer.Deserialize(Serialize(data), type, _options);
			foreach (FieldInfo f in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
				if (data.ContainsKey(f.Name))
					f.SetValue(obj, f.GetValue(filled));
			foreach (PropertyInfo p in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
				if (data.ContainsKey(p.Name) && p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0)
					p.SetValue(obj, p.GetValue(filled));
		}

		/// <summary>
		/// T is an array type; data is a deserialized list (or JSON text of one). Anything else gives null.
		/// </summary>
		public static T ToObjectArray<T>(object data) where T : class
		{
			string text = data as string;
			if (text != null)
				data = Deserialize(text);
			if (!(data is IList))
				return null;
			return JsonSerializer.Deserialize<T>(Serialize(data), _options);
		}
	}
}
