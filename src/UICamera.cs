/*
 * Camera-side base for the UI framework, attached next to a Camera. It lazily caches that Camera,
 * keeps a changed flag that subclasses clear, converts between UI and screen points (unchanged by
 * default) and refreshes its registered anchors through UpdateAnchors.
 */
using UnityEngine;
using System.Collections.Generic;
using Pixel2D;

public abstract class UICamera : MonoBehaviour
{
    private Camera mCam;
    private bool mChanged;
    private List<UIAnchor> anchors = new List<UIAnchor>();

    public Camera cam
    {
        get
        {
            // The lookup runs again whenever the cache compares as null, such as after the Camera
            // component is destroyed.
            if (mCam == null)
                mCam = GetComponent<Camera>();
            return mCam;
        }
    }

    /// <summary>
    /// 摄像机渲染区域是否发生了变化？
    /// </summary>
    public bool changed
    {
        get {
            return mChanged;
        }
        protected set
        {
            mChanged = value;
        }
    }

    /// <summary>
    /// 将UI坐标转换为屏幕点坐标。对于固定尺寸的模式下，返回值跟参数相同。当是
    /// 自适应屏幕尺寸的模式下，在某些情况下，需要使用该接口重新计算点坐标。
    /// </summary>
    /// <param name="pt"></param>
    /// <returns></returns>
    public virtual Vector2 UIToScreenPoint(Vector2 pt)
    {
        return pt;
    }

    /// <summary>
    /// 同UIToScreenPoint的作用相反，用于将屏幕点坐标转换成UI坐标。
    /// </summary>
    /// <param name="pt"></param>
    /// <returns></returns>
    public virtual Vector2 ScreenToUIPoint(Vector2 pt)
    {
        return pt;
    }

    // for Internal
    public void AddAnchor(UIAnchor a)
    {
        // Duplicates are not checked, so an anchor added twice is refreshed twice, and Remove
        // drops only one occurrence.
        anchors.Add(a);
    }

    // for Internal
    public void RemoveAnchor(UIAnchor a)
    {
        anchors.Remove(a);
    }

    /// <summary>
    /// 用于手动更新UI框架的控制器，主要在摄像机区域发生变化之后调用。
    /// </summary>
    public virtual void MarkAsChanged()
    {
        changed = true;
    }


    protected void UpdateAnchors()
    {
        // Inactive anchors are skipped but stay listed; adding or removing anchors while this
        // foreach runs makes the List enumerator throw.
        foreach (UIAnchor a in anchors)
            if (a.actived)
                a.Refresh();
    }
}
