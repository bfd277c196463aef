/*
 * Keeps a generated Mesh on a MonoBehaviour's MeshFilter and sets the material on its
 * MeshRenderer. The constructor makes sure both components exist, the mesh property creates the
 * mesh on first use and reattaches it to the filter, and Release destroys it so the next access
 * builds a fresh one.
 */
using UnityEngine;

namespace Pixel2D
{
	[System.Serializable]
	public class UIMesh {

		[SerializeField] Mesh mMesh;
		[SerializeField] MeshFilter		mMeshFilter;
		[SerializeField] Renderer		mRenderer;

		public UIMesh(MonoBehaviour m) {
			mMeshFilter = m.GetComponent<MeshFilter>();
			if(mMeshFilter == null) {
				mMeshFilter = m.gameObject.AddComponent<MeshFilter>();
			}
			mRenderer = m.GetComponent<MeshRenderer>();
			if(mRenderer == null) {
				mRenderer = m.gameObject.AddComponent<MeshRenderer>();
			}
		}

		/// <summary>
		/// Returns null while either component reference is missing. Otherwise it recreates the
		/// mesh if it was released, and it reassigns the mesh whenever the filter holds a different
		/// one.
		/// </summary>
		public Mesh mesh {
			get {
				if(mMeshFilter == null || mRenderer == null) {
					return null;
				}
				if(mMesh == null) {
					mMesh = CreateMesh();
				}
				if(mMeshFilter.sharedMesh != mMesh) {
					mMeshFilter.sharedMesh = mMesh;
				}
				return mMesh;
			}
		}

		static Mesh CreateMesh()
		{
			return new Mesh
			{
				name = "[Generated] UIMesh"
			};
		}

		public void Release()
		{
			if(mMesh != null) {
				UITools.Destroy(mMesh);
			}
			mMesh = null;
		}

		static public void Clear(MonoBehaviour m)
		{
			MeshFilter f = m.GetComponent<MeshFilter>();
			if(f != null) {
				UITools.Destroy(f);
			}
			Renderer r = m.GetComponent<MeshRenderer>();
			if(r != null) {
				UITools.Destroy(r);
			}
		}

		public void UpdateMaterial(Material mat)
		{
			if(mRenderer.sharedMaterial != mat) {
				mRenderer.sharedMaterial = mat;
			}
		}

		public void UpdateByAtlas(UIAtlas atlas)
		{
			UpdateMaterial(atlas == null ? null : atlas.material);
		}
	}
}
