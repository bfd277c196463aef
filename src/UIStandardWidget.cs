/*
 * Base for widgets that draw in one of three ways: through their own UIMesh, through the nearest
 * ancestor UIBatchDraw when isBatch is set, or, while playing with isStatic set, through geometry
 * that a caller pulls with UpdateGeometry. In the last two cases the own mesh is emptied at init,
 * and OnAtlasChanged and UIRefreshChanges leave it alone.
 */
using UnityEngine;
using Pixel2D;

public abstract class UIStandardWidget : UIWidget, IBatchable, IStaticable
{
    UIMesh mMesh;
    UIBatchDraw mBatch;

    [SerializeField]
    bool mIsStatic;
    // 是否参与合并
    [SerializeField]
    bool mIsBatch;

    protected UIMesh mesh
    {
        get
        {
            // Rebuilt when the wrapper or its Unity mesh has been lost.
            if (mMesh == null || mMesh.mesh == null)
            {
                mMesh = new UIMesh(this);
            }
            return mMesh;
        }
    }

    public bool isStatic
    {
        get
        {
            return mIsStatic;
        }
    }

    public bool isBatch
    {
        get
        {
            return mIsBatch;
        }
        set
        {
            if (mIsBatch != value)
            {
                mIsBatch = value;
                if (mIsBatch)
                {
                    // Batched widgets draw through the batch, so their own mesh is emptied, and join
                    // the nearest one, as at init.
                    UIMesh.Clear(this);
                    batchDraw = FindBatch();
                }
                else
                {
                    batchDraw = null;
                    // Leaving the batch refills the widget's own mesh from the atlas.
                    mesh.UpdateByAtlas(atlas);
                }
            }
        }
    }

    public UIBatchDraw batchDraw
    {
        get
        {
            return mBatch;
        }
        set
        {
            // Reassigning the current batch does nothing, so a widget is never added twice. A
            // change leaves the old batch before joining the new one.
            if (mBatch != value)
            {
                if (mBatch != null)
                {
                    mBatch.RemoveWidget(this);
                }
                mBatch = value;
                if (mBatch != null)
                {
                    mBatch.AddWidget(this);
                }
            }
        }
    }

    protected override void OnInit()
    {
        // The static clear applies only in play mode, so in the editor static widgets keep their
        // own mesh and stay visible.
        if (isBatch || (Application.isPlaying && isStatic))
        {
            // 由于启用batch，清除模型
            UIMesh.Clear(this);
        }
        if (isBatch)
        {
            batchDraw = FindBatch();
        }
    }

    protected override void OnDelete()
    {
        if (mMesh != null)
        {
            mMesh.Release();
        }
        mMesh = null;
    }

    public virtual void UpdateGeometry(ref Matrix4x4 worldToParent, bool moved)
    {
        // Used for batch and static drawing. The change flag is consumed here, so each change is
        // reported to the caller once.
        UpdateGeometry(changed, ref worldToParent, moved, GetAtlasNeedNormals(), false);
        if (changed)
        {
            changed = false;
        }
    }

    public override void UIRefreshChanges()
    {
        if(isBatch)
        {
            // Returning before the reset keeps changed set for the batch's call to UpdateGeometry.
            return;
        }
        changed = false;
        if (!Application.isPlaying || !isStatic)
        {
            UpdateGeometry(true, GetAtlasNeedNormals(), true);
            mGeom.WriteToMesh(mesh.mesh);
        }
    }

    protected override void OnAtlasChanged()
    {
        if (isBatch ||(Application.isPlaying && isStatic))
        {
            return;
        }
        mesh.UpdateByAtlas(atlas); 
    }

    bool CheckBatch()
    {
        // Returns true when there is no batch, or when the batch is neither this object nor one of
        // its ancestors.
        if(batchDraw == null)
        {
            return true;
        }
        for(Transform tf = cachedTransform; tf != null; tf = tf.parent)
        {
            if(tf == batchDraw.cachedTransform)
            {
                return false;
            }
        }
        return true;
    }

    UIBatchDraw FindBatch()
    {
        // The search starts at this object and walks upward, so the nearest batch wins.
        for (Transform tf = cachedTransform; tf != null; tf = tf.parent)
        {
            UIBatchDraw batchDraw = tf.GetComponent<UIBatchDraw>();
            if (batchDraw != null)
            {
                return batchDraw;
            }
        }
        return null;
    }
}
