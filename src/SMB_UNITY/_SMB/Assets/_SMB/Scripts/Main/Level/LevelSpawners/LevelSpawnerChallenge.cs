/*
 * Builds daily challenge levels from named chunk categories. SetUpDailyChallenge takes the server
 * info, stores the distance and point settings, seeds the random generator, and fills the chunk
 * selector from categories that match the server names. It needs Init to run first, because base
 * Init creates the selector. InitSession resets the points and height, reseeds from the current
 * challenge seed and places the starting chunk. FillOutLevel then spawns scored chunks through the
 * base SpawnChunk until the level passes m_distance. At that point it adds the finish chunk and
 * stops for the rest of the session.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using HeavyDutyInspector;
using P31.Challenges;

/// <summary>
/// This is a spawner that is used for dailychallenge levels.
/// </summary>
public class LevelSpawnerChallenge : LevelSpawnerBase
{
  /// <summary>
  /// The server refers to a group of chunks by its m_categoryName.
  /// </summary>
  [Serializable]
  public class ChunkCategory
  {
    [ReorderableList]
    [SerializeField] public List<LevelChunk> m_chunks;
    [SerializeField] public string m_categoryName = "name";

    public void Init()
    {
      foreach (var chunk in m_chunks)
      {
        chunk.Init();
      }
    }
  }

  [SerializeField] private LevelChunk m_finishChunk;

  /// <summary>
  /// m_distance, m_startPoints and m_pointsPerChunk stay zero until SetUpDailyChallenge assigns
  /// them.
  /// </summary>
  int m_distance;
  int m_startPoints;
  int m_pointsPerChunk;

  [ReorderableList]
  [SerializeField] private List<ChunkCategory> m_categories;

  // ------------------
  internal override void InitSession()
  {
    base.InitSession();

    m_spawnPoints = m_startPoints;

    // Reseeding on every session gives each attempt with the same seed the same random sequence.
    m_randomGenny.SetSeed(Game.DailyChallengeManager.CurrentChallengeSeed);

    m_chunkSelector.Init();
    m_chunkSelector.SetGenny(m_randomGenny);


    m_chunkSpawnHeight = 0;
    // The starting chunk sits at height 0 and raises m_chunkSpawnHeight by its own height, so
    // filling continues from its top.
    SpawnChunkManual(m_chunkStarting);
    m_hasFinishedSpawning = false;
  }

  // ------------------
  internal override void Init(Level lev)
  {
    base.Init(lev);

    foreach (var cat in m_categories)
    {
      cat.Init();
    }

    m_finishChunk.Init();
  }

  // -------------------------------------------------------------------
  internal void SetUpDailyChallenge( DailyChallengeManager.DailyChallengeServerInfo.DailyChallengeInfo challengeInfo )
  {
    m_distance = challengeInfo.distance;
    m_startPoints = challengeInfo.pointsStart;
    m_pointsPerChunk = challengeInfo.pointsChunk;

    var cats = challengeInfo.cats;

    m_randomGenny.SetSeed(challengeInfo.seed);

    // Clearing first stops chunks from an earlier challenge from building up in the selector.
    m_chunkSelector.Clear();
    if (cats != null)
    {
      for (int i = 0; i < cats.Length; ++i)
      {
        // Unknown names are logged and skipped, so one bad category does not block the others.
        var category = FindCategory(challengeInfo.cats[i]);
        if (category.NotNull())
        {
          AddCategoryChunks(category);
          continue;
        }
        Debug.LogError("SetUpDailyChallenge: Unknown Category from Server " + challengeInfo.cats[i]);
      }
    }
    else
    {
      Debug.LogError("SetUpDailyChallenge: No cats from server ");
    }

    // If no category matched, or the server sent none, the first category is used so the selector
    // is never empty. This requires m_categories to have at least one entry.
    if (m_chunkSelector.GetNumSelections() == 0)
    {
      AddCategoryChunks(m_categories[0]);
    }
    m_chunkSelector.SetGenny(m_randomGenny);
  }

  private void AddCategoryChunks(ChunkCategory cat)
  {
    // Each chunk's max chance is scaled by 1/count, so a large category does not outweigh a small
    // one. For example, 4 chunks with m_maxChance 1 each get 0.25 each.
    float maxChancePer = 1f / cat.m_chunks.Count;
    for( int i = 0; i < cat.m_chunks.Count; i++ )
    {
      var chunk = cat.m_chunks[i];
      var selParam = new RegrowthSelectionParams(cat.m_chunks[i].m_chance.m_maxChance * maxChancePer,
        cat.m_chunks[i].m_chance.m_regrowth, 
        cat.m_chunks[i].m_chance.m_nonSelectTicks);
      
      m_chunkSelector.AddSelection(chunk, selParam);
    }
  }

  private ChunkCategory FindCategory(string categoryName)
  {
    // A null or empty name, or a name with no match, returns null.
    if (categoryName.NotNullOrEmpty())
    {
      for (int i = 0; i < m_categories.Count; i++)
      {
        if (m_categories[i].m_categoryName == categoryName)
        {
          return m_categories[i];
        }
      }
    }

    return null;
  }

  // ---------------------------------------------------------------
  protected override void FillOutLevel(float startingHeight)
  {
    if (!m_preventLevelFill)
    {
      if (m_hasFinishedSpawning)
      {
        return;
      }

      // Keeps the level built m_fillDistance (20) units above the player's height.
      while (m_chunkSpawnHeight < startingHeight + m_fillDistance)
      {
        SpawnChunk();

        // After each chunk, if the height has passed the target, the finish chunk goes on top, the
        // game state is told its height, and spawning ends. For example, with m_distance 500, a
        // height of 512 places the finish chunk at 512.
        if (m_chunkSpawnHeight > m_distance )
        {
          SpawnChunkManual(m_finishChunk);
          Game.State.OnFinishNodeSpawned(m_chunkSpawnHeight);
          m_hasFinishedSpawning = true;
          break;
        }
      }
    }
  }

  // -------------------------------------------------------------------
  protected override float GetAdditionalPointsPerChunk()
  {
    // The points added per chunk grow with height. With m_pointsPerChunk 3 at height 200, each
    // chunk adds 3 + 20 = 23 points before selection.
    return m_pointsPerChunk + m_chunkSpawnHeight / 10f;
  }

  internal int GetNumSpawnCategories()
  {
    return m_categories.Count;
  }

  /// <summary>
  /// Returns null when the index is out of range.
  /// </summary>
  public ChunkCategory GetChunkCategory(int index)
  {
    if(m_categories.InRange(index))
    {
      return m_categories[index];
    }
    return null;
  }
}
