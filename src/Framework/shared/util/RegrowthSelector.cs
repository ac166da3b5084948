/*
 * Picks items at random, weighted by a per-item chance that drops to zero when the item is chosen
 * and then regrows each tick back to its maximum. RegrowthSelectionParams holds the maximum
 * chance, the regrowth rate as a fraction of that maximum, and a cooldown in ticks; the JSON class
 * carries the same values. The selector owns one Selection per item. A caller ticks all of them
 * with Update and then draws with Select or a SelectObject variant, which weights each selectable
 * entry by its current chance. A masked entry is left out of draws until it is unmasked.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class RegrowthSelectionParamsJSON
{
    /// <summary>
    /// on completion: will cancel regrowth ticks on success!
    /// </summary>
    [SerializeField]
    public int nonSelectTicks;
    [SerializeField]
    public float maxChance = 1, regrowth = 1;
}

[System.Serializable]
public class RegrowthSelectionParams
{
    /// <summary>
    /// on completion: will cancel regrowth ticks on success!
    /// </summary>
    [SerializeField]
    public int m_nonSelectTicks;
    /// <summary>
    /// m_regrowth is the fraction of m_maxChance added per tick. For example, 0.25 brings a zeroed
    /// chance back to full in four ticks once the cooldown ends.
    /// </summary>
    [SerializeField]
    public float m_maxChance = 1, m_regrowth = 1;

    public RegrowthSelectionParams()
    {
        m_maxChance = 1;
        m_regrowth = 1;
        m_nonSelectTicks = 0;
    }

    public RegrowthSelectionParams(RegrowthSelectionParamsJSON json)
    {
        m_maxChance = json.maxChance;
        m_regrowth = json.regrowth;
        m_nonSelectTicks = json.nonSelectTicks;
    }

    public RegrowthSelectionParams(float maxChance, float regrowth, int nonSelectTicks)
    {
        m_maxChance = maxChance;
        m_regrowth = regrowth;
        m_nonSelectTicks = nonSelectTicks;
    }
}

public class RegrowthSelector<T>
{
    public class Selection<T1>
    {
        /// <summary>
        /// Held by reference, so every entry built from the same params object sees later edits to
        /// it.
        /// </summary>
        RegrowthSelectionParams m_params;
        float m_currentChance;
        bool m_masked;
        int m_nonSelectionTicks;

        T1 m_item = default(T1);
        public Selection(RegrowthSelectionParams param, T1 item)
        {
            m_item = item;
            InitParams(param);
        }

        public T1 Item => m_item;

        public float CurrentChance => m_currentChance;

        /// <summary>
        /// The tick count must be below zero, so a newly created or re-initialised entry needs one
        /// Update before it can be drawn.
        /// </summary>
        public bool IsSelectable() => !m_masked && m_nonSelectionTicks < 0; 

        public void InitParams(RegrowthSelectionParams param)
        {
            m_params = param;
            Init();
        }

        public void Init()
        {
            m_masked = false;
            m_currentChance = m_params.m_maxChance;
            m_nonSelectionTicks = 0;
        }

        /// <summary>
        /// The count stops at -1, so it only moves while a cooldown is pending. Trace with cooldown
        /// 2, regrowth 0.5 and max 1: after selection the ticks are 2 and the chance 0. Then ticks
        /// 1 with chance 0, ticks 0 with chance 0.5, and ticks -1 with chance 1, at which point the
        /// entry is selectable again.
        /// </summary>
        public void Update()
        {
            if (m_nonSelectionTicks >= 0)
            {
                m_nonSelectionTicks--;
            }

            if (m_nonSelectionTicks <= 0)
            {
                m_currentChance += m_params.m_maxChance * m_params.m_regrowth;
                if (m_currentChance > m_params.m_maxChance)
                {
                    m_currentChance = m_params.m_maxChance;
                }
            }
        }

        public void Selected()
        {
            m_nonSelectionTicks = m_params.m_nonSelectTicks;
            m_currentChance = 0;
        }

        internal void SetMasked(bool masked)
        {
            m_masked = masked;
        }
    }

    List<Selection<T>> m_selections;

    /// <summary>
    /// Recomputed only in Update, so it reflects the entries as of the last tick.
    /// </summary>
    int m_validSelections;

    MTRandom m_randomGenny;

    public RegrowthSelector()
    {
        m_selections = new List<Selection<T>>();
    }

    public RegrowthSelector(int capacity)
    {
        m_selections = new List<Selection<T>>(capacity);
    }

    public void SetGenny(MTRandom genny)
    {
        m_randomGenny = genny;
    }

    public void AddSelection(T item, RegrowthSelectionParams param)
    { 
        m_selections.Add(new Selection<T>(param, item));
    }

    public void Update()
    {
        m_validSelections = 0;
        for (int i = 0; i < m_selections.Count; i++)
        {
            Selection<T> sel = m_selections[i];
            sel.Update();
            if (sel.IsSelectable())
            {
                m_validSelections++;
            }
        }
    }

    float GetRandom(float total)
    {
        if (m_randomGenny == null)
        {
            return Random.Range(0, total);
        }
        else
        {
            return (float)m_randomGenny.value(false) * total;
        }
    }

    public int Select()
    {
        float total = 0;
        int last = -1;
        for (int i = 0; i < m_selections.Count; i++)
        {
            if (m_selections[i].IsSelectable())
            {
                total += m_selections[i].CurrentChance;
                last = i;
            }
        }
        // -1 means no entry is selectable: the list is empty, or every entry is masked or cooling
        // down.
        if (last < 0)
        {
            return -1;
        }
        float chance = GetRandom(total);
        float totalCheck = 0;
        for (int i = 0; i < m_selections.Count; i++)
        {
            Selection<T> sel = m_selections[i];
            if (sel.IsSelectable())
            {
                totalCheck += sel.CurrentChance;
                // The draw can equal a running total, so a zero-chance entry can still win. For
                // example, a draw of 0 picks the first selectable entry even when all chances are
                // 0.
                if (chance <= totalCheck)
                {
                    sel.Selected();
                    return i;
                } 
            }
        }
        // Covers a draw that float rounding leaves just above the final running total, giving it
        // to the last selectable entry.
        m_selections[last].Selected();
        return last;
    }

    public void SetMaskedByIndex(int index, bool masked)
    {
        if (m_selections.InRange(index))
        {
            m_selections[index].SetMasked(masked);
        }
    }

    public void ClearMasks()
    {
        for (int i = 0; i < m_selections.Count; i++)
        {
            m_selections[i].SetMasked(false);
        }
    }

    public T SelectObject()
    {
        if (m_selections.Count == 0)
        {
            return default(T);
        }
        // default(T) comes back both for an empty list and when nothing is selectable, while
        // Select distinguishes the second case with -1.
        int i = Select();
        if (i < 0)
        {
            return default(T);
        }
        return m_selections[i].Item;
    }

    public T GetObject(int index)
    {
        if (m_selections.InRange(index))
        {
            return m_selections[index].Item;
        }
        return default(T);
    }

    public T SelectObjectAndMask()
    {
        if (m_selections.Count == 0)
        {
            return default(T);
        }
        int i = Select();
        if (i < 0)
        {
            return default(T);
        }
        // Masking the winner keeps it out of later draws until ClearMasks or SetMaskedByIndex(i,
        // false) is called, so repeated calls pick without repeats.
        SetMaskedByIndex(i, true);
        return m_selections[i].Item;
    }

    internal int GetNumValidSelections()
    {
        return m_validSelections;
    }

    internal int GetNumSelections()
    {
        return m_selections.Count;
    }

    public void Clear()
    {
        m_selections.Clear();
        m_validSelections = 0;
    }

    /// <summary>
    /// Resets every entry to full chance, unmasked, with ticks at 0, so one Update is again needed
    /// before drawing.
    /// </summary>
    internal void Init()
    {
        for (int i = 0; i < m_selections.Count; i++)
        {
            m_selections[i].Init();
        }
    }

    internal Selection<T> GetSelection(int i)
    {
        // Unlike GetObject, this does no range check, and an invalid index throws from the list.
        return m_selections[i];
    }
}
