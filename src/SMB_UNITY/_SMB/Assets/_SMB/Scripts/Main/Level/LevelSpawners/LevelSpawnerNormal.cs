using UnityEngine;
using System.Collections.Generic;
using System;
using HeavyDutyInspector;

///////////////////////////////////////////////////////////////////////////////
// NOTES //////////////////////////////////////////////////////////////////////
/*
  The node point system was revised on April 20th, 2017 so that levels aren't so 
  boring.  Nodes aren't selected randomly from list anymore, but rather, nodes 
  get assigned a point value when they're created between 1-5.
  The 1-5 is a relatively arbitrary point value system that I made up.  The idea is that 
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
 
public class LevelSpawnerNormal : LevelSpawnerBase
{
  [ReorderableList]
  [SerializeField] protected List<LevelChunk> m_chunks = null;
  
  [ReorderableList]
  [SerializeField] private List<LevelChunk> m_chunksPachinko = null;

  [SerializeField] private LevelChunk m_chunkPrizeWheel = null;
  
  [SerializeField] private LevelChunk m_chunkKongMe = null;
      
  [SerializeField] protected float m_startingSpawnPoints = 2;
  [SerializeField] protected float m_startingSpawnPointsPerSection = 5;
  /// <summary>
  /// Points added per chunk are m_startingSpawnPointsPerSection plus this value for every 100 of
  /// spawn height.
  /// </summary>
  [SerializeField] protected float m_spawnPointsMultPer100m = 5;
  

  // ---------------------------------------------------------------
  protected override float GetAdditionalPointsPerChunk()
  {
    
    // For example, with the defaults at height 300: 5 + 3 × 5 = 20 points per chunk.
    return m_startingSpawnPointsPerSection + (m_chunkSpawnHeight / 100f)* m_spawnPointsMultPer100m;
  }
  // -------------------------------------------------------------------
  internal override void Init(Level lev)
  {
    base.Init(lev);

    foreach (var chunk in m_chunks)
    {
      chunk.Init();
      m_chunkSelector.AddSelection(chunk, chunk.m_chance);

      
      // Other occurrence types are only logged. The chunk stays in the selector.
      if (chunk.Occurence != LevelChunk.ChunkOccurenceType.NORMAL)
      {
        Debug.LogError("LevelChunk.ChunkOccurenceType not used anymore. Should all be normal in this list. " + chunk.name + " is " + chunk.Occurence.ToString());
      }
    }

    foreach (var chunk in m_rewardChunks)
    {
        chunk.Init();
        m_rewardSelector.AddSelection(chunk, chunk.m_chance);
    }



    foreach(var chunk in m_chunksPachinko)
    {
      chunk.Init();
    }

    // Only the main selector gets the generator.
    m_chunkSelector.SetGenny(m_randomGenny);

    m_chunkKongMe.Init();
    m_chunkPrizeWheel.Init();    

    m_chunkAfterHeadStart.Init();
  }

  // ------------------
  internal override void InitSession()
  {
    base.InitSession();

    // Filling stays paused after session start until CommenceLevelFill or
    // CommenceLevelFillPostHeadStart is called.
    m_preventLevelFill = true;
    m_hasFinishedSpawning = false;
    m_spawnPoints = m_startingSpawnPoints;

    // Time-based seed, so normal runs differ each session. unchecked keeps the tick count's
    // truncation to int from throwing.
    m_randomGenny.SetSeed(unchecked((int)DateTime.Now.Ticks));

    m_chunkSpawnHeight = 0;

    SpawnChunkManual(m_chunkStarting);
  }

  // ------------------
  internal void InitSessionKongMe()
  {
    // Special sessions reset the height and place one fixed chunk. They do not resume filling.
    m_chunkSpawnHeight = 0;

    SpawnChunkManual(m_chunkKongMe);
  }

  // ------------------
  internal void InitSessionPachinko()
  {
    m_chunkSpawnHeight = 0;

    int plays = (int)Game.Stats.GetStatPersistent("prizeRefreshCount");
    // The persistent play count, wrapped into the list range, picks which pachinko chunk is used.
    SpawnChunkManual(m_chunksPachinko[plays.Wrap(0, m_chunksPachinko.Count)]);
  }

  // ------------------
  internal void InitSessionPrizeWheel()
  {
    m_chunkSpawnHeight = 0;

    SpawnChunkManual(m_chunkPrizeWheel);
  }

  // ---------------------------------------------------------------
  protected override void FillOutLevel(float startingHeight)
  {
    if ( !m_preventLevelFill )
    {
      while (m_chunkSpawnHeight < startingHeight + m_fillDistance)
      {
        if (m_hasFinishedSpawning)
        {
          break;
        }
        SpawnChunk();
      }
    }
  }
}
