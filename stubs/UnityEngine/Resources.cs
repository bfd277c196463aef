// Stand-in for Unity's Resources and TextAsset (engine, not rebuilt): loads text files and JSON prefabs from the host's Resources folder, cached per path.
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		[NonSerialized] internal byte[] data = new byte[0];
		[NonSerialized] string textCache;
		internal TextAsset() { }
		public string text { get { return textCache ?? (textCache = Decode(data)); } }
		public byte[] bytes { get { return data; } }
		public override string ToString() { return text; }

		static string Decode(byte[] b)
		{
			using (var r = new StreamReader(new MemoryStream(b), Encoding.UTF8, true)) return r.ReadToEnd();
		}
	}

	public static class Resources
	{
		// While true every new Object is an asset: never updated, never awake, not found by FindObjectsOfType.
		internal static bool loadingAssets;
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
		static readonly string[] textExts = { ".txt", ".xml", ".bytes", ".json", ".csv" };
		static readonly string[] prefabExts = { ".prefab" };
		/// <summary>
		/// Only files with these extensions are found, so Load never returns a texture, audio clip,
		/// material or other asset kind here, unlike Unity, which loads any imported asset under
		/// Resources.
		/// </summary>
		static readonly string[] allExts = prefabExts.Concat(textExts).ToArray();

		internal static void Reset() { cache.Clear(); }

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		// A component type gives that component on the prefab root.
		public static Object Load(string path, Type systemTypeInstance)
		{
			Type type = systemTypeInstance ?? typeof(Object);
			string[] exts = type == typeof(TextAsset) ? textExts
				: (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)) ? prefabExts : allExts;
			string file = null;
			foreach (var ext in exts)
				if ((file = Resolve(path + ext)) != null) break;
			if (file == null) return null;
			Object asset;
			if (!cache.TryGetValue(file, out asset) || !asset) asset = Read(file);
			if (asset is GameObject && typeof(Component).IsAssignableFrom(type)) return ((GameObject)asset).GetComponent(type);
			return type.IsInstanceOfType(asset) ? asset : null;
		}

		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			var list = new List<Object>();
			foreach (var o in Engine.objects)
				if (!o.destroyed && type.IsInstanceOfType(o)) list.Add(o);
			return Engine.ToTypedArray(list, type);
		}

		static Object Read(string file)
		{
			bool was = loadingAssets;
			loadingAssets = true;
			try {
				if (file.EndsWith(".prefab", StringComparison.OrdinalIgnoreCase))
					return PrefabReader.Read(file, go => cache[file] = go);
				var ta = new TextAsset();
				ta.name = Path.GetFileNameWithoutExtension(file);
				ta.data = File.ReadAllBytes(file);
				cache[file] = ta;
				return ta;
			}
			finally { loadingAssets = was; }
		}

		// Resources paths are case-insensitive in Unity; an exact match is tried first.
		static string Resolve(string relative)
		{
			string full = Path.Combine(Host.resourcesPath, relative);
			if (File.Exists(full)) return Path.GetFullPath(full);
			string cur = Host.resourcesPath;
			var parts = relative.Replace('\\', '/').Split('/');
			for (int i = 0; i < parts.Length; i++) {
				if (!Directory.Exists(cur)) return null;
				string found = null;
				var entries = i == parts.Length - 1 ? Directory.GetFiles(cur) : Directory.GetDirectories(cur);
				foreach (var e in entries)
					if (string.Equals(Path.GetFileName(e), parts[i], StringComparison.OrdinalIgnoreCase)) { found = e; break; }
				if (found == null) return null;
				cur = found;
			}
			return Path.GetFullPath(cur);
		}
	}
}
