using System.Collections.Generic;
using UnityEngine;

namespace Pixel2D {
	/// <summary>
	/// Quads and triangles filled by a widget. The filled vertices stay as they were added;
	/// Apply builds the arrays written to a mesh, moving every vertex by the offset (the pivot)
	/// and then by the matrix (identity for a widget's own mesh, widget-to-batch when merged).
	/// </summary>
	public class Geometry {
		List<Vector3>	mVerts = new List<Vector3>();
		List<Vector2>	mUVs = new List<Vector2>();
		List<Color>		mColors = new List<Color>();
		List<Vector3>	mNormals = new List<Vector3>();
		List<int>		mTriangles = new List<int>();
		int				mStart;	// first vertex of the geometry begun last; triangle indices are relative to it

		Vector2			mOffset;
		Matrix4x4		mMatrix = Matrix4x4.identity;
		bool			mNeedNormals;

		Vector3[]		mOutVerts;
		Vector2[]		mOutUVs;
		Color[]			mOutColors;
		Vector3[]		mOutNormals;
		int[]			mOutTriangles;

		public Matrix4x4 matrix {
			get { return mMatrix; }
			set { mMatrix = value; }
		}

		public bool needNormals {
			get { return mNeedNormals; }
			set { mNeedNormals = value; }
		}

		/// <summary>
		/// Starts a new piece; AddTriangle indices count from its first vertex.
		/// </summary>
		public void BeginGeometry()
		{
			mStart = mVerts.Count;
		}

		public void AddVertice(Vector3 v, Vector2 uv, Color color)
		{
			mVerts.Add(v);
			mUVs.Add(uv);
			mColors.Add(color);
			mNormals.Add(Vector3.back);
		}

		public void AddTriangle(int i0, int i1, int i2)
		{
			mTriangles.Add(mStart + i0);
			mTriangles.Add(mStart + i1);
			mTriangles.Add(mStart + i2);
		}

		/// <summary>
		/// Closes the piece: triangles added afterwards without a new BeginGeometry index from the
		/// start of the whole geometry.
		/// </summary>
		public void EndGeometry()
		{
			mStart = 0;
		}

		public void Clear()
		{
			mVerts.Clear();
			mUVs.Clear();
			mColors.Clear();
			mNormals.Clear();
			mTriangles.Clear();
			mStart = 0;
		}

		public void SetOffset(Vector2 offset)
		{
			mOffset = offset;
		}

		public void Apply()
		{
			Apply(true);
		}

		/// <summary>
		/// With rebuild false the UVs, colours and triangles built last time are kept and only the
		/// vertex positions are moved again (new offset or matrix); they are rebuilt anyway when
		/// the vertex count no longer matches.
		/// </summary>
		public void Apply(bool rebuild)
		{
			int n = mVerts.Count;
			if(rebuild || mOutVerts == null || mOutVerts.Length != n) {
				mOutVerts = new Vector3[n];
				mOutUVs = mUVs.ToArray();
				mOutColors = mColors.ToArray();
				mOutTriangles = mTriangles.ToArray();
			}
			for(int i = 0; i < n; i ++) {
				Vector3 v = mVerts[i];
				v.x += mOffset.x;
				v.y += mOffset.y;
				mOutVerts[i] = mMatrix.MultiplyPoint3x4(v);
			}
			if(mNeedNormals) {
				mOutNormals = new Vector3[n];
				for(int i = 0; i < n; i ++) {
					mOutNormals[i] = mMatrix.MultiplyVector(mNormals[i]).normalized;
				}
			}
			else {
				mOutNormals = null;
			}
		}

		/// <summary>
		/// Appends the applied (moved) result of another geometry as plain vertices, so a draw
		/// call can merge many widgets into one mesh; normals are kept when the other has them.
		/// </summary>
		public void Append(Geometry g)
		{
			if(g.mOutVerts == null) {
				return;
			}
			int start = mVerts.Count;
			for(int i = 0; i < g.mOutVerts.Length; i ++) {
				mVerts.Add(g.mOutVerts[i]);
				mUVs.Add(g.mOutUVs[i]);
				mColors.Add(g.mOutColors[i]);
				mNormals.Add(g.mOutNormals != null ? g.mOutNormals[i] : Vector3.back);
			}
			for(int i = 0; i < g.mOutTriangles.Length; i ++) {
				mTriangles.Add(start + g.mOutTriangles[i]);
			}
			if(g.mOutNormals != null) {
				mNeedNormals = true;
			}
		}

		public void WriteToMesh(Mesh mesh)
		{
			if(mesh == null) {
				return;
			}
			if(mOutVerts == null) {
				Apply(true);
			}
			mesh.Clear();
			mesh.vertices = mOutVerts;
			mesh.uv = mOutUVs;
			mesh.colors = mOutColors;
			if(mOutNormals != null) {
				mesh.normals = mOutNormals;
			}
			mesh.triangles = mOutTriangles;
		}
	}
}
