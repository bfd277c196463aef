// Stand-in for Unity's Material and Shader (engine, not rebuilt): named properties kept, nothing drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Shader : Object
	{
		static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();

		// Any shader name is known; the same name gives the same shader while it lives.
		public static Shader Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			Shader s;
			if (!found.TryGetValue(name, out s) || s == null)
			{
				s = new Shader();
				s.name = name;
				found[name] = s;
			}
			return s;
		}
	}

	public class Material : Object
	{
		Shader m_Shader;
		// Replaced, never changed in place, so a shallow copy (Instantiate) keeps its own values.
		Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
		Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();

		public Material(Shader shader)
		{
			m_Shader = shader;
			m_Colors["_Color"] = Color.white;
		}

		public Material(Material source)
		{
			name = source.name;
			m_Shader = source.m_Shader;
			m_Colors = source.m_Colors;
			m_Textures = source.m_Textures;
		}

		public Shader shader { get { return m_Shader; } set { m_Shader = value; } }

		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

		public void SetColor(string propertyName, Color c) { m_Colors = With(m_Colors, propertyName, c); }
		public Color GetColor(string propertyName) { Color c; return m_Colors.TryGetValue(propertyName, out c) ? c : Color.clear; }
		public void SetTexture(string propertyName, Texture t) { m_Textures = With(m_Textures, propertyName, t); }
		public Texture GetTexture(string propertyName) { Texture t; return m_Textures.TryGetValue(propertyName, out t) ? t : null; }

		static Dictionary<string, T> With<T>(Dictionary<string, T> d, string key, T value)
		{
			Dictionary<string, T> copy = new Dictionary<string, T>(d);
			copy[key] = value;
			return copy;
		}
	}
}
