/*
 * Holds references to a source SpriteRenderer and its transform; ApplyTo copies the sprite,
 * material, sorting, colour and local transform onto another object. The values are read from the
 * source when ApplyTo runs, so later changes to the source show up in each copy.
 */
using UnityEngine;

//Important data from a sprite to copy. User must call Init to get valid save
public class SpriteTemplate
{
    private SpriteRenderer m_spriteRen;
    private Transform m_transform;

    public Transform Transform
    {
        get { return m_transform; }
    }

    public bool IsValid
    {
        get { return (m_transform != null); }
    }

    public void Init(Transform sprObj)
    {
        Init((sprObj!=null) ? sprObj.GetComponent<SpriteRenderer>() : null);
    }
    public void Init(SpriteRenderer sprObj)
    {
        // Both references are cleared first, so Init with null, or with a Transform that has no
        // SpriteRenderer, leaves the template invalid.
        m_spriteRen = null;
        m_transform = null;
        if (sprObj != null)
        {
            m_transform = sprObj.transform;
            if(m_transform != null)
            {
                m_spriteRen = sprObj;
            }
        }
    }

    /// <summary>
    /// These getters read the source renderer directly and need a successful Init.
    /// </summary>
    public string Name
    {
        get { return m_spriteRen.name; }
    }
    public Sprite Sprite
    {
        get { return m_spriteRen.sprite; }
    }
    public Material Material
    {
        get { return m_spriteRen.sharedMaterial; }
    }
    public Vector2 SpriteScale
    {
        get { return m_spriteRen.transform.localScale; }
    }
    public string SpriteLayer
    {
        get { return m_spriteRen.sortingLayerName; }
    }
    public int SortingOrder
    {
        get { return m_spriteRen.sortingOrder; }
    }
    /// <summary>
    /// Only x and y are kept; assigning this Vector2 to localPosition in ApplyTo sets z to 0.
    /// </summary>
    public Vector2 Position
    {
        get { return m_transform.localPosition; }
    }

    public void ApplyTo(Transform trans, bool ignorePosition = false)
    {
        // A null target is ignored; an invalid template or a target without a SpriteRenderer ends
        // with the target deactivated.
        if (trans != null)
        {
            if (m_transform != null && m_spriteRen != null)
            {
                if(!ignorePosition)
                    trans.localPosition = Position;

                trans.localRotation = m_transform.localRotation;
                trans.SetLocalScale2D(SpriteScale);

                SpriteRenderer targetSpriteRen = trans.gameObject.GetComponent<SpriteRenderer>();

                if (targetSpriteRen)
                {
                    if (targetSpriteRen.sharedMaterial != Material)
                        targetSpriteRen.sharedMaterial = Material;
                    targetSpriteRen.sprite = this.Sprite;
                    targetSpriteRen.sortingLayerName = SpriteLayer;
                    targetSpriteRen.sortingOrder = m_spriteRen.sortingOrder;
                    targetSpriteRen.color = m_spriteRen.color;
                    trans.gameObject.SetActive(true);
                    return;
                }
            }
            
            trans.gameObject.SetActive(false);
        }
    }
}
