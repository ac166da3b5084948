using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CustomAccessory : MonoBehaviour {


    public bool m_attachToFace =  false;

    //access to sprites
    SpriteTemplate[] m_sprites;

    //accessteomplates, stiff limb positions etc
    CharacterTemplateLimb[] m_limbs;

    public SpriteTemplate[] Sprites{
        get{return m_sprites;}
    }

     public CharacterTemplateLimb[] Limbs{
        get{return m_limbs;}
    }

    /// <summary>
    /// Must run before Limbs, Sprites or GetNumLimbs are used. Until then m_limbs is null.
    /// </summary>
    public void Init(){

        //init the accessory part, which is just the limbs at the moment
        m_limbs = GetComponentsInChildren<CharacterTemplateLimb>(true);

        //init stiff limb data
        int i = 0;

        // Inactive limbs are included too, because of the true argument above.
        for(i = 0; i < m_limbs.Length; ++i){
            m_limbs[i].Init();
        }

        //now the head part
        List<CustomAccessorySprite> equipSprites = new List<CustomAccessorySprite>();
        // Only children marked with CustomAccessorySprite count as swappable. Each one needs a
        // SpriteRenderer.
        transform.GetComponentsPrefab<CustomAccessorySprite>(equipSprites);

        m_sprites = null;

        if(equipSprites.Count > 0){
            m_sprites = new SpriteTemplate[equipSprites.Count];

            for(i = 0; i < equipSprites.Count; i++){
                m_sprites[i] = new SpriteTemplate();
                m_sprites[i].Init(equipSprites[i].GetComponent<SpriteRenderer>());
            }

        }
    }

    public int GetNumSprites(){
        // Sprites is null when no marked child was found, so this returns 0.
        return m_sprites.NotNull() ? m_sprites.Length : 0;
    }

    public int GetNumLimbs(){
        return m_limbs.Length;
    }
}
