// Stand-in for Unity's prefab deserializer (engine, not rebuilt): builds a GameObject asset from the team's plain JSON prefab format.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	internal sealed class PrefabReader
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly HashSet<string> nodeKeys = new HashSet<string> { "name", "active", "tag", "layer", "position", "rotation", "scale", "components", "children" };
		static Dictionary<string, Type> componentTypes;

		readonly string file;
		GameObject root;
		readonly Dictionary<string, Object> inline = new Dictionary<string, Object>();
		readonly List<KeyValuePair<Component, JsonElement>> fills = new List<KeyValuePair<Component, JsonElement>>();

		PrefabReader(string file) { this.file = file; }

		internal static GameObject Read(string file, Action<GameObject> register)
		{
			var options = new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };
			using (var doc = JsonDocument.Parse(File.ReadAllText(file), options)) {
				var r = new PrefabReader(file);
				r.root = r.Node(doc.RootElement, null);
				register(r.root);
				foreach (var f in r.fills) r.Fill(f.Key, f.Value);
				return r.root;
			}
		}

		void Error(string message) { Debug.LogError(Path.GetFileName(file) + ": " + message); }

		GameObject Node(JsonElement e, Transform parent)
		{
			JsonElement v;
			var go = new GameObject(e.TryGetProperty("name", out v) ? v.GetString() : Path.GetFileNameWithoutExtension(file));
			go.transform.SetParentRaw(parent);
			if (e.TryGetProperty("active", out v)) go.SetActiveRaw(v.GetBoolean());
			if (e.TryGetProperty("tag", out v)) go.tag = v.GetString();
			if (e.TryGetProperty("layer", out v)) go.layer = v.GetInt32();
			if (e.TryGetProperty("position", out v)) go.transform.localPosition = (Vector3)Value(v, typeof(Vector3));
			if (e.TryGetProperty("rotation", out v)) go.transform.localRotation = Quaternion.Euler((Vector3)Value(v, typeof(Vector3)));
			if (e.TryGetProperty("scale", out v)) go.transform.localScale = (Vector3)Value(v, typeof(Vector3));
			foreach (var p in e.EnumerateObject())
				if (!nodeKeys.Contains(p.Name)) Error("unknown key '" + p.Name + "' on object " + go.name);
			if (e.TryGetProperty("components", out v)) {
				var claimed = new HashSet<Component>();
				foreach (var ce in v.EnumerateArray()) {
					JsonElement tn;
					string typeName = ce.TryGetProperty("type", out tn) ? tn.GetString() : null;
					Type type = typeName == null ? null : ComponentType(typeName);
					if (type == null) { Error("unknown component type '" + typeName + "' on " + go.name); continue; }
					// A component already added through [RequireComponent] (or the Transform) is filled, not duplicated.
					Component c = null;
					foreach (var existing in go.components)
						if (existing.GetType() == type && !claimed.Contains(existing)) { c = existing; break; }
					if (c == null) c = go.AddComponent(type);
					claimed.Add(c);
					fills.Add(new KeyValuePair<Component, JsonElement>(c, ce));
				}
			}
			if (e.TryGetProperty("children", out v))
				foreach (var ch in v.EnumerateArray()) Node(ch, go.transform);
			return go;
		}

		internal static Type ComponentType(string name)
		{
			Type t;
			if (componentTypes != null && componentTypes.TryGetValue(name, out t)) return t;
			componentTypes = new Dictionary<string, Type>();
			foreach (var asm in AppDomain.CurrentDomain.GetAssemblies()) {
				Type[] types;
				try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException ex) { types = ex.Types; }
				foreach (var ty in types) {
					if (ty == null || !typeof(Component).IsAssignableFrom(ty) || ty.IsAbstract) continue;
					Type prev;
					if (!componentTypes.TryGetValue(ty.Name, out prev) || (prev.Namespace != null && ty.Namespace == null)) componentTypes[ty.Name] = ty;
				}
			}
			componentTypes.TryGetValue(name, out t);
			return t;
		}

		// Every key sets a serialized field (public or [SerializeField], base classes included) or else a settable property.
		void Fill(object target, JsonElement obj)
		{
			Type type = target.GetType();
			foreach (var p in obj.EnumerateObject()) {
				if (target is Component && p.Name == "type") continue;
				var f = FindField(type, p.Name);
				if (f != null) { f.SetValue(target, Value(p.Value, f.FieldType)); continue; }
				// Unity's own deserializer never writes properties. Here, a key with no matching
				// serialized field falls back to any settable property, public or not, and runs
				// its setter.
				var prop = FindProperty(type, p.Name);
				if (prop != null) { prop.SetValue(target, Value(p.Value, prop.PropertyType)); continue; }
				Error(type.Name + " has no field or property '" + p.Name + "'");
			}
		}

		static FieldInfo FindField(Type type, string name)
		{
			for (var t = type; t != null && t != typeof(object); t = t.BaseType) {
				var f = t.GetField(name, Flags);
				if (f != null && Cloner.IsSerialized(f)) return f;
			}
			return null;
		}

		static PropertyInfo FindProperty(Type type, string name)
		{
			for (var t = type; t != null && t != typeof(object); t = t.BaseType) {
				var p = t.GetProperty(name, Flags);
				if (p != null && p.GetSetMethod(true) != null && p.GetIndexParameters().Length == 0) return p;
			}
			return null;
		}

		static float F(JsonElement a, int i, float def) { return i < a.GetArrayLength() ? a[i].GetSingle() : def; }

		object Value(JsonElement v, Type t)
		{
			try {
				// A JSON null leaves a reference-typed field null. Unity's serializer instead
				// gives plain serializable classes, arrays and lists an empty instance.
				if (v.ValueKind == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
				if (typeof(Object).IsAssignableFrom(t)) return Reference(v, t);
				if (t == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
				if (t.IsEnum) {
					if (v.ValueKind == JsonValueKind.String) return Enum.Parse(t, v.GetString(), true);
					return Enum.ToObject(t, v.GetInt64());
				}
				if (t == typeof(bool)) return v.ValueKind == JsonValueKind.True || (v.ValueKind == JsonValueKind.Number && v.GetDouble() != 0);
				if (t.IsPrimitive || t == typeof(decimal)) return Convert.ChangeType(v.GetDouble(), t, CultureInfo.InvariantCulture);
				if (v.ValueKind == JsonValueKind.Array) {
					if (t == typeof(Vector2)) return new Vector2(F(v, 0, 0), F(v, 1, 0));
					if (t == typeof(Vector3)) return new Vector3(F(v, 0, 0), F(v, 1, 0), F(v, 2, 0));
					if (t == typeof(Vector4)) return new Vector4(F(v, 0, 0), F(v, 1, 0), F(v, 2, 0), F(v, 3, 0));
					if (t == typeof(Quaternion)) return new Quaternion(F(v, 0, 0), F(v, 1, 0), F(v, 2, 0), F(v, 3, 1));
					if (t == typeof(Color)) return new Color(F(v, 0, 0), F(v, 1, 0), F(v, 2, 0), F(v, 3, 1));
					if (t == typeof(Color32)) return new Color32((byte)F(v, 0, 0), (byte)F(v, 1, 0), (byte)F(v, 2, 0), (byte)F(v, 3, 255));
					if (t == typeof(Rect)) return new Rect(F(v, 0, 0), F(v, 1, 0), F(v, 2, 0), F(v, 3, 0));
					if (t.IsArray || Cloner.IsList(t)) {
						Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
						return Cloner.NewList(t, et, v.GetArrayLength(), i => Value(v[i], et));
					}
				}
				if (v.ValueKind == JsonValueKind.Object) {
					object obj = Cloner.New(t);
					Fill(obj, v);
					return obj;
				}
			}
			catch (Exception e) when (!(e is OutOfMemoryException)) {
				Error("bad value " + v.GetRawText() + " for " + t.Name + ": " + e.Message);
				return t.IsValueType ? Activator.CreateInstance(t) : null;
			}
			Error("cannot read " + v.GetRawText() + " as " + t.Name);
			return t.IsValueType ? Activator.CreateInstance(t) : null;
		}

		// { "ref": path[, "component": type] } inside this prefab, { "resource": path }, or an inline { "asset": kind } placeholder.
		Object Reference(JsonElement v, Type t)
		{
			Object result = null;
			JsonElement p;
			if (v.ValueKind != JsonValueKind.Object) { Error("expected an object reference, got " + v.GetRawText()); return null; }
			if (v.TryGetProperty("ref", out p)) {
				string path = p.GetString();
				Transform tr = path.Length == 0 ? root.transform : root.transform.Find(path);
				if (tr == null) { Error("no object '" + path + "' for a reference"); return null; }
				JsonElement cn;
				if (v.TryGetProperty("component", out cn)) {
					Type ct = ComponentType(cn.GetString());
					result = ct == null ? null : tr.gameObject.GetComponent(ct);
				}
				else if (t == typeof(GameObject) || t == typeof(Object)) result = tr.gameObject;
				else if (typeof(Component).IsAssignableFrom(t)) result = tr.gameObject.GetComponent(t);
			}
			else if (v.TryGetProperty("resource", out p)) result = Resources.Load(p.GetString(), t);
			else if (v.TryGetProperty("asset", out p)) result = Asset(v, p.GetString());
			if (result == null || !t.IsInstanceOfType(result)) {
				Error("reference " + v.GetRawText() + " gives no " + t.Name);
				return null;
			}
			return result;
		}

		Object Asset(JsonElement v, string kind)
		{
			JsonElement p;
			string name = v.TryGetProperty("name", out p) ? p.GetString() : "";
			Object a;
			if (inline.TryGetValue(kind + "/" + name, out a)) return a;
			float length = v.TryGetProperty("length", out p) ? p.GetSingle() : 1f;
			switch (kind) {
			case "Texture2D":
				a = new Texture2D(v.TryGetProperty("width", out p) ? p.GetInt32() : 256, v.TryGetProperty("height", out p) ? p.GetInt32() : 256);
				break;
			case "Material":
				var mat = new Material(Shader.Find(v.TryGetProperty("shader", out p) ? p.GetString() : "Diffuse"));
				if (v.TryGetProperty("mainTexture", out p)) mat.mainTexture = (Texture)Value(p, typeof(Texture));
				if (v.TryGetProperty("color", out p)) mat.color = (Color)Value(p, typeof(Color));
				a = mat;
				break;
			case "AudioClip":
				int freq = v.TryGetProperty("frequency", out p) ? p.GetInt32() : 44100;
				a = AudioClip.Create(name, Math.Max(1, (int)Math.Round(length * freq)), 1, freq, false);
				break;
			case "AnimationClip":
				var clip = new AnimationClip();
				clip.length = length;
				clip.wrapMode = v.TryGetProperty("loop", out p) && p.GetBoolean() ? WrapMode.Loop : WrapMode.Default;
				a = clip;
				break;
			case "Font":
				a = new Font(name);
				break;
			default:
				Error("unknown asset kind '" + kind + "'");
				return null;
			}
			a.name = name;
			inline[kind + "/" + name] = a;
			return a;
		}
	}
}
