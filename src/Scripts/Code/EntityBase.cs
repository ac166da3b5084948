/*
 * Base component for pooled entities. Its pool is recorded once at allocation, and the cached
 * transform acts as the spawned flag: Init or InitSimple set it when the entity is taken into use,
 * and MarkDespawned clears it after Despawn returns the object to its pool.
 */
using UnityEngine;
using System;

public class EntityBase : MonoBehaviour
{
    protected Transform m_transform;
    private EntityPool m_parent;

    public Transform Transform
    {
        get { return m_transform; }
    }
    public Vector2 Position
    {
        get { if (m_transform.NotNull()) { return m_transform.position; } else { return new Vector2(0f, 0f); } }
    }
    public bool IsSpawned
    {
        get { return m_transform.NotNull(); }
    }
    public int InstanceId
    {
        get { return m_transform.GetInstanceID(); }
    }

    public virtual bool IsTemplated
    {
        get { return false; }
    }
    public virtual Type TemplateType
    {
        get { return null; }
    }

    /// <summary>
    /// EntityPool.Allocate calls this right after instantiation, before any spawn; subclasses
    /// override the parameterless overload.
    /// </summary>
    public void OnAllocate(EntityPool parent)
    {
        m_parent = parent;
        OnAllocate();
    }

    public virtual void OnAllocate()
    {

    }
    public EntityPool ParentPool
    {
        get { return m_parent; }
    }

    public void MarkDespawned()
    {
        m_transform = null;
    }

    public virtual void OnDespawn()
    {

    }

    public void Despawn()
    {
        // OnDespawn runs while the entity still counts as spawned; then the pool deactivates and
        // reclaims the object, and only after that is the transform cleared. A second call only
        // logs.
        if (m_transform.NotNull())
        {
            OnDespawn();
            m_parent.Despawn(this.gameObject);
            MarkDespawned();
        }
        else
        {
            Debug.LogError("EntityBase.Despawn Attempting double despawn on " + name);
        }
    }

    public virtual bool InitSimple()
    {
        m_transform = this.transform;
        return true;
    }

    public virtual bool Init(GameObject template, Vector3 pos, Quaternion rot)
    {
        m_transform = this.transform;
        // EntityPool.Pop unparents the object first, so these local values act as world values.
        m_transform.localPosition = pos;
        m_transform.localRotation = rot;
        return true;
    }
}
