/*
 * Keeps a count for each key: Add sums what is added for a key, while MergeMaximumValues joins two
 * sets so that each key ends with the larger of its two counts.
 */
using System.Collections.Generic;

/// <summary>
/// Instance counts by key.
/// </summary>
public class RequirementDictionary<T>
{
    protected Dictionary<T, int> m_AssetCounts;

    public RequirementDictionary(int capacity)
    {
        m_AssetCounts = new Dictionary<T, int>(capacity);
    }

    /// <summary>
    /// Hands out the live dictionary itself, so changes made through it change these counts.
    /// </summary>
    public Dictionary<T, int> AssetCounts
    {
        get { return m_AssetCounts; }
    }

    public virtual void Add(T key, int count = 1)
    {
        int currentCount;
        // A key seen before has the count added to it: Add(k), then Add(k, 3), gives 4; a new key
        // starts at the count.
        if (m_AssetCounts.TryGetValue(key, out currentCount))
        {
            m_AssetCounts[key] = currentCount + count;
        }
        else
        {
            m_AssetCounts.Add(key, count);
        }
    }

    public virtual void Clear()
    {
        m_AssetCounts.Clear();
    }

    /// <summary>
    /// Each key of other is raised to other's count where that is higher; keys only here are kept.
    /// </summary>
    public void MergeMaximumValues(RequirementDictionary<T> other)
    {
        // Example: {a:2, b:1} merged with {a:3, c:1} gives {a:3, b:1, c:1}.
        foreach (KeyValuePair<T, int> entry in other.m_AssetCounts)
        {
            int currentCount;
            if (m_AssetCounts.TryGetValue(entry.Key, out currentCount))
            {
                if (entry.Value > currentCount)
                {
                    m_AssetCounts[entry.Key] = entry.Value;
                }
            }
            else
            {
                m_AssetCounts.Add(entry.Key, entry.Value);
            }
        }
    }
}
