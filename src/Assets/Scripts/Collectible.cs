/*
 * A templated pickup entity that awards its template's currency when a spawned character touches
 * it. InitTemplate sets up the sprite or animation, beams, layer and a persistent particle from
 * CollectibleTemplate. Update moves it through UpdateLevelEntity with the move option picked by
 * the template and flying speed. SetSpawnStyle, called after spawning, can hide it until the
 * player passes and set a flying speed. OnDespawn releases the particle it owns.
 */
using UnityEngine;

public class Collectible : EntityTemplated<CollectibleTemplate> {
    
    public enum Currency
    {
        COIN,
        LIVE_EVENT_COLLECTIBLE,
        HAT,
        REVIVE,
        HEAD_START,
        BOOSTER
    };

    [SerializeField]private SpriteRenderer m_spriteRender;
    [SerializeField]private Animator m_animator;
    [SerializeField]private GameObject m_beams;
    [SerializeField]private GameObject m_wings;
    bool m_pachinkoStyleSpawn = false;


    const float UNSPAWN_THRESHOLD = 5f;
    private float m_offset = 0f;
    private float m_flyingSpeed = 0f;

    EntityParticle m_particlePersistent = null;

    void Awake(){

    }



    //---------------------------- Entity Template---------------------------------

    public override bool InitTemplate(){

        // The controller is cleared first so one left from an earlier initialization does not
        // remain; an animation wins over a static sprite.
        m_animator.runtimeAnimatorController = null;
        m_flyingSpeed = 0.0f;
        if(Template.m_animation != null){
            m_animator.runtimeAnimatorController = Template.m_animation;
        }else if(Template.GetSprite().NotNull()){
            m_spriteRender.sprite = Template.GetSprite();
        }

        m_spriteRender.transform.SetLocalScale(Template.m_spriteScale); 
        if(m_beams != null)
        {
            m_beams.SetActive(Template.m_beams);
            m_beams.transform.SetLocalScale(Template.m_beamsScale);
        }

        if(Template.m_persistantParticle.NotNullOrEmpty()){
            m_particlePersistent = Game.Entities.SpawnParticle(Template.m_persistantParticle, transform.position);
            if(m_particlePersistent != null){
                m_particlePersistent.transform.parent = transform;
            }
        }

        if(Template.m_despawnOnLevelCollision){
            // The template picks the layer, which decides what the collectible's trigger can meet.
            transform.SetLayerOnAllChildren(LayerMask.NameToLayer("CoinChunk")); 
        }else{
            transform.SetLayerOnAllChildren(LayerMask.NameToLayer("Collectible")); 
        }

        m_offset = 0;
        Reset();

        return true;
    }

    
    void Reset(){
        m_spriteRender.enabled = true;
    }

    void Update(){

        // Without move parameters the entity takes no movement; otherwise a positive flying speed
        // selects flying movement and anything else selects normal movement.
        if(!Template.m_useMoveParameters){
            UpdateLevelEntity(LevelEntity.MoveOption.NONE, Game.State.PachinkoMode);
        }else if(m_flyingSpeed > 0){
            UpdateLevelEntity(LevelEntity.MoveOption.FLYING, Game.State.PachinkoMode, m_flyingSpeed);

            if(!Game.Player.IsNullOrDespawned())
            {
                float distToPlayer;

                distToPlayer = transform.position.y - Game.Player.Position.y;

                // A flying collectible is removed once it is more than 35 units above the player.
                if (distToPlayer > 35)
                {
                    Despawn();
                }
            }
        }else{
            UpdateLevelEntity(LevelEntity.MoveOption.NORMAL, Game.State.PachinkoMode);
        }

        // A pachinko-style spawn stays invisible until the player is more than 2 units above it.
        if(m_pachinkoStyleSpawn && Game.Player.NotNull()){
            if(Transform.position.y+2f < Game.Player.transform.position.y){
                m_spriteRender.enabled = true;
            }
        }
    }

    public void OnTriggerEnter2D(Collider2D other){
        // Hidden collectibles cannot be collected, since the sprite must be enabled.
        if(m_spriteRender.enabled && IsSpawned){
            var c = other.gameObject.GetComponent<CharacterBase>();
            if(c != null && c.IsSpawned){

                switch (Template.m_currency){
                    case Currency.COIN:
                    Game.Inventory.AddSessionCoins(Template.m_value);
                    break;

                    case Currency.LIVE_EVENT_COLLECTIBLE:
                    Game.LiveEvents.AddSeasonalCollectible(Template.Id, Template.m_value);
                    break;

                    case Currency.HAT:
                    
                    c.GotHat(Template.m_seasonalHat);
                    c.DoCheer();
                    break;

                    case Currency.REVIVE:
                    // Revives and head starts also count towards a frenzy, but only while a frenzy
                    // is active.
                    if (Game.LiveEvents.IsFrenzyActive())
                    {
                        Game.LiveEvents.AddFrenzyCollectible(1);
                    }
                    Game.Inventory.AwardNonCharacterPrize(NonCharacterPrizes.AUTO_REVIVE, 1);
                    break;

                    case Currency.HEAD_START:
                    if (Game.LiveEvents.IsFrenzyActive())
                    {
                        Game.LiveEvents.AddFrenzyCollectible(1);
                    }
                    Game.Inventory.AwardNonCharacterPrize(NonCharacterPrizes.HEAD_START, 1);
                    break;

                    case Currency.BOOSTER:
                    c.DoBoost();
                    break;
                }

            }else if(Template.m_despawnOnLevelCollision){
                Despawn();
                return;
            }

            Collected();
        }
    }

    void Collected(){

        Game.Entities.SpawnParticle(Template.m_collectParticle, Transform.position, null, "LiveEvents/Collectible/");
        Sound.Play(Template.m_soundCollect);
        Despawn();

    }

    /// <summary>
    /// Hides the sprite for pachinko spawns and shows wings only when speed is positive.
    /// </summary>
    internal void SetSpawnStyle(bool m_pachinkoSpawn, float speed){
        m_pachinkoStyleSpawn = m_pachinkoSpawn;
        if(m_pachinkoStyleSpawn){
            m_spriteRender.enabled = false;
        }
        m_flyingSpeed = speed;
        if(m_wings != null){
            m_wings.SetActive(m_flyingSpeed > 0);
        }
    }

    /// <summary>
    /// Replaces any existing persistent particle and rejects a non-looping one with an error, so
    /// only a looping effect stays attached.
    /// </summary>
    void CreatePersistentParticle(){
        if (m_particlePersistent.NotNullOrDespawned())
        {
            m_particlePersistent.Despawn();
            m_particlePersistent = null;
        }

        if(Template.m_persistantParticle.NotNullOrEmpty()){
            m_particlePersistent = Game.Entities.SpawnParticle(Template.m_persistantParticle, Transform.position);

            if(m_particlePersistent.NotNull()){
                if(m_particlePersistent.Particle.NotNull() && !m_particlePersistent.Particle.loop){
                    Debug.LogError("Collectable particle "+ Template.m_persistantParticle +" on "+Template.Id+"doesnt loop.");
                    m_particlePersistent.Despawn();
                    m_particlePersistent = null;
                }else{
                    m_particlePersistent.Transform.SetParent(Transform);
                }
            }
        }
    }

    public override void OnDespawn(){
        base.OnDespawn();

        // The particle is despawned only if it is still live, then the reference is dropped.
        if (m_particlePersistent.NotNullOrDespawned())
        {
            m_particlePersistent.Despawn();
            m_particlePersistent = null;
        }
    }
}
