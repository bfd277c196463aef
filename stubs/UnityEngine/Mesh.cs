// Stand-in for Unity's Mesh, MeshFilter, Renderer and MeshRenderer (engine, not rebuilt): data kept, nothing drawn.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Only vertices, normals, one uv set, colors, one triangle list and bounds are kept. Unity's
	/// tangents, further uv sets, submeshes and RecalculateNormals are absent.
	/// </summary>
	public sealed class Mesh : Object
	{
		Vector3[] m_Vertices = new Vector3[0];
		Vector3[] m_Normals = new Vector3[0];
		Vector2[] m_Uv = new Vector2[0];
		Color[] m_Colors = new Color[0];
		int[] m_Triangles = new int[0];
		Bounds m_Bounds;

		public Mesh() { }

		internal Mesh CloneData()
		{
			Mesh m = new Mesh();
			m.name = name;
			m.m_Vertices = (Vector3[])m_Vertices.Clone();
			m.m_Normals = (Vector3[])m_Normals.Clone();
			m.m_Uv = (Vector2[])m_Uv.Clone();
			m.m_Colors = (Color[])m_Colors.Clone();
			m.m_Triangles = (int[])m_Triangles.Clone();
			m.m_Bounds = m_Bounds;
			return m;
		}

		// Getters hand out copies, as Unity does. A new vertex count drops per-vertex channels of the old size.
		public Vector3[] vertices
		{
			get { return (Vector3[])m_Vertices.Clone(); }
			set
			{
				Vector3[] v = value == null ? new Vector3[0] : (Vector3[])value.Clone();
				if (v.Length != m_Vertices.Length)
				{
					m_Normals = new Vector3[0]; m_Uv = new Vector2[0]; m_Colors = new Color[0];
				}
				m_Vertices = v;
			}
		}
		public Vector3[] normals { get { return (Vector3[])m_Normals.Clone(); } set { m_Normals = Channel(value, m_Normals, "normals"); } }
		public Vector2[] uv { get { return (Vector2[])m_Uv.Clone(); } set { m_Uv = Channel(value, m_Uv, "uv"); } }
		public Color[] colors { get { return (Color[])m_Colors.Clone(); } set { m_Colors = Channel(value, m_Colors, "colors"); } }

		T[] Channel<T>(T[] value, T[] old, string channel)
		{
			if (value == null || value.Length == 0) return new T[0];
			if (value.Length != m_Vertices.Length)
			{
				Debug.LogError("Mesh." + channel + " is out of bounds. The supplied array needs to be the same size as the Mesh.vertices array.");
				return old;
			}
			return (T[])value.Clone();
		}

		// Assigning triangles checks the indices and recalculates the bounds, as Unity does.
		public int[] triangles
		{
			get { return (int[])m_Triangles.Clone(); }
			set
			{
				int[] t = value == null ? new int[0] : value;
				if (t.Length % 3 != 0)
				{
					Debug.LogError("Failed setting triangles. The number of supplied triangle indices must be a multiple of 3.");
					return;
				}
				foreach (int i in t)
				{
					if (i < 0 || i >= m_Vertices.Length)
					{
						Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices.");
						return;
					}
				}
				m_Triangles = (int[])t.Clone();
				RecalculateBounds();
			}
		}

		public Bounds bounds { get { return m_Bounds; } set { m_Bounds = value; } }

		public void Clear()
		{
			m_Vertices = new Vector3[0]; m_Normals = new Vector3[0]; m_Uv = new Vector2[0];
			m_Colors = new Color[0]; m_Triangles = new int[0]; m_Bounds = new Bounds();
		}

		public void RecalculateBounds()
		{
			if (m_Vertices.Length == 0) { m_Bounds = new Bounds(); return; }
			Vector3 min = m_Vertices[0], max = m_Vertices[0];
			foreach (Vector3 v in m_Vertices) { min = Vector3.Min(min, v); max = Vector3.Max(max, v); }
			m_Bounds = new Bounds((min + max) * 0.5f, max - min);
		}
	}

	public sealed class MeshFilter : Component
	{
		Mesh m_Mesh;
		[NonSerialized] bool m_Owned;

		public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; m_Owned = false; } }

		// The first get gives this filter its own copy of the shared mesh (or a new empty one).
		public Mesh mesh
		{
			get
			{
				if (m_Mesh == null) { m_Mesh = new Mesh(); m_Owned = true; }
				else if (!m_Owned) { Mesh copy = m_Mesh.CloneData(); copy.name = m_Mesh.name + " Instance"; m_Mesh = copy; m_Owned = true; }
				return m_Mesh;
			}
			set { m_Mesh = value; m_Owned = true; }
		}
	}

	/// <summary>
	/// Holds a single material. Unity's materials and sharedMaterials arrays, bounds and isVisible
	/// are absent here.
	/// </summary>
	public class Renderer : Component
	{
		Material m_Material;
		bool m_Enabled = true;
		[NonSerialized] bool m_Instanced;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

		public Material sharedMaterial { get { return m_Material; } set { m_Material = value; m_Instanced = false; } }

		// The first get copies the shared material for this renderer alone; later gets return that copy.
		public Material material
		{
			get
			{
				if (!m_Instanced && m_Material != null)
				{
					Material copy = new Material(m_Material);
					copy.name = m_Material.name + " (Instance)";
					m_Material = copy;
					m_Instanced = true;
				}
				return m_Material;
			}
			set { sharedMaterial = value; }
		}
	}

	public class MeshRenderer : Renderer
	{
	}
}
