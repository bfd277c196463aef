using UnityEngine;
using Pixel2D;

/// <summary>
/// One merged mesh with one material, on its own child object: the widgets' moved geometries are
/// appended, then written to the mesh together.
/// </summary>
[AddComponentMenu("")]
public sealed class UIDrawCall : MonoBehaviour
{
	Material mMaterial;
	UIMesh mMesh;
	Geometry mGeom = new Geometry();

	UIMesh mesh
	{
		get
		{
			if (mMesh == null || mMesh.mesh == null)
			{
				mMesh = new UIMesh(this);
			}
			return mMesh;
		}
	}

	public Material material
	{
		get { return mMaterial; }
		set
		{
			mMaterial = value;
			mesh.UpdateMaterial(value);
		}
	}

	/// <summary>
	/// A new draw call object under parent, placed at its origin and on its layer, so geometry in
	/// the parent's space shows unchanged.
	/// </summary>
	public static UIDrawCall Create(Transform parent, string name)
	{
		GameObject go = new GameObject(name);
		go.layer = parent.gameObject.layer;
		Transform t = go.transform;
		t.parent = parent;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		return go.AddComponent<UIDrawCall>();
	}

	/// <summary>
	/// Appends the widget's geometry as last updated (already in the parent's space).
	/// </summary>
	public void AddWidgetGeometry(UIWidget widget)
	{
		mGeom.Append(widget.geometry);
	}

	public void Clear()
	{
		mGeom.Clear();
		mGeom.needNormals = false;
	}

	public void UpdateMesh()
	{
		mGeom.Apply();
		mGeom.WriteToMesh(mesh.mesh);
	}

	void OnDestroy()
	{
		if (mMesh != null)
		{
			mMesh.Release();
		}
	}
}
