using UnityEngine;
using Pixel2D;

/// <summary>
/// 生命周期事件映射：
/// - Awake --> OnRegisterSelf, OnInit
/// - OnEnable --> changed=true
/// - OnDisable -->
/// - OnDestroy --> OnDelete, OnUnregisterSelf
/// </summary>
public abstract class UIComponent : MonoBehaviour
{
    private GameObject mGo;
    private Transform mTrans;
    private bool mChanged = false;  // 控件状态发生了改变
    private bool mHasUpdate = false;
    private bool mHasLateUpdate = false;


    /// <summary>
    /// 控件是否实现了update接口？
    /// </summary>
    public bool hasUpdate
    {
        get { return mHasUpdate; }
        protected set { mHasUpdate = value; }
    }

    /// <summary>
    /// 控件是否实现了lateUpdate接口？
    /// </summary>
    public bool hasLateUpdate
    {
        get { return mHasLateUpdate; }
        protected set { mHasLateUpdate = value; }
    }

    /// <summary>
    /// UIElement的cachedGameObject属性。
    /// </summary>
    public GameObject cachedGameObject
    {
        get
        {
            if (mGo == null) mGo = gameObject;
            return mGo;
        }
    }

    /// <summary>
    /// UIElement的cachedTransform属性。
    /// </summary>
    public Transform cachedTransform
    {
        get
        {
            if (mTrans == null) mTrans = transform;
            return mTrans;
        }
    }

    /// <summary>
    /// Unity3D没有提供onActive、onDeactive、onEnable、onDisable这些组件生命周期的管理，所以自己写个。
    /// 当控件的激活状态发生改变，应该调用MarkAsChanged方法。
    /// </summary>
    /// <returns></returns>
    public bool actived
    {
        // Both the hierarchy activity and this component's enabled flag must hold; either being
        // off makes it inactive.
        get { return cachedGameObject.activeInHierarchy && enabled; }
    }

    /// <summary>
    /// 控件的状态发生变化。
    /// </summary>
    public bool changed
    {
        get
        {
            return mChanged;
        }
        protected set
        {
            mChanged = value;
        }
    }

    /// <summary>
    /// 获取当前控件所在的顶层句柄
    /// </summary>
    public UIRoot root
    {
        // Every component shares the single UIRoot instance rather than searching its parents.
        get { return UIRoot.Instance; }
    }



    /// <summary>
    /// Registration runs before OnInit, so subclasses such as UIElement can already reach the root
    /// during initialisation.
    /// </summary>
    protected void Awake()
    {
        // 向顶层注册自己
        OnRegisterSelf();

        // 执行初始化动作
        OnInit();
    }


    /// <summary>
    /// 用来跟踪componet对象的激活状态，如果是非激活状态，需要重设激活标志！
    /// </summary>
    protected void OnEnable()
    {
        // Every re-enable forces a refresh, because state may have changed while the component was
        // disabled.
        changed = true;
    }

    protected void OnDisable()
    {}


    /// <summary>
    /// 只有UI框架销毁时，才会触发该方法的执行。
    /// </summary>
    protected void OnDestroy()
    {
        // Derived cleanup runs while still registered; unregistering comes last, the reverse of
        // Awake.
        OnDelete();  // 执行衍生的控件的销毁动作

        // 清理自己的引用
        OnUnregisterSelf();
    }


    #region 向UI框架中自动注册和取消
    /// <summary>
    /// 向顶层注册自己。
    /// </summary>
    protected virtual void OnRegisterSelf()
    {
        root.Register(this);  // 向顶层驱动器注册自己
    }


    /// <summary>
    /// 取消注册。
    /// </summary>
    protected virtual void OnUnregisterSelf()
    {
        root.Unregister(this);
    }
    #endregion


    #region API接口区，因为跟平台相关，所以需要extension来实现。
    /// <summary>
    /// 用于手动控制组件状态发生了变化的控制器，需要调用这个方法来通知UI框架此控件的状态发生了变化。
    /// </summary>
    public virtual void MarkAsChanged()
    {
        changed = true;
    }
    #endregion



    #region 被UI框架驱动的入口
    /// <summary>
    /// 执行初始化动作的回调接口。
    /// </summary>
    protected virtual void OnInit()
    {}


    /// <summary>
    /// 执行销毁动作的回调接口。
    /// </summary>
    protected virtual void OnDelete()
    {}


    /// <summary>
    /// 更新数据的入口。
    /// </summary>
    public virtual void UIUpdate()
    {}


    /// <summary>
    /// 后更新数据的入口。
    /// </summary>
    public virtual void UILateUpdate()
    {}


    /// <summary>
    /// 刷新最终需要渲染的数据。
    /// </summary>
    public virtual void UIRefreshChanges()
    {
        // Subclasses that override this must clear changed themselves, or the component stays
        // marked dirty.
        changed = false;
    }
    #endregion
}
