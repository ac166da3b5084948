/*
 * Template component whose Id is its GameObject name, the key EntityClass hashes for lookup.
 */
using UnityEngine;

public class EntityTemplateBase : MonoBehaviour
{
    public EntityBase m_classOverride;
    

    public string Id
    {
        get { return name; }
    }

    public virtual void Init()
    {
    }
}
