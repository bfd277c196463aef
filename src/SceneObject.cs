/*
 * Base for level objects that Player.OnCollide can find by collider. Subclasses add their
 * colliders to a static map shared by all instances and remove them with UnregisterCollider. Awake
 * and OnDestroy call the OnInit and OnDelete hooks.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class SceneObject : MonoBehaviour
{
    private static Dictionary<Collider, SceneObject> colliderMap = 
        new Dictionary<Collider, SceneObject>();

    public static SceneObject FindBy(Collider collider)
    {
        SceneObject obj;
        if(colliderMap.TryGetValue(collider, out obj))
        {
            return obj;
        }

        return null;
    }

    protected void RegisterCollider(Collider c)
    {
        // Dictionary.Add throws if the collider is already registered.
        colliderMap.Add(c, this);
    }

    protected void UnregisterCollider(Collider c)
    {
        colliderMap.Remove(c);
    }

    protected void Awake()
    {
        OnInit ();
    }

    protected void OnDestroy()
    {
        OnDelete ();
    }

    protected virtual void OnInit()
    {

    }

    protected virtual void OnDelete()
    {

    }

    public virtual void OnPlayerHit(Player p, ControllerColliderHit hit)
    {
    }

    public virtual void CopyProperties(SceneObject other)
    {
    }
}
