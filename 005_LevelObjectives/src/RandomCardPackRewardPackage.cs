using System;
using UnityEngine;
using SelnoRelClient.Store.Core;

/// <summary>
/// A card pack drawn at random: how many cards and unique tricks it holds, a drop rate and a
/// guaranteed count for each rarity, and the ranges of extra sparks and tickets. Counts are kept
/// masked with a key and read through the properties.
/// </summary>
public class RandomCardPackRewardPackage : CardPackRewardPackageBase
{
    /// <summary>
    /// Each rarity has its own key, separate from the package's m_Key, and Encrypt replaces it
    /// every time.
    /// </summary>
    [Serializable]
    public class RarityEntry
    {
        /// <summary>
        /// The drop rate stays plain: Encrypt never masks it, and DecryptedDropRate returns the
        /// field unchanged.
        /// </summary>
        [SerializeField] public float DropRate;
        [SerializeField] public int GuaranteedCount;

        private int pKeyInt = 0;

        /// <summary>
        /// Masks the guaranteed count again under a fresh key. The drop rate is kept as it is.
        /// </summary>
        public void Encrypt()
        {
            int guaranteedCount = DecryptedGuaranteedCount;
            pKeyInt = StoreDataEncrypter.RandomKey_Int();
            GuaranteedCount = StoreDataEncrypter.Encrypt(guaranteedCount, pKeyInt);
        }

        public float DecryptedDropRate
        {
            get { return DropRate; }
        }

        public int DecryptedGuaranteedCount
        {
            get { return StoreDataEncrypter.Decrypt(GuaranteedCount, pKeyInt); }
        }
    }

    [SerializeField] private int m_TargetCards;
    [SerializeField] private int m_MaxUniqueTricks;

    [SerializeField] private RarityEntry m_CommonRarity = new RarityEntry();
    [SerializeField] private RarityEntry m_UncommonRarity = new RarityEntry();
    [SerializeField] private RarityEntry m_RareRarity = new RarityEntry();
    [SerializeField] private RarityEntry m_EpicRarity = new RarityEntry();
    [SerializeField] private RarityEntry m_LegendaryRarity = new RarityEntry();

    [SerializeField] private int m_MinSparks;
    [SerializeField] private int m_MaxSparks;
    [SerializeField] private int m_MinTickets;
    [SerializeField] private int m_MaxTickets;

    /// <summary>
    /// One key shared by the six int fields below. The getters decrypt with whatever key is
    /// current.
    /// </summary>
    private int m_Key;

    public int TargetCards { get { return StoreDataEncrypter.Decrypt(m_TargetCards, m_Key); } }
    public int MaxUniqueTricks { get { return StoreDataEncrypter.Decrypt(m_MaxUniqueTricks, m_Key); } }

    public RarityEntry CommonRarity { get { return m_CommonRarity; } }
    public RarityEntry UncommonRarity { get { return m_UncommonRarity; } }
    public RarityEntry RareRarity { get { return m_RareRarity; } }
    public RarityEntry EpicRarity { get { return m_EpicRarity; } }
    public RarityEntry LegendaryRarity { get { return m_LegendaryRarity; } }

    public int MinSparks { get { return StoreDataEncrypter.Decrypt(m_MinSparks, m_Key); } }
    public int MaxSparks { get { return StoreDataEncrypter.Decrypt(m_MaxSparks, m_Key); } }
    public int MinTickets { get { return StoreDataEncrypter.Decrypt(m_MinTickets, m_Key); } }
    public int MaxTickets { get { return StoreDataEncrypter.Decrypt(m_MaxTickets, m_Key); } }

    public override void Encrypt()
    {
        int[] values = { TargetCards, MaxUniqueTricks, MinSparks, MaxSparks, MinTickets, MaxTickets };
        m_Key = StoreDataEncrypter.RandomKey_Int();
        m_TargetCards = StoreDataEncrypter.Encrypt(values[0], m_Key);
        m_MaxUniqueTricks = StoreDataEncrypter.Encrypt(values[1], m_Key);
        m_MinSparks = StoreDataEncrypter.Encrypt(values[2], m_Key);
        m_MaxSparks = StoreDataEncrypter.Encrypt(values[3], m_Key);
        m_MinTickets = StoreDataEncrypter.Encrypt(values[4], m_Key);
        m_MaxTickets = StoreDataEncrypter.Encrypt(values[5], m_Key);

        // Each entry masks only its guaranteed count, under its own fresh key.
        RarityEntry[] rarities = { m_CommonRarity, m_UncommonRarity, m_RareRarity, m_EpicRarity, m_LegendaryRarity };
        for (int i = 0; i < rarities.Length; i++)
        {
            rarities[i].Encrypt();
        }
    }
}
