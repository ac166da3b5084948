/*
 * Holds the scene-side state of a run: the active spawner, the active background, and the
 * container transform that level entities are parented under. Init must run first, because it
 * creates that container and points m_spawner and m_background at the normal variants, and most
 * other methods dereference them. Session setup methods reset shared flags through
 * InitSessionCommon, then pick a spawner and swap backgrounds. Unity's own Update is empty, so
 * per-frame work happens only through UpdateLevel and LateUpdateLevel. LateUpdateLevel also drives
 * persistent sounds, which callers keep alive by reporting a volume every frame.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Rand = UnityEngine.Random;
using DarkTonic.MasterAudio;

public class Level : MonoBehaviour
{
    #region SPAWNERS______________________________________________________________
    [SerializeField]
    LevelSpawnerNormal m_spawnerPrefab;
    [SerializeField]
    LevelSpawnerChallenge m_spawnerChallengePrefab;
    [SerializeField]
    LevelSpawnerNormal m_spawnerSubscriptionPrefab;
    /// <summary>
    /// Active spawner, null until Init sets it to the normal prefab. InitSession and
    /// InitSessionDaily reassign it, while the customize, pachinko and prize wheel setups call
    /// m_spawnerPrefab directly and leave this reference as it was.
    /// </summary>
    LevelSpawnerBase m_spawner = null;
    /// <summary>
    /// Returns the serialized challenge spawner whether or not it is the active one; use
    /// CurrentSpawner for the spawner in play.
    /// </summary>
    public LevelSpawnerChallenge GetSpawnerChallenge()
    {
        return m_spawnerChallengePrefab;
    }
    public LevelSpawnerNormal GetSpawnerNormal()
    {
        return m_spawnerPrefab;
    }
    /// <summary>
    /// The three fill methods forward to whichever spawner is active, so calling them before Init
    /// throws on the null m_spawner.
    /// </summary>
    public void CommenceLevelFill()
    {
        m_spawner.CommenceLevelFill();
    }
    public void CommenceLevelFillPostHeadStart(float yPos)
    {
        m_spawner.CommenceLevelFillPostHeadStart(yPos);
    }
    public void PauseLevelFill()
    {
        m_spawner.PauseLevelFill();
    }

    [SerializeField]
    LevelBackground m_backgroundNormal;
    public LevelBackground BackgroundNormal
    {
        get { return m_backgroundNormal; }
    }

    [SerializeField]
    LevelBackground m_backgroundPachinko;

    [SerializeField]
    Transform m_camTargetPachinkoStart;
    public Transform CamTargetPachinkoStart
    {
        get { return m_camTargetPachinkoStart; }
    }

    [SerializeField]
    Transform m_camTargetPachinkoWin;
    public Transform CamTargetPachinkoWin
    {
        get { return m_camTargetPachinkoWin; }
    }

    [SerializeField]
    Transform m_camTargetPachinkoLose;
    public Transform CamTargetPachinkoLose
    {
        get { return m_camTargetPachinkoLose; }
    }

    [SerializeField]
    Transform m_camTargetPachinkoWait;
    public Transform CamTargetPachinkoWait
    {
        get { return m_camTargetPachinkoWait; }
    }

    /// <summary>
    /// Not serialized, so it starts at zero on each load here; IncrementLevelProgress writes it to
    /// the save after each change.
    /// </summary>
    [NonSerialized]
    int m_levelProgress;

    [SerializeField]
    LevelHeadStartEffect m_headStartLevelEffect;
    [SerializeField]
    ChallengeColors m_challengeColors;
    public ChallengeColors ChallengeColors
    {
        get { return m_challengeColors; }
    }

    [SerializeField]
    FriendKongRender m_friendKongRender;
    public FriendKongRender FriendKongRender
    {
        get { return m_friendKongRender; }
    }

    [SerializeField]
    MeshRenderer m_topSolidMesh;
    [SerializeField]
    MeshRenderer m_bottomSolidMesh;
    [SerializeField]
    MeshRenderer m_topGradientMesh;
    [SerializeField]
    MeshRenderer m_middleGradientMesh;
    [SerializeField]
    MeshRenderer m_bottomGradientMesh;
    [SerializeField]
    ParticleSystem m_sideBeams;
    [SerializeField]
    ParticleSystem m_sideStars;
    [SerializeField]
    ParticleSystem m_baseBeams;

    /// <summary>
    /// Ticked by UpdateLevel before the level spawner on every call.
    /// </summary>
    CoinChunkSpawner m_coinChunkSpawner = new CoinChunkSpawner();
    public CoinChunkSpawner CoinChunkSpawner
    {
        get { return m_coinChunkSpawner; }
    }
    /// <summary>
    /// Used both as the top gradient's Y scale and, halved, as its vertical offset in the challenge
    /// color setup.
    /// </summary>
    float m_gradientTopHeight = 30.0f;
    /// <summary>
    /// Index into ChallengeColors.ColorSchemes; 0 is the default scheme, and InitChallengeColors
    /// never selects it.
    /// </summary>
    int m_currentScheme;
    bool m_showPassage = false;
    public bool IsPassageVisible
    {
        get { return m_showPassage; }
    }
    public int CurrentScheme
    {
        get { return m_currentScheme; }
    }
    public LevelHeadStartEffect HeadStartLevelEffect
    {
        get { return m_headStartLevelEffect; }
    }
    bool m_bossInPlay = false;
    public bool IsBossInPlay
    {
        get { return m_bossInPlay; }
    }
    #endregion

    #region COORDINATES_______________________________________________________________
    [SerializeField]
    Transform m_camTargetCharSelect;
    public Transform CamTargetCharSelect
    {
        get { return m_camTargetCharSelect; }
    }
    #endregion

    #region CHARACTER_SELECT  _______________________________________________________________
    /// <summary>
    /// Current background, either the normal or pachinko one; session setup deactivates the old one
    /// and activates the new one when swapping.
    /// </summary>
    LevelBackground m_background;
    [SerializeField]
    CharacterPages m_carousel;
    [SerializeField]
    CharacterPrizeRack m_prizeRack;
    LevelPrizeSpinner m_prizeSpinner = null;
    public LevelPrizeSpinner PrizeSpinner
    {
        get { return m_prizeSpinner; }
    }
    public void OnPrizeSpinnerSpawn(LevelPrizeSpinner spinner)
    {
        m_prizeSpinner = spinner;
    }
    /// <summary>
    /// Clears only when the despawning spinner is the registered one, so a late despawn of an older
    /// spinner cannot wipe a newer registration.
    /// </summary>
    public void OnPrizeSpinnerDespawn(LevelPrizeSpinner spinner)
    {
        if(spinner == m_prizeSpinner)
        {
            m_prizeSpinner = null;
        }
    }

    /// <summary>
    /// Despawns only entities strictly above the spawner's chunk spawn height, leaving the start
    /// area intact.
    /// </summary>
    public void ClearLevelAboveStart()
    {
        // Walks children from the last index down, which keeps the loop valid if despawning
        // detaches a child from the container.
        for (int i = m_entities.childCount - 1; i >= 0; --i)
        {
            LevelEntity e = (m_entities.GetChild(i).GetComponent<LevelEntity>());
            // Children without a LevelEntity give a null component, and this check skips them
            // along with already despawned ones.
            if(e.NotNullOrDespawned())
            { 
                if(e.Transform.position.y > m_spawner.ChunkSpawnHeight)
                {
                    e.Despawn();
                }
            }
        }
    }
    public void ClearLevel()
    {
        for (int i = m_entities.childCount - 1; i >= 0; --i)
        {
            LevelEntity e = (m_entities.GetChild(i).GetComponent<LevelEntity>());
            if (e.NotNullOrDespawned())
            {
                e.Despawn();
            }
        }
    }
    public CharacterPrizeRack PrizeRack
    {
        get { return m_prizeRack; }
    }
    public CharacterPages CharSelect
    {
        get { return m_carousel; }
    }

    /// <summary>
    /// Falls back to the origin with an error log when no start node is registered, for example
    /// right after InitSessionCommon has cleared it.
    /// </summary>
    public Vector2 GetStartPos()
    {
        if(m_startNode.NotNull())
        {
            return (Vector2)m_startNode.Transform.position;
        }
        Debug.LogError("Didnt find a start node");
        return Vector2.zero;
    }
    public GrabNode GetStartNode()
    {
        return m_startNode;
    }
    GrabNode m_startNode;
    GrabNode m_customizeNode;
    int m_pointsOfInterestMask;
    internal GrabNode GetCustomizeNode()
    {
        return m_customizeNode;
    }
    #endregion

    /// <summary>
    /// Hide and Show toggle the entity container and prize rack together; m_entities exists only
    /// after Init.
    /// </summary>
    public void Hide()
    {
        m_entities.gameObject.SetActive(false);
        m_prizeRack.gameObject.SetActive(false);
    }
    public void Show()
    {
        m_entities.gameObject.SetActive(true);
        m_prizeRack.gameObject.SetActive(true);
    }
    public LevelSpawnerBase CurrentSpawner
    {
        get { return m_spawner; }
    }
    Transform m_transform;
    public Transform Transform
    {
        get { return m_transform; }
    }
    void Awake()
    {
        m_transform = transform;
        // Layers that the point-of-interest query in GetPointsOfInterest can hit.
        m_pointsOfInterestMask = LayerMask.GetMask(
            "Death",
            "GrabNode",
            "Player",
            "Collectible"
        );
    }
    #region UPDATE_____________________________________________________________
    /// <summary>
    /// Coins are updated before the level spawner on each call.
    /// </summary>
    public void UpdateLevel()
    {
        m_coinChunkSpawner.UpdateCoinSpawner();
        m_spawner.UpdateSpawner();
    }
    Transform m_entities = null;
    public Transform LevelEntityContainer 
    {
        get { return m_entities; }
    }
    #endregion

    #region CALLBACKS_____________________________________________________________
    internal void LateUpdateLevel()
    {
        m_background.UpdateBackground();
        UpdatePersistentSounds();
    }
    /// <summary>
    /// Fixed ten-slot buffer, so OverlapCircleNonAlloc reports at most ten colliders per query.
    /// </summary>
    Collider2D[] m_pointsOfInterestCache = new Collider2D[10];
    #endregion

    public void Init()
    {
        // The container must exist before the spawners are initialised, since ClearLevel and the
        // revive passes iterate its children.
        m_entities = new GameObject("levelEntities").transform;
        m_entities.SetParent(Transform);
        m_spawnerPrefab.Init(this);
        m_spawnerChallengePrefab.Init(this);
        // Normal spawner and normal background are the defaults until a session setup changes
        // them.
        m_spawner = m_spawnerPrefab;
        m_backgroundNormal.Init();
        m_backgroundPachinko.Init();
        m_background = m_backgroundNormal;
        m_background.InitSession();
        m_carousel.Init();
    }
    public void PostInit()
    {
        m_carousel.PostInit();
    }
    public void IncrementLevelProgress()
    {
        m_levelProgress++;
        // Written to the save on every increment rather than batched.
        Game.Save.SetIntValue(GameSave.KeyInt.LEVEL_PROGRESS, m_levelProgress);
    }

    #region SESSIONS
    /// <summary>
    /// Clearing the start nodes here lets the next session register new ones without the
    /// duplicate-registration error.
    /// </summary>
    void InitSessionCommon()
    {
        m_bossInPlay = false;
        m_startNode = null;
        m_challengeStartNode = null;
        bool isChallenge = Game.State.DailyChallengeMode;        
        // The challenge gradient and solid meshes are shown only in daily challenge mode and
        // hidden otherwise.
        m_bottomSolidMesh.gameObject.SetActive(isChallenge);
        m_bottomGradientMesh.gameObject.SetActive(isChallenge);
        m_topSolidMesh.gameObject.SetActive(isChallenge);
        m_topGradientMesh.gameObject.SetActive(isChallenge);
        m_middleGradientMesh.gameObject.SetActive(isChallenge);
    }
    /// <summary>
    /// Daily challenge uses the challenge spawner, hides the prize rack, and forces the normal
    /// background back if pachinko was showing.
    /// </summary>
    public void InitSessionDaily()
    {
        InitSessionCommon();
        m_spawner = m_spawnerChallengePrefab;
        m_spawner.InitSession();
        m_prizeRack.Hide();
        if (m_background == m_backgroundPachinko)
        {
            m_background.gameObject.SetActive(false);
            m_background = m_backgroundNormal;
            m_background.gameObject.SetActive(true);
            m_background.InitSession();
        }
    }
    public void InitSession()
    {
        InitSessionCommon();
        m_spawner = m_spawnerPrefab;
        m_spawner.InitSession();
        if (m_background == m_backgroundPachinko)
        {
            m_background.gameObject.SetActive(false);
            m_background = m_backgroundNormal;
            m_background.gameObject.SetActive(true);
            m_background.InitSession();
        }
    }

    /// <summary>
    /// Runs only spawner setup and skips InitSessionCommon, so the boss flag and start nodes keep
    /// their previous values.
    /// </summary>
    internal void InitSessionCustomize()
    {
        m_spawnerPrefab.InitSessionKongMe();
    }

    internal void InitSessionPachinko()
    {
        InitSessionCommon();
        m_spawnerPrefab.InitSessionPachinko();
        m_prizeRack.InitSession();
        m_prizeRack.EnableRenderMode(false);
        // The background's InitSession runs only when a swap happens; re-entering pachinko with
        // its background already active does not reinitialise it.
        if(m_background == m_backgroundNormal)
        {
            m_background.gameObject.SetActive(false);
            m_background = m_backgroundPachinko;
            m_background.gameObject.SetActive(true);
            m_background.InitSession();
        }
    }
    internal void StartSessionPachinko()
    {
        m_prizeRack.StartSession();
    }
    internal void InitSessionPrizeWheel()
    {
        InitSessionCommon();
        m_spawnerPrefab.InitSessionPrizeWheel();
        if (m_background == m_backgroundPachinko)
        {
            m_background.gameObject.SetActive(false);
            m_background = m_backgroundNormal;
            m_background.gameObject.SetActive(true);
            m_background.InitSession();
        }
    }
    #endregion

    /// <summary>
    /// A second registration logs an error, but the latest node still replaces the earlier one.
    /// </summary>
    public void RegisterStartNode(GrabNode node)
    {
        if(m_startNode.NotNull())
        {
            Debug.LogError("RegisterStartNode Multiple start Points");
        }
        m_startNode = node;
    }


    public void RegisterCustomizeNode(GrabNode node)
    {
        m_customizeNode = node;
    }


    GrabNode m_challengeStartNode;
    public GrabNode GetChallengeStartNode()
    {
        return m_challengeStartNode;
    }
    /// <summary>
    /// Same last-one-wins rule as RegisterStartNode, applied to the challenge start node.
    /// </summary>
    internal void RegisteChallengeStartNode(GrabNode node)
    {
        if (m_challengeStartNode.NotNull())
        {
            Debug.LogError("RegisteChallengeStartNode: Multiple challenge start Points");
        }
        m_challengeStartNode = node;
    }

    /// <summary>
    /// The returned array is the shared cache, so the next call overwrites it; only the first count
    /// entries, given by the return value, belong to this query.
    /// </summary>
    public int GetPointsOfInterest(Vector2 pos, float radius, out Collider2D[] points)
    {
        points = m_pointsOfInterestCache;
        return Physics2D.OverlapCircleNonAlloc(pos, radius, m_pointsOfInterestCache, m_pointsOfInterestMask);
    }

    /// <summary>
    /// Every active grab node except the start template is extended with false; the node chosen for
    /// revival is first switched to its easy variant.
    /// </summary>
    internal void OnPlayerRevivedStart(GrabNode reviveNode)
    {
        List<EntityBase>.Enumerator enumerator;
        Game.Entities.GetActiveEntities("grabNode", out enumerator);
        while (enumerator.MoveNext())
        {
            // The as cast yields null for non-GrabNode entries, which the following check filters
            // out.
            GrabNode ent = enumerator.Current as GrabNode;
            if (ent.NotNullOrDespawned() && ent.Template.Id != "tplStart")
            {
                if(ent == reviveNode)
                {
                    ent.ChangeToEasy();
                }
                ent.ExtendNode(false);
            }
        }
    }

    /// <summary>
    /// Runs three passes over the container: revive visible entities, unlink decoration circles
    /// whose linked entity is gone, then despawn every projectile.
    /// </summary>
    internal void OnPlayerRevivedAppear()
    {
        for (int i = m_entities.childCount - 1; i >= 0; --i)
        {
            LevelEntity e = (m_entities.GetChild(i).GetComponent<LevelEntity>());
            if (e.NotNullOrDespawned())
            {
                Vector3 pos = e.Transform.position;
                // Only entities below the camera's north bound are revived; those above it are
                // left untouched.
                if (pos.y < Game.Camera.BoundNorth)
                {
                    e.OnRevive();
                }
            }
        }

        for (int i = m_entities.childCount - 1; i >= 0; --i)
        {
            LevelDecorationCircle circle = (m_entities.GetChild(i).GetComponent<LevelDecorationCircle>());
            if (circle.NotNullOrDespawned())
            {
                if (circle.Transform.position.y < Game.Camera.BoundNorth)
                {
                    if(circle.GetLinkedEnt().IsNullOrDespawned())
                    {
                        circle.LinkToLevelEnt(null);
                    }
                }
            }
        }

        // Projectiles are despawned regardless of their position.
        for (int i = m_entities.childCount - 1; i >= 0; --i)
        {
            LevelProjectile proj = (m_entities.GetChild(i).GetComponent<LevelProjectile>());
            if (proj.NotNullOrDespawned())
            {
                proj.Despawn();
            }
        }
    }

    /// <summary>
    /// Volume is a per-frame value that UpdatePersistentSounds resets to zero after use; m_cue is
    /// the playing cue, or null.
    /// </summary>
    class SoundRecord
    {
        public float volume = 0.0f;
        public PlaySoundResult m_cue = null;

    }
    Dictionary<string, SoundRecord> m_persistentSoundRecords = new Dictionary<string, SoundRecord>();

    internal void ShiftBackgroundPanels(float p)
    {
        m_backgroundNormal.Shift(p);
    }
    /// <summary>
    /// Example: a sound reported at 0.8 with no live cue starts playing. If nothing reports it next
    /// frame, its volume stays at the reset zero and the cue is stopped. A volume between 0 and
    /// 0.05 never starts a cue, but it does keep an already playing one running at that volume.
    /// </summary>
    private void UpdatePersistentSounds()
    {
        foreach (KeyValuePair<string, SoundRecord> e in m_persistentSoundRecords)
        {
            SoundRecord rec = e.Value;
            bool alive = rec.m_cue.NotNull() && rec.m_cue.ActingVariation.NotNull();
            if (rec.volume > 0.05f && !alive)
            {
                rec.m_cue = Sound.PlayAndRemember(e.Key);
            }
            else if (rec.volume <= 0.0f)
            {
                if (alive)
                {
                    rec.m_cue.ActingVariation.Stop();
                    rec.m_cue = null;
                }
            }
            if (rec.m_cue.NotNull() && rec.m_cue.ActingVariation.NotNull())
            {
                rec.m_cue.ActingVariation.AdjustVolume(rec.volume);
            }
            // Resetting here means a sound keeps playing only while something reports it every
            // frame.
            rec.volume = 0.0f;
        }
    }
    /// <summary>
    /// Creates a record on the first report of a sound. A later report in the same frame overwrites
    /// the volume rather than adding to it; the stored volume is the height falloff times the given
    /// volume.
    /// </summary>
    internal void ReportPersistentSound(string sound, float height, float volume = 1.0f, float pitch = 1.0f)
    {
        SoundRecord rec;
        if (!m_persistentSoundRecords.TryGetValue(sound, out rec))
        {
            rec = new SoundRecord();
            m_persistentSoundRecords[sound] = rec;
        }
        float soundVol = Game.Instance.GetVolumeFalloff(height) * volume;
        rec.volume = soundVol;
    }

    /// <summary>
    /// Picks the nearest non-start grab node above the camera's south bound, comparing squared
    /// distances. Returns null when no node qualifies.
    /// </summary>
    internal GrabNode GetReviveNode(Vector2 pos)
    {
        GrabNode retNode = null;
        float closestDist = float.MaxValue;
        float camBottom = Game.Camera.BoundSouth;
        for (int i = m_entities.childCount - 1; i >= 0; --i)
        {
            GrabNode e = (m_entities.GetChild(i).GetComponent<GrabNode>());
            if (e.NotNullOrDespawned())
            {
                
                Vector2 ep = e.Position;

                if (ep.y > camBottom && e.Template.Id != "tplStart")
                {
                    float dist = (e.Position - pos).sqrMagnitude;
                    if(dist < closestDist)
                    {
                        closestDist = dist;
                        retNode = e;
                    }
                }
            }
        }
        return retNode;
    }
    /// <summary>
    /// Setting the flag to its current value only logs a message; the assignment still happens.
    /// </summary>
    internal void SetBossInPlay(bool p)
    {
        if (p == m_bossInPlay)
        {
            Debug.Log("SetBossInPlay Error " + (!m_bossInPlay ? "No Boss" : "Already a boss"));
        }
        m_bossInPlay = p;
    }

    public void OnGrabNode()
    {
        m_background.OnGrabNode();
    }
    
    internal void OnReturnToBase()
    {
        m_background.ResetPersistentParticles();
        // Volume rises with camera height, and Mathf.Lerp clamps t to 0..1: y 75 gives 0.4, y 150
        // or more gives 0.7, and y below 0 gives 0.1.
        Sound.Play(SoundDefines.RETURN_TO_BASE_WHOOSH, Mathf.Lerp(0.1f, 0.7f, Game.Camera.Position.y / 150.0f));
    }

    public void Update()
    {

    }

    /// <summary>
    /// The passage can be shown only while the daily challenge mode is accessible; otherwise the
    /// flag is forced off. Background and effects are set up again either way.
    /// </summary>
    public void ShowPassage(bool show)
    {
        if (Game.DailyChallengeManager.IsModeAccessible())
        {
            m_showPassage = show;
        }
        else
        {
            m_showPassage = false;
        }
        m_background.SetupPassage();
        Game.Level.SetupPassageEffects();
        Game.Level.SetupBaseBeams();
    }
    /// <summary>
    /// Uses scheme 0 with a fixed level height of 50: the top gradient sits at 50 + 15 - 30 = 35
    /// with Y scale 30, and the middle gradient's Y scale is (50 - its Y - 30) / 9.
    /// </summary>
    internal void SetDefaultChallengeColors()
    {
        m_currentScheme = 0;
        float levelHeight = 50;
        BackgroundNormal.ChallengeColorTop.SetAbsolutePosY(((levelHeight + (m_gradientTopHeight * 0.5f)) - 30)   - 0);
        BackgroundNormal.ChallengeColorTop.SetLocalScaleY(m_gradientTopHeight);
        BackgroundNormal.ChallengeColorMiddle.SetLocalScaleY((levelHeight - BackgroundNormal.ChallengeColorMiddle.transform.position.y - 30) / 9.0f);
        SetChallengeColors();
    }
    /// <summary>
    /// Maps the theme onto schemes 1 to Length-1, skipping scheme 0. For example, with 5 schemes a
    /// theme index of 6 gives 6 % 4 = 2, then scheme 3. At least two schemes are needed, or the
    /// modulo divides by zero.
    /// </summary>
    internal void InitChallengeColors(float levelHeight, int themeIndex)
    {
        int scheme = themeIndex % (Game.Level.ChallengeColors.ColorSchemes.Length - 1);
        scheme += 1;//skip first scheme
        m_currentScheme = scheme;
        BackgroundNormal.ChallengeColorTop.SetAbsolutePosY(((levelHeight + (m_gradientTopHeight * 0.5f)) - 30) - 0);
        BackgroundNormal.ChallengeColorTop.SetLocalScaleY(m_gradientTopHeight);
        BackgroundNormal.ChallengeColorMiddle.SetLocalScaleY((levelHeight - BackgroundNormal.ChallengeColorMiddle.transform.position.y - 30)/9.0f);
        SetChallengeColors();
    }
    
    /// <summary>
    /// The scheme needs at least three gradient colors: the top blends 1 into 0, the middle 0 into
    /// 1, the bottom 1 into 2, and the top and bottom solids use colors 1 and 2.
    /// </summary>
    private void SetChallengeColors()
    {
        m_topGradientMesh.material.SetColor("_Color", m_challengeColors.ColorSchemes[m_currentScheme].m_gradientColors[1]);
        m_topGradientMesh.material.SetColor("_Color2", m_challengeColors.ColorSchemes[m_currentScheme].m_gradientColors[0]);
        m_middleGradientMesh.material.SetColor("_Color", m_challengeColors.ColorSchemes[m_currentScheme].m_gradientColors[0]);
        m_middleGradientMesh.material.SetColor("_Color2", m_challengeColors.ColorSchemes[m_currentScheme].m_gradientColors[1]);
        m_bottomGradientMesh.material.SetColor("_Color", m_challengeColors.ColorSchemes[m_currentScheme].m_gradientColors[1]);
        m_bottomGradientMesh.material.SetColor("_Color2", m_challengeColors.ColorSchemes[m_currentScheme].m_gradientColors[2]);
        m_topSolidMesh.material.color = m_challengeColors.ColorSchemes[m_currentScheme].m_gradientColors[1];
        m_bottomSolidMesh.material.color = m_challengeColors.ColorSchemes[m_currentScheme].m_gradientColors[2];
        SetEffectColors();
    }

    private void SetEffectColors()
    {
        m_sideStars.startColor = m_challengeColors.GetEffectsColor();
        m_sideBeams.startColor = m_challengeColors.GetEffectsColor();
    }

    /// <summary>
    /// Takes the current effects color and ends active only in daily challenge mode.
    /// </summary>
    public void SetupBaseBeams()
    {
        m_baseBeams.startColor = Game.Level.ChallengeColors.GetEffectsColor();
        m_baseBeams.gameObject.SetActive(false);
        m_baseBeams.gameObject.SetActive(Game.State.DailyChallengeMode);
    }

    /// <summary>
    /// Both side effects start hidden. In daily mode they turn gold and show only during prize
    /// wheel time. Otherwise they take the scheme's effect color and show when the challenge is
    /// enabled, ready and not yet completed.
    /// </summary>
    public void SetupPassageEffects()
    {
        m_sideStars.gameObject.SetActive(false);
        m_sideBeams.gameObject.SetActive(false);
        if(Game.UI.Title.gameObject.activeSelf)
        {
            Game.UI.Title.SetupChallengeLight();
        }
        if (Game.State.DailyChallengeMode)
        {
            Color starColor = new Color(0.8f, 0.6f, 0.1f);
            m_sideStars.startColor = starColor;
            m_sideBeams.startColor = starColor;
            m_sideStars.gameObject.SetActive(Game.Offers.IsPrizeWheelTime());
            m_sideBeams.gameObject.SetActive(Game.Offers.IsPrizeWheelTime());
        }
        else
        {
            SetEffectColors();
            bool debugForceOn = Game.DailyChallengeManager.IsModeEnabled() && Game.DailyChallengeManager.IsModeReady() && !Game.DailyChallengeManager.IsCompleted();
            m_sideStars.gameObject.SetActive(debugForceOn);
            m_sideBeams.gameObject.SetActive(debugForceOn);
        }
    }

    /// <summary>
    /// Acts on whichever background is current, normal or pachinko.
    /// </summary>
    internal void SetBaseActive(bool active)
    {
        m_background.Bottom.SetActive(active);
    }
}
