using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Draws the widgets that joined it (UIStandardWidget.batchDraw) as one mesh per material, in child
/// draw call objects, in this object's space. Every late update it moves the widgets that changed
/// or moved and rebuilds the meshes only when something did.
/// </summary>
[AddComponentMenu("Pixel2D/Batch Draw")]
public sealed class UIBatchDraw : UIComponent
{
	List<UIStandardWidget> mWidgets = new List<UIStandardWidget>();
	List<UIStandardWidget> mDrawn = new List<UIStandardWidget>();
	Dictionary<UIStandardWidget, Matrix4x4> mMatrices = new Dictionary<UIStandardWidget, Matrix4x4>();
	Dictionary<Material, UIDrawCall> mDrawCalls = new Dictionary<Material, UIDrawCall>();
	bool mDirty;

	protected override void OnInit()
	{
		hasLateUpdate = true;
	}

	/// <summary>
	/// A widget in the batch is drawn by it, so it stops drawing its own mesh.
	/// </summary>
	public void AddWidget(UIStandardWidget w)
	{
		if (!mWidgets.Contains(w))
		{
			mWidgets.Add(w);
			w.isBatch = true;
			mDirty = true;
		}
	}

	/// <summary>
	/// A widget leaving the batch draws its own mesh again.
	/// </summary>
	public void RemoveWidget(UIStandardWidget w)
	{
		if (mWidgets.Remove(w))
		{
			mMatrices.Remove(w);
			mDirty = true;
			if (w != null)
			{
				w.isBatch = false;
				w.MarkAsChanged();
			}
		}
	}

	public override void UILateUpdate()
	{
		Matrix4x4 worldToLocal = cachedTransform.worldToLocalMatrix;
		bool dirty = mDirty;
		mDirty = false;

		List<UIStandardWidget> drawn = new List<UIStandardWidget>();
		for (int i = mWidgets.Count - 1; i >= 0; i--)
		{
			if (mWidgets[i] == null)
			{
				// Destroyed widgets do not leave by themselves.
				mMatrices.Remove(mWidgets[i]);
				mWidgets.RemoveAt(i);
				dirty = true;
			}
		}
		foreach (UIStandardWidget w in mWidgets)
		{
			if (!w.actived)
			{
				continue;
			}
			drawn.Add(w);
			Matrix4x4 m = worldToLocal * w.cachedTransform.localToWorldMatrix;
			Matrix4x4 last;
			bool moved = !mMatrices.TryGetValue(w, out last) || last != m;
			if (moved || w.changed)
			{
				mMatrices[w] = m;
				w.UpdateGeometry(ref worldToLocal, moved);
				dirty = true;
			}
		}
		if (!dirty && SameWidgets(drawn, mDrawn))
		{
			return;
		}
		mDrawn = drawn;
		Rebuild();
	}

	static bool SameWidgets(List<UIStandardWidget> a, List<UIStandardWidget> b)
	{
		if (a.Count != b.Count)
		{
			return false;
		}
		for (int i = 0; i < a.Count; i++)
		{
			if (a[i] != b[i])
			{
				return false;
			}
		}
		return true;
	}

	void Rebuild()
	{
		foreach (UIDrawCall dc in mDrawCalls.Values)
		{
			dc.Clear();
		}
		foreach (UIStandardWidget w in mDrawn)
		{
			Material mat = w.GetMaterial();
			if (mat == null)
			{
				continue;
			}
			UIDrawCall dc;
			if (!mDrawCalls.TryGetValue(mat, out dc))
			{
				dc = UIDrawCall.Create(cachedTransform, "DrawCall " + mat.name);
				dc.material = mat;
				mDrawCalls.Add(mat, dc);
			}
			dc.AddWidgetGeometry(w);
		}
		// Draw calls left without widgets get an empty mesh.
		foreach (UIDrawCall dc in mDrawCalls.Values)
		{
			dc.UpdateMesh();
		}
	}
}
