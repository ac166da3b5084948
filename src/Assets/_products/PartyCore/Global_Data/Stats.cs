/*
 * Tracks named float statistics in two sets. The persistent set is restored from and saved to a
 * JSON string, and the session set starts empty and is cleared by InitSession. Writes always go to
 * the session set, and to the persistent set unless persistent is false. Init must run first
 * because it creates both sets.
 */
using System.Collections.Generic;

public class Stats
{
    public class StatsSet
    {
        private Dictionary<string, float> m_stats;
        public StatsSet(string savedInfo)
        {
            if(savedInfo.NotNullOrEmpty())
            {
                var savedJSON = JSONObjectProtostar.Create(savedInfo);
                m_stats = savedJSON.ToDictionaryNumeric();
            }
            else
            {
                m_stats = new Dictionary<string, float>();
            }
        }

        public void SetStat(string key, float val)
        {
            m_stats[key] = val;
        }

        /// <summary>
        /// A missing key counts as zero, so two AdjustStat("wins", 1) calls on a new set give 2.
        /// </summary>
        public void AdjustStat(string key, float delta)
        {
            float val = 0;
            if (m_stats.TryGetValue(key, out val))
            {
                m_stats[key] = val + delta;
            }
            else
            {
                m_stats[key] = delta;
            }
        }

        internal void Clear()
        {
            m_stats.Clear();
        }

        internal string GetString()
        {
           var obj = JSONObjectProtostar.Create(m_stats);
           return obj.ToString();
        }

        /// <summary>
        /// Returns 0 for a key that was never set.
        /// </summary>
        internal float GetStat(string key)
        {
            float val = 0;
            m_stats.TryGetValue(key, out val);
            return val;
        }
    }

    private StatsSet m_session;
    private StatsSet m_persistent;

    public void Init(string savedInfo)
    {
        m_persistent = new StatsSet(savedInfo);
        m_session = new StatsSet(null);
    }

    public void InitSession()
    {
        m_session.Clear();
    }

    /// <summary>
    /// Only the persistent set is serialised, so session values are not saved.
    /// </summary>
    public string GetSaveString()
    {
        return m_persistent.GetString();
    }

    public void SetStat(string key, float val, bool persistent = true)
    {
        if (persistent)
        {
            m_persistent.SetStat(key, val);
        }
        m_session.SetStat(key, val);
    }

    public void AdjustStat(string key, float delta = 1f, bool persistent = true)
    {
        if (persistent)
        {
            m_persistent.AdjustStat(key, delta);
        }
        m_session.AdjustStat(key, delta);
    }

    public float GetStatPersistent(string key)
    {
        return m_persistent.GetStat(key);
    }
}
