/*
 * Merges the static widgets under this object into shared meshes once. At init it lists the
 * enabled widgets whose isStatic is true. On the first LateUpdate it pulls each one's geometry
 * into one UIDrawCall per atlas material, builds those meshes and destroys this component.
 */
using System.Collections.Generic;
using UnityEngine;
using Pixel2D;

/// <summary>
/// 静态合并Drawcall，在下一帧渲染时将静态物件构造的Mesh和Material添加到UIStaticDraw下管理
/// </summary>
[AddComponentMenu("Pixel2D/Static Draw")]
public sealed class UIStaticDraw : UIComponent
{
    bool isInited; // 是否已经完成初始化
    List<UIWidget> widgets = new List<UIWidget>();

    Dictionary<Material, UIDrawCall> mDrawCallMap = new Dictionary<Material, UIDrawCall>();

    protected override void OnInit()
    {
        var items = GetComponentsInChildren<UIWidget>();
        foreach (UIWidget widget in items)
        {
            if (!widget.enabled)
            {
                continue;
            }
            IStaticable staticable = widget as IStaticable;
            if (staticable != null && staticable.isStatic)
            {
                widgets.Add(widget);
            }
        }
        if (widgets.Count > 0)
        {
            hasLateUpdate = true;
        }
        else
        {
            // Set so that UILateUpdate has nothing left to do before the deferred Destroy takes
            // effect.
            isInited = true;
            Release();
        }
    }

    void Release()
    {
        Destroy(this);
    }

    public override void UILateUpdate()
    {
        if (isInited)
        {
            return;
        }
        isInited = true;
        // Geometry is expressed in this object's local space.
        Matrix4x4 worldToLocal = transform.worldToLocalMatrix;
        foreach (UIWidget widget in widgets)
        {
            // Widgets missing an atlas, material or texture are left out of every draw call.
            if (widget.atlas == null || widget.atlas.material == null || widget.atlas.texture == null)
            {
                continue;
            }
            IStaticable staticWidget = widget as IStaticable;
            staticWidget.UpdateGeometry(ref worldToLocal, false);                
            UIDrawCall drawCall;

            // Draw calls are keyed by material: three widgets on atlas A and one on B give two
            // draw calls.
            if (!mDrawCallMap.TryGetValue(widget.atlas.material, out drawCall))
            {
                drawCall = UIDrawCall.Create(transform, "DrawCall " + widget.atlas.material.name);
                drawCall.material = widget.atlas.material;
                mDrawCallMap.Add(widget.atlas.material, drawCall);
            }
            drawCall.AddWidgetGeometry(widget);
        }
        foreach(UIDrawCall drawCall in mDrawCallMap.Values)
        {
            // Meshes are built only after every widget has added its geometry.
            drawCall.UpdateMesh();
        }
        Release();
    }
}
