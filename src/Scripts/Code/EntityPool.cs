/*
 * Object pool for one prefab: inactive instances wait on a stack under a container transform, and
 * spawned ones are tracked in a list. Init creates PreAlloc instances. Spawn pops one, adding
 * AllocBlock more when the stack is empty, and Despawn or DespawnAll push instances back. Each
 * instance learns its pool in OnAllocate, which lets Despawn ignore objects from other pools.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class EntityPool
{
    [SerializeField]
    private EntityBase m_entityPrefab;

    public int PreAlloc = 8;
    /// <summary>
    /// Defaults to 0, so unless it is set in the inspector an exhausted pool makes Spawn return
    /// null.
    /// </summary>
    public int AllocBlock;

    private Stack<EntityBase> m_pool;
    private List<EntityBase> m_active;

    int SpawnCount;

    private Transform m_container;

    public GameObject Prefab
    {
        get { return m_entityPrefab.gameObject; }
    }

    public string PrefabName
    {
        get { if (m_entityPrefab.NotNull()) { return m_entityPrefab.name; } else { return string.Empty; } }
    }

    public bool IsValid
    {
        get { return (m_entityPrefab != null); }
    }

    public List<EntityBase>.Enumerator ActiveEntities
    {
        get { return m_active.GetEnumerator(); }
    }

    public bool Init(Transform parent)
    {
        if (m_entityPrefab != null)
        {
            m_container = parent;
            m_pool = new Stack<EntityBase>(PreAlloc);
            m_active = new List<EntityBase>(PreAlloc);

            Allocate(PreAlloc);
            return true;
        }

        return false;
    }

    private void Allocate(int count)
    {
        for (int i = 0; i < count; i++)
        {
            EntityBase newGo = GameObject.Instantiate(m_entityPrefab);
            // Numbering continues from the active count, e.g. prefab Spark with 3 active and a
            // block of 2 gives Spark3 and Spark4, so names can repeat.
            newGo.name = m_entityPrefab.name + (i + m_active.Count).ToString();
            newGo.OnAllocate(this);
            newGo.transform.parent = m_container.transform;
            newGo.gameObject.SetActive(false);
            newGo.transform.SetAbsolutePos2D(new Vector2(-9f, -9f));
            m_pool.Push(newGo);
        }
    }

    public EntityBase Pop()
    {
        EntityBase go = null;
        if (m_pool.Count > 0)
        {
            SpawnCount++;
            go = m_pool.Pop();
        }
        else
        {
            return null;
        }

        // The object is unparented here but left inactive; Spawn activates it.
        go.transform.parent = null;
        m_active.Add(go);
        return go;
    }

    public void Push(EntityBase go , bool dontRemove = false)
    {      
        go.transform.parent = m_container.transform;
        go.gameObject.SetActive(false);
        SpawnCount = Mathf.Max(SpawnCount - 1, 0);
        // DespawnAll passes true because removing from m_active during its foreach would break the
        // enumerator; it clears the list afterwards.
        if (!dontRemove)
        {
            m_active.Remove(go);
        }

        m_pool.Push(go);
    }

    public EntityBase Spawn()
    {
        if (m_pool.Count == 0)
            Allocate(AllocBlock);

        EntityBase go = Pop();
        if (go != null)
        {
            // Scale and rotation go back to the prefab's so a reused instance carries nothing over
            // from its last use; the entity's Init sets the position.
            go.transform.localScale = m_entityPrefab.transform.localScale;
            go.transform.localRotation = m_entityPrefab.transform.localRotation;
            go.gameObject.SetActive(true);
        }

        return go;
    }

    public void Despawn(GameObject go)
    {
        EntityBase be = go.GetComponentSafe<EntityBase>();
        if (be == null || be.ParentPool != this)
        {
            return;
        }

        Push(be);
    }

    internal void DespawnAll()
    {
        foreach (EntityBase go in m_active)
        {
            go.OnDespawn();
            Push(go, true);
            go.MarkDespawned();
        }

        m_active.Clear();
    }

    public EntityBase EntityPrefab
    {
        get { return m_entityPrefab; }
        set { m_entityPrefab = value; }
    }
}
