using UnityEngine;
using System.Collections.Generic;
using HeavyDutyInspector;

using P31.Challenges;

///////////////////////////////////////////////////////////////////////////////
// NOTES //////////////////////////////////////////////////////////////////////
/*
  The node point system was revised on April 20th, 2017 so that levels aren't so 
  boring.  Nodes aren't selected randomly from list anymore, but rather, nodes 
  get assigned a point value when they're created between 0-15.
  The 0-15 is a relatively arbitrary point value system that I made up.  The idea is that 
  this cost is scaled so that low cost nodes are prevalent closer to the starting position 
  and more complex nodes (or high cost nodes) are more prevalent as you get further 
  from the start. As a designer, you can adjust the appearance odds of each node over time 
  via regrowth and chance, but the node itself will now contribute to a "points system" 
  which is additive.  Then you can know that a certain node only appears pushes the total points 
  above a certain amount.  A node point is then "spent" and we go on to the next node while 
  adding to the pool of additional node points.  

  This allows us to tie difficulty and total number of node spawns to the current distance traveled. 
  It also allows us to create rest points or easier/lower cost nodes cause I know players can 
  only handle so much before the level must take a breath.  Previously, it could surge and switch
  over long periods of time and was not nearly as consistent as the intended difficulty design.

  As a result HeroCoins are currently removed from level generation because it was too hard to 
  space them out.  After this revision, it's possible to implement them back into 
  the level. 

*/
///////////////////////////////////////////////////////////////////////////////
// NOTES //////////////////////////////////////////////////////////////////////
/*
  LevelChunk vs LevelNodeBase

  LevelChunk: These are the objects that are tied directly into Spawners.

  LevelNodeBase: These are the objects that go INTO a LevelChunk (LevelChunkTowerMulti). They are just nodes and 
  can be useful for logic when the spawner chunks them in, but are not directly referenced by a Level.

*/
public class LevelSpawnerBase : MonoBehaviour
{
  /// <summary>
  /// Number of SpawnChunk calls that must pass since the last collectible before another one is
  /// tried.
  /// </summary>
  [SerializeField] protected float m_collectibleDeadTicks = 3.0f;
  [SerializeField] protected LevelChunk m_chunkStarting;


  // hack: making it so that the first chunk after taking off is easier to make sure
  // the player has some room to take off smoothly and doesn't take a hit.
  [SerializeField] protected LevelChunk m_chunkAfterHeadStart;

  [SerializeField] private LevelPlaceholderCollectible[] m_defaultCollectibles;
  
  [ReorderableList]
  [SerializeField] protected List<LevelChunk> m_rewardChunks;
  
  protected LevelChunk m_prevChunk;

  // used to plan out the level spawning. This is how much is created
  // beyond the player.
  protected const float m_fillDistance = 20;


  protected Level m_level;


  /// <summary>
  /// LEVEL NODE POINT SYSTEM
  /// </summary>
  /// <summary>
  /// See the notes above about the level node point system.
  /// </summary>

  public const float POINTS_NODE_EASY = 0f;
  public const float POINTS_NODE_HARD = 15f;

  /// <summary>
  /// Lower bound on a chunk's cost is m_spawnPoints times this fraction, limited by m_minPointsCap.
  /// For example, 50 points gives a minimum of 10.
  /// </summary>
  [SerializeField] protected float m_minPointsFraction = 0.2f;
  [SerializeField] protected float m_minPointsCap = 24f;

  [System.NonSerialized]
  protected RegrowthSelector<LevelChunk> m_chunkSelector;
  [System.NonSerialized]
  protected RegrowthSelector<LevelChunk> m_rewardSelector;
  /// <summary>
  /// Budget that chunk selection pays from. It grows by GetAdditionalPointsPerChunk on every
  /// SpawnChunk, drops by what a chunk spends, and is floored at zero.
  /// </summary>
  protected float m_spawnPoints;
  

  // the height of the last chunk spawned
  private int m_spawnsSinceCollectible = 0;
  /// <summary>
  /// Top of the spawned content. The next chunk is placed here, and this value then grows by that
  /// chunk's height.
  /// </summary>
  protected float m_chunkSpawnHeight = 0.0f;

  [System.NonSerialized]
  protected bool m_preventLevelFill = false;
  [System.NonSerialized]
  protected bool m_hasFinishedSpawning = false;
  
  public int m_consecutiveRedNodes = 0;


  [System.NonSerialized]
  private List<LevelPlaceholderCollectible> m_eventCollectibles = new List<LevelPlaceholderCollectible>();

  [System.NonSerialized]
  private List<RegrowthSelectorOneShot<LevelPlaceholderCollectible>> m_collectibleSelectors = new List<RegrowthSelectorOneShot<LevelPlaceholderCollectible>>();

  /// <summary>
  /// Subclasses seed this per session. The challenge spawner uses the challenge seed so every
  /// attempt draws the same sequence.
  /// </summary>
  protected MTRandom m_randomGenny = new MTRandom();
  

  // -------------------------------------------------------------------
  public float ChunkSpawnHeight { get { return m_chunkSpawnHeight; } }
  

  // -------------------------------------------------------------------
  internal virtual void InitSession()
  {
    // Relies on the selectors built by InitCollectibles, which Init calls.
    for( int i = 0; i < m_collectibleSelectors.Count; i++ )
    {
      m_collectibleSelectors[i].Item.InitSession();
    }
  }
  

  // -------------------------------------------------------------------
  internal void RefreshActiveCollectibles()
  {
    if(EntityExtensions.NotNullOrDespawned(Game.Player))
    {
      bool hasHatBuddy = !Game.Inventory.HasCurrentCharacterGotAllNaturalHats();
      bool hasCharacters = Game.Inventory.NumUnlockedCharacters() >= 3;

      for(int i = 0; i < m_collectibleSelectors.Count; i++)
      {
        LevelPlaceholderCollectible lpc = m_collectibleSelectors[i].Item;

        // Turns off collectibles that cannot pay out for this player: a random hat when every
        // natural hat is owned, items with fewer than 3 unlocked characters, and a specific hat
        // already owned. Nothing here re-enables them.
        if ((lpc.IsRandomHat && (hasHatBuddy == false)) ||
          (lpc.IsItem && (hasCharacters == false)) ||
          ((lpc.GetSpecificHat() != HatDefines.HatId.NONE) && Game.Inventory.HasCurrentCharacterGotHat(lpc.GetSpecificHat())))
        {
          lpc.DisableForSession();
        }
      }

      // The coin chunk spawner runs only in normal mode during a coin frenzy. It is switched off
      // explicitly otherwise, so an earlier activation does not carry into this session.
      if(Game.State.NormalMode && Game.LiveEvents.IsFrenzyActive() &&
        Game.LiveEvents.GetFrenzyType() == LiveEventManager.EventDefinition.FrenzyType.COINS)
      {
        Game.Level.CoinChunkSpawner.SetActive(true);
        Game.Level.CoinChunkSpawner.Init(Game.LiveEvents.GetModifierParam(LiveEventManager.EventDefinition.EventModifierType.COIN_CHUNKS));
      }
      else
      {
        Game.Level.CoinChunkSpawner.SetActive(false);
      }
    }
  }

  // -------------------------------------------------------------------
  public virtual void UpdateSpawner()
  {
    if (ExtensionsObject.NotNull(Game.Player))
    {
      FillOutLevel(Game.Player.transform.position.y);
    }
  }
  

  // -------------------------------------------------------------------
  protected virtual void FillOutLevel(float startingHeight)
  {

  }


  // -------------------------------------------------------------------
  internal virtual void Init(Level lev)
  {
    // Both selectors are recreated here, dropping any earlier entries. Subclasses must add their
    // selections after calling base.Init.
    m_level = lev;

    m_chunkSelector = new RegrowthSelector<LevelChunk>();
    m_rewardSelector = new RegrowthSelector<LevelChunk>();


    if (ExtensionsObject.NotNull(m_chunkStarting))
    {
      m_chunkStarting.Init();
    }

    InitCollectibles();
  }

  // -------------------------------------------------------------------
  public void PauseLevelFill()
  {
    m_preventLevelFill = true;
  }

  // -------------------------------------------------------------------
  public void CommenceLevelFill()
  {
    m_preventLevelFill = false;
  }

  // -------------------------------------------------------------------
  public void CommenceLevelFillPostHeadStart(float yPos)
  {
    m_preventLevelFill = false;
    // Jumps the spawn height straight to yPos and places the easier chunk first, so the player
    // gets room after the head start.
    m_chunkSpawnHeight = yPos;
    SpawnChunkManual(m_chunkAfterHeadStart);
  }
  

  // -------------------------------------------------------------------
  protected void SpawnChunkManual(LevelChunk chunk = null)
  {    
    // The caller must pass a chunk. A fixed budget of 1000 is given and the spent value is
    // ignored, so manual chunks never draw on m_spawnPoints.
    chunk.Spawn(1000f, m_chunkSpawnHeight, m_randomGenny);
    m_chunkSpawnHeight += chunk.Height;
  }

  // -------------------------------------------------------------------
  internal void RedNodeIncrement()
  {
    ++m_consecutiveRedNodes;
  }

  // -------------------------------------------------------------------
  internal void RedNodeReset()
  {
    m_consecutiveRedNodes = 0;
  }


  // -------------------------------------------------------------------
  protected LevelChunk SelectChunkNormal( float minPoints, float maxPoints )
  {
    int validCount = 0;

    for (int i = 0; i < m_chunkSelector.GetNumSelections(); ++i)
    {
      bool masked = false;

      LevelChunk chunk = m_chunkSelector.GetObject(i);

      // A chunk is masked if it fails the height, points or boss check.
      if (!chunk.IsValidSelection(m_chunkSpawnHeight, minPoints, maxPoints, m_level.IsBossInPlay))
      {
        masked = true;
      }

      // Prevents two chunks with no nodes from spawning back to back.
      if (m_prevChunk != null && m_prevChunk.NodeCount == 0 && chunk.NodeCount == 0)
      {
        masked = true;
      }

      m_chunkSelector.SetMaskedByIndex(i, masked);
    }

    m_chunkSelector.Update();

    // This is only logged. SpawnChunk returns early if a null chunk comes back.
    if (m_chunkSelector.GetNumValidSelections() == 0)
    {
      Debug.Log("SelectChunk No valid Chunk Selections!!");
    }

    LevelChunk chunkSelection = m_chunkSelector.SelectObject();
    return chunkSelection;
  }

  // -------------------------------------------------------------------
  protected virtual float GetAdditionalPointsPerChunk()
  {
    return 0.0f;
  }

  // -------------------------------------------------------------------
  protected void SpawnChunk()
  {
    // Check to see if we need to spawn a cherry/carrot or something
    SpawnCollectibles(m_chunkSpawnHeight);


    // Counted before selection, so an attempt that yields no chunk still moves toward the next
    // collectible.
    m_spawnsSinceCollectible++;

    // update our "currency" that we use to pay for our selections
    float extraPpc = GetAdditionalPointsPerChunk();
    m_spawnPoints += extraPpc;

    // Minimum is m_spawnPoints times m_minPointsFraction, limited by m_minPointsCap. For example,
    // 50 × 0.2 = 10, so a chunk must cost at least 10 and at most 50.
    float minPointAllocation = (m_spawnPoints * m_minPointsFraction).ClampToCeiling(m_minPointsCap);
    LevelChunk chunk = SelectChunkNormal(minPointAllocation, m_spawnPoints);

    // The points added above are kept, so the budget keeps growing on later calls until some chunk
    // fits.
    if (chunk == null)
    {
      Debug.LogError("Selected null chunk! Ignoring");
      return;
    }
    
    if (chunk.NotNull())
    {
      // Spawn receives the whole budget and returns how much of it the chunk used.
      float spent = chunk.Spawn(m_spawnPoints, m_chunkSpawnHeight, m_randomGenny);

      // this chunk will cost us some points, so subtract it off
      m_spawnPoints -= spent;

      // just in case we go negative (which realistically shouldn't happen)
      if (m_spawnPoints < 0f)
      {
        m_spawnPoints = 0f;
      }

      m_chunkSpawnHeight += chunk.Height;
      // Remembered for the zero-node rule in SelectChunkNormal.
      m_prevChunk = chunk;
    }
  }


  // -------------------------------------------------------------------
  void SpawnCollectibles(float height)
  {     
    // Needs both enough spawns since the last collectible and a height past m_fillDistance. The
    // counter resets only when something actually spawns, so eligibility carries over.
    if (m_spawnsSinceCollectible >= m_collectibleDeadTicks && height > m_fillDistance)
    {
      LevelPlaceholderCollectible collectible = SelectCollectibleSpawn();

      if (collectible.NotNull() )
      {
        collectible.SpawnCollectible(new Vector2(0f, height));
        m_spawnsSinceCollectible = 0;
      }
    }
  }

  public void InitCollectibles()
  {
    // Rebuilds every selector from scratch, each starting at zero current chance. Event
    // collectibles are added even when normal collectibles are not allowed.
    m_collectibleSelectors.Clear();

    if(Game.LiveEvents.AllowNormalCollectibles())
    {
      for (int i = 0; i < m_defaultCollectibles.Length; i++)
      {
        RegrowthSelectorOneShot<LevelPlaceholderCollectible> selectorOneShot = new RegrowthSelectorOneShot<LevelPlaceholderCollectible>(m_defaultCollectibles[i], m_defaultCollectibles[i].SelectParams);
        selectorOneShot.ZeroCurrentChance();
        m_collectibleSelectors.Add(selectorOneShot);
      }
    }

    for (int i = 0; i < m_eventCollectibles.Count; i++)
    {
        RegrowthSelectorOneShot<LevelPlaceholderCollectible> selectorOneShot = new RegrowthSelectorOneShot<LevelPlaceholderCollectible>(m_eventCollectibles[i], m_eventCollectibles[i].SelectParams);
        selectorOneShot.ZeroCurrentChance();
        m_collectibleSelectors.Add(selectorOneShot);
    }
  }
  

  // -------------------------------------------------------------------
  public void AddEventCollectible(LevelPlaceholderCollectible collectible)
  {
    m_eventCollectibles.Add(collectible);
  }
  

  // -------------------------------------------------------------------
  public void ClearEventCollectible(string collectibleName)
  {
    // A null or empty name does nothing. Only the first match is removed from each list.
    if (collectibleName.NotNullOrEmpty())
    {
      for (int i = 0; i < m_eventCollectibles.Count; i++ )
      {
        if (m_eventCollectibles[i].GetCollectible().Id == collectibleName)
        {
          m_eventCollectibles.RemoveAt(i);

          break;
        }
      }

      for (int j = 0; j < m_collectibleSelectors.Count; j++)
      {
        // Entries without an Item are skipped.
        if ((m_collectibleSelectors[j].Item != null) && (m_collectibleSelectors[j].Item.GetCollectible().Id == collectibleName))
        {
          m_collectibleSelectors.RemoveAt(j);

          break;
        }
      }
    }
  }



  // -------------------------------------------------------------------
  public void ClearEventCollectibles()
  {
    m_eventCollectibles.Clear();
    // Rebuilding also resets the chance of the default collectibles, not only the event ones.
    InitCollectibles();
  }
  

  // -------------------------------------------------------------------
  public LevelPlaceholderCollectible SelectCollectibleSpawn()
  {
    // Only while playing. Selectors are tried in list order and the first non-null pick wins, so
    // earlier entries come first.
    if (Game.State.IsPlaying)
    {
      for (int i = 0; i < m_collectibleSelectors.Count; i++)
      {
        if (!m_collectibleSelectors[i].Item.IsDisabledForSession )
        {
          LevelPlaceholderCollectible collectible = m_collectibleSelectors[i].Select();
          if (collectible.NotNull())
          {
            return collectible;
          }
        }
      }
    }

    return null;
  }
}
