/*
 * Lays out rows of coins ahead of the camera, grouped into blocks separated by random gaps. Each
 * block gets a random row style and height, chosen in EndCurrentBlock; SpawnRow places one row and
 * advances the last spawn height. UpdateCoinSpawner is driven externally and spawns at most one
 * row per call while active. Init sets the average gap and starts the first block.
 */
using UnityEngine;

public class CoinChunkSpawner {

    enum RowStyle{
        STRAIGHT,
        STAGGERED,
        LEFT,
        RIGHT,
        TOTAL
    }

    bool m_active = false;
    const string m_coinTemplate = "tplFrenzyCoin";

    float m_initialSpawnHeight = 12f;
    float m_spawnInterval= 1.5f;
    int m_numberPerRow = 7;
    float m_width = 3.5f;
    float m_averageBlockHeight = 5f;
    float m_averageBlockGap = 8f;

    RowStyle m_currentStyle = RowStyle.STRAIGHT;
    float m_lastSpawnHeight = 0f;
    float m_blockHeight = 0f;
    float m_blockGap = 0f;
    float m_lastBlockEnd = 0f;
    int m_rowInBlock = 0;


    public bool IsActive(){
        return m_active;
    }

    public void Init(float m_gapSize){

        // The parameter only sets the average gap; each actual gap is this value times 0.5 to 2.
        m_averageBlockGap = m_gapSize;

        EndCurrentBlock();
        m_lastSpawnHeight = m_initialSpawnHeight;
        m_lastBlockEnd = 0f;
    }

    internal void UpdateCoinSpawner (){
        if(m_active == true){
            // Rows are placed relative to a point 10 units above the camera, so they appear before
            // they come into view.
            float currentHeight = Game.Camera.Position.y + 10f;
            if(currentHeight > m_initialSpawnHeight){
                // A block ends once that point passes its end plus gap plus height. Example: block
                // end 12, gap 8, height 6 ends it at 26.
                if(currentHeight >= m_lastBlockEnd + m_blockGap + m_blockHeight){
                    EndCurrentBlock();
                }else{
                    if(currentHeight - m_lastSpawnHeight >= m_spawnInterval){
                        SpawnRow(m_lastSpawnHeight + m_spawnInterval, m_currentStyle);
                    }
                }
            }
        }
    }

    void EndCurrentBlock(){

        // The next block starts where the last row was, and the last spawn height jumps past the
        // gap, so the first row of the new block lands one interval above the gap.
        m_blockGap = m_averageBlockGap*Random.Range(0.5f, 2.0f);

        m_lastBlockEnd = m_lastSpawnHeight;
        m_lastSpawnHeight = m_lastBlockEnd + m_blockGap;

        // The integer Random.Range excludes its upper bound, so TOTAL is never picked.
        m_currentStyle = (RowStyle)Random.Range((int)RowStyle.STRAIGHT,(int)RowStyle.TOTAL);

        switch(m_currentStyle){

            case RowStyle.STRAIGHT:
            m_blockHeight = m_averageBlockHeight*Random.Range(1.0f, 2.0f);
            break;
            case RowStyle.STAGGERED:
            m_blockHeight = m_averageBlockHeight*Random.Range(1.0f, 2.0f);
            break;
            case RowStyle.LEFT:
            // Half-row styles get blocks 1.5 times taller.
            m_blockHeight = m_averageBlockHeight*Random.Range(1.0f, 2.0f)*1.5f;
            break;
            case RowStyle.RIGHT:
            m_blockHeight = m_averageBlockHeight*Random.Range(1.0f, 2.0f)*1.5f;
            break;

        }

        m_rowInBlock = 0;
    }

    void SpawnRow(float height, RowStyle style){

        float xpos = 0;
        bool spawn = false;
        for(int i = 0; i < m_numberPerRow; ++i){

            switch(style){
                case RowStyle.STRAIGHT:
                spawn = true;
                // Maps index 0..n-1 onto -1..1 times the width. With 7 coins and width 3.5: i=0
                // gives -3.5, i=3 gives 0, i=6 gives 3.5, spaced about 1.167 apart.
                xpos = ((i/((float)(m_numberPerRow-1)*0.5f)) - 1f) * m_width;
                break;
                case RowStyle.STAGGERED:
                
                // Odd rows in a block are full straight rows; even rows, starting with the first,
                // shift by half a spacing (about 0.583) and drop the last coin, so six coins sit
                // between the straight positions.
                if(m_rowInBlock%2 > 0){
                    //straight
                    spawn = true;
                    xpos = ((i/((float)(m_numberPerRow-1)*0.5f)) - 1f) * m_width;
                }else{
                    //staggered
                    spawn = i != m_numberPerRow-1; 
                    float offset = (m_width * 2f)/((float)(m_numberPerRow - 1));
                    xpos = ((i / ((float)(m_numberPerRow - 1) * 0.5f)) - 1f) * m_width + offset * 0.5f;
                }

                break;
                case RowStyle.LEFT:
                // With 7 coins, LEFT keeps indices 0 to 3 and RIGHT keeps 3 to 6, so both include
                // the centre coin.
                spawn = i < ((m_numberPerRow + 1)/ 2); 
                xpos = ((i/((float)(m_numberPerRow-1)*0.5f)) - 1f) * m_width;
                break;
                case RowStyle.RIGHT:
                spawn = i >= (m_numberPerRow/ 2); 
                xpos = ((i/((float)(m_numberPerRow-1)*0.5f)) - 1f) * m_width;
                break;

            }

            if(spawn){
                Collectible coin = Game.Entities.Spawn("collectible", m_coinTemplate, new Vector3(xpos, height, 0.0f)) as Collectible;
                if(coin.NotNull()){
                    // A -1 speed leaves the coin non-flying with no wings, so it uses normal
                    // movement in Collectible.Update.
                    coin.SetSpawnStyle(false, -1f);
                    coin.transform.parent = Game.Level.LevelEntityContainer;
                }
            }
        }
        m_rowInBlock++;
        m_lastSpawnHeight = height;
    }

    internal void SetActive(bool active){
        // Resetting to 0 makes the next updates spawn rows from height 1.5 upward, one interval
        // per call, until rows catch up with the camera.
        if(active){m_lastSpawnHeight = 0;}
        m_active = active;
    }
}
