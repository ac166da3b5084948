/*
 * Data for one kind of collectible: its visuals, the currency and amount it awards, movement and
 * collision behaviour, and the particle and sound to play.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using HeavyDutyInspector;

public class CollectibleTemplate : EntityTemplateBase {

    public Sprite[] m_sprite;
    public Sprite m_uiSprite;
    public string m_collectParticle = "explosion";
    public Collectible.Currency m_currency = Collectible.Currency.COIN;
    [HideConditional("m_currency", (int)Collectible.Currency.HAT)]public HatDefines.HatId m_seasonalHat;
    public int m_value = 1;
    public RuntimeAnimatorController m_animation;
    public float m_spriteScale = 1.0f;
    public bool m_beams = false;
    public float m_beamsScale = 1.0f;
    public bool m_useMoveParameters = true;
    public bool m_despawnOnLevelCollision = false;
    public string m_persistantParticle;
    public string m_soundCollect = "gameCoinCollect";
    [SerializeField]public bool m_onePerRound = false;
    /// <summary>
    /// Picks a random sprite each call; the integer Random.Range excludes its maximum, so every
    /// index can be chosen. Returns null for an empty array.
    /// </summary>
    internal Sprite GetSprite(){
        Sprite s = null;
        if(m_sprite.Length > 0){
            s = m_sprite[UnityEngine.Random.Range(0, m_sprite.Length)];
        }
        return s;
    }
}
