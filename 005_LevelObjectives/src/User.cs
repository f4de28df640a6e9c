using System;
using System.Linq;
using MiniJSON;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Saves stuff for the player.
/// </summary>
public class User : UserBase<User>
{
    private const string k_UserSettingName = Version.k_UserSettingName;

    /// <summary>
    /// Raising this wipes saved data for every player on a lower version the next time the game
    /// starts.
    /// </summary>
    private const int k_DataVersion = 5;

    /// <summary>
    /// Whether the player has Play Games sign-in switched on.
    /// </summary>
    public const string s_playGameEnabled = "playGameEnabled";

    private List<int> m_PurchaseList;

    private int m_SaveDisableCount = 0;

    public List<int> PurchaseList
    {
        get
        {
            return m_PurchaseList;
        }
    }

    public bool IsSavingEnabled
    {
        get
        {
            return m_SaveDisableCount <= 0;
        }
    }

    public int SavingLockCount
    {
        get
        {
            return m_SaveDisableCount;
        }
    }

    /// <summary>
    /// Handles resetting the preferences and all XML data on boot if it's a Version that's no longer supported.
    /// </summary>
    public bool ShouldResetOnBoot
    {
        get
        {
            if (!GetSetting("_ResetOnBoot", out bool result))
            {
                result = false;
            }

            return result;
        }

        set
        {
            SetSetting("_ResetOnBoot", value);
        }
    }

    public override void Awake()
    {
        // We need to set the key used by our preferences.
        ObscuredPrefs.CryptoKey = "CRYPTO_KEY_PLACEHOLDER";

        // MUST call after injecting custom key and before using Obscured Prefs!
        base.Awake();

        // The wipe also deletes the reset flag itself, so the reset happens only once.
        if (ShouldResetOnBoot)
        {
            DeleteAll();
            UnityEngine.Debug.LogWarning("Wiping user data due to ShouldResetOnBoot being true");
        }

        // Detect version change
        int lastLoadVersion;

        // Data saved by a newer version is kept. A missing version entry, as on a fresh install,
        // is not treated as an upgrade.
        if (Instance.GetSetting(k_UserSettingName, out lastLoadVersion) && lastLoadVersion < k_DataVersion) // Only detect upgrades - Don't destroy save data if rolling back!
        {
            // Detected a version change.
            DeleteAll();

            UnityEngine.Debug.LogWarning($"Wiping user data due to upgrading from version {lastLoadVersion} to version {k_DataVersion}");
        }

        Instance.SetSetting(k_UserSettingName, k_DataVersion);
    }

    public void Start()
    {

    }

    /// <summary>
    /// PreferencesBlock the user so that preference changes are not stored immediately.
    /// Call .ReleaseLock exactly one more time than this to unlock it.
    /// </summary>
    public void AddSavingLock()
    {
        // When '0', there are no locks on saving. Save to preferences before disabling saving
        if(m_SaveDisableCount == 0)
            TryCommitChanges();

        m_SaveDisableCount++;

        MoonBug.Log($"Saving Lock Count ({m_SaveDisableCount})", UnityEngine.Application.isEditor);
    }

    /// <summary>
    /// Releases a preferences lock.
    /// You must call this exactly one more time than you called AddSavingLock, total.
    /// </summary>
    public void ReleaseSavingLock()
    {
        // The count can go below zero; if it does, saving stays disabled until enough
        // AddSavingLock calls bring it back to zero.
        m_SaveDisableCount--;

        if (m_SaveDisableCount < 0)
        {
            MoonBug.LogError("Calling ReleaseSavingLock more times that AddSavingLock!", UnityEngine.Application.isEditor);
        }
        else
        {
            MoonBug.Log($"Saving Lock Count ({m_SaveDisableCount}), IsSavingEnabled: {IsSavingEnabled}", UnityEngine.Application.isEditor);
        }

        if (m_SaveDisableCount == 0)
            TryCommitChanges();
    }

    public bool CheckPurchase(int purchaseID)
    {
        CorrectPurchaseList();

        // Find returns 0 when there is no match, so an item ID of 0 never counts as purchased.
        if (m_PurchaseList.Count > 0 && m_PurchaseList.Find((x) => x == purchaseID) != 0)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Adds a bought itemID to the save data if it isn't already there.
    /// </summary>
    public bool Purchase(int itemID)
    {
        // The updated list is stored as JSON of the form {"PurchaseList":[...]} and is written to
        // disk on the next commit.
        CorrectPurchaseList();

        if (!CheckPurchase(itemID))
        {
            Dictionary<string, object> converter = new Dictionary<string, object>();

            m_PurchaseList.Add(itemID);

            converter.Add("PurchaseList", m_PurchaseList);

            SetSetting("Purchase_Data", MiniJSON.Json.Serialize(converter));

            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Loads the list once, lazily, from the stored JSON. MiniJSON returns numbers as objects, so
    /// each one goes through ToString and int.Parse.
    /// </summary>
    private void CorrectPurchaseList()
    {
        if (m_PurchaseList == null)
        {
            string purchaseData = string.Empty;

            if (!GetSetting("Purchase_Data", out purchaseData))
            {
                m_PurchaseList = new List<int>();
            }
            else
            {
                Dictionary<string, object> data = (Dictionary<string, object>)Json.Deserialize(purchaseData);

                List<object> rawList = (List<object>)data["PurchaseList"];

                m_PurchaseList = new List<int>();

                for (int i = 0; i < rawList.Count; i++)
                {
                    m_PurchaseList.Add(int.Parse(rawList[i].ToString()));
                }
            }
        }
    }

    public override void TryCommitChanges()
    {
        if(IsSavingEnabled)
        {
            base.TryCommitChanges();
        }
    }

    /// <summary>
    /// Function that retrieves the specified saved int flag and increments it by the specified amount. Will return the updated value.
    /// </summary>
    /// <param name="key">Setting key.</param>
    /// <param name="amount">Amount to SetSetting.</param>
    public int IncrementSetting(UserKeys key, int amount)
    {
        return IncrementSetting(key.ToString(), amount);
    }

    /// <summary>
    /// Function that retrieves the specified saved int flag and decrements it by the specified amount. Will return the updated value.
    /// </summary>
    /// <param name="key">Setting key.</param>
    /// <param name="amount">Amount to SetSetting.</param>
    public int DecrementSetting(UserKeys key, int amount)
    {
        return DecrementSetting(key.ToString(), amount);
    }

    public bool GetSetting(UserKeys key, out int result)
    {
        return GetSetting(key.ToString(), out result);
    }

    public void SetSetting(UserKeys key, int value)
    {
        SetSetting(key.ToString(), value);
    }

    public enum UserKeys
    {
        Currency_Coins,
        Currency_Sparks,
        Currency_Trophies,
        Currency_Tickets
    }
}
