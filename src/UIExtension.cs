/*
 * Base for edit-mode components bound to an atlas: it holds a serialized atlas, orders instances
 * by GameObject name, and exposes protected change hooks that the nested Internal class forwards
 * to.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
public abstract class UIExtension : MonoBehaviour, System.IComparable<UIExtension>
{
    [SerializeField] private UIAtlas mAtlas;


    public UIAtlas atlas
    {
        set
        {
            // Assigning the atlas calls no hook; OnAtlasChanged runs only when invoked through
            // Internal.
            mAtlas = value;
        }
        get
        {
            return mAtlas;
        }
    }


    public int CompareTo(UIExtension e)
    {
        // Culture-sensitive comparison of object names; a null argument throws.
        return string.Compare(name, e.name);
    }



    #region 内部方法

    protected virtual void OnAtlasChanged()
    {}

    protected virtual void OnCoordinatesChanged()
    {}

    protected virtual void OnSpriteRenamed(string name, string newname)
    {}
    #endregion



    /// <summary>
    /// Lets framework code outside the subclass chain trigger the protected hooks.
    /// </summary>
    internal class Internal
    {
        public static void OnAtlasChanged(UIExtension e)
        {
            e.OnAtlasChanged();
        }

        public static void OnCoordinatesChanged(UIExtension e)
        {
            e.OnCoordinatesChanged();
        }

        public static void OnSpriteRenamed(UIExtension e, string name, string newname)
        {
            e.OnSpriteRenamed(name, newname);
        }
    }
}
