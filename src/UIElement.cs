/*
 * Base for controls that react to UI input. At initialization it registers its collider with the
 * root as leading to this listener, then runs OnInitElement; at deletion it runs OnDeleteElement
 * first and unregisters afterwards, so subclass cleanup still happens while the registration is in
 * place. Every event handler here does nothing, and canDrag, canDrop, canSelect and dragData
 * default to false or null, so subclasses override only what they use.
 */
using UnityEngine;

/// <summary>
/// 能够响应UI交互事件的控件基类。
/// 初始化时向顶层注册碰撞体对应的监听者，销毁时取消注册。
/// </summary>
public abstract class UIElement : UIComponent, UIEventListener
{
    /// <summary>
    /// 是否可拖曳。
    /// </summary>
    public virtual bool canDrag
    {
        // The empty setter discards assignments; a subclass must override both accessors to make
        // the flag settable.
        get { return false; }
        protected set {}
    }

    /// <summary>
    /// 是否可接受拖放。
    /// </summary>
    public virtual bool canDrop
    {
        get { return false; }
        protected set {}
    }

    /// <summary>
    /// 是否可选中。
    /// </summary>
    public virtual bool canSelect
    {
        get { return false; }
        protected set {}
    }

    /// <summary>
    /// 拖曳时携带的数据。
    /// </summary>
    public virtual object dragData
    {
        // Null unless a subclass overrides it to supply data carried by a drag.
        get { return null; }
        protected set {}
    }



    protected override void OnInit()
    {
        // Registration comes before OnInitElement, so subclass initialization runs with the
        // listener already registered.
        root.RegisterListener(collider, this);
        OnInitElement();
    }

    protected override void OnDelete()
    {
        OnDeleteElement();
        // The listener is unregistered last, after subclass cleanup has run.
        root.UnregisterListener(collider, this);
    }


    #region 衍生控件的初始化和销毁入口
    protected virtual void OnInitElement()
    {}

    protected virtual void OnDeleteElement()
    {}
    #endregion



    #region UI交互事件
    public virtual void OnUIMouseEnter(UIEventGenerator gen)
    {}

    public virtual void OnUIMouseOver(UIEventGenerator gen)
    {}

    public virtual void OnUIMouseExit(UIEventGenerator gen)
    {}

    public virtual void OnUIDragStart(UIEventGenerator gen)
    {}

    public virtual void OnUIDrag(UIEventGenerator gen)
    {}

    public virtual void OnUIDragEnd(UIEventGenerator gen)
    {}

    public virtual void OnUIDragEnter(UIEventGenerator gen, object dragData)
    {}

    public virtual void OnUIDragOver(UIEventGenerator gen, object dragData)
    {}

    public virtual void OnUIDragExit(UIEventGenerator gen, object dragData)
    {}

    public virtual void OnUIDragDrop(UIEventGenerator gen, object dragData)
    {}

    public virtual void OnUIMouseDown(UIEventGenerator gen, int button)
    {}

    public virtual void OnUIMouseUp(UIEventGenerator gen, int button)
    {}

    public virtual void OnUIMouseUpAsButton(UIEventGenerator gen, int button)
    {}

    public virtual void OnUISelect(UIEventGenerator gen)
    {}

    public virtual void OnScroll(UIEventGenerator gen, Vector2 delta)
    {}

    public virtual void OnUIKeyDown(UIEventGenerator gen, KeyCode keyCode)
    {}

    public virtual void OnUIKeyUp(UIEventGenerator gen, KeyCode keyCode)
    {}
    #endregion
}
