using SelnoRelClient.Store.Core;
using System;
using UnityEngine;

/// <summary>
/// A visual slot that fits into a store item office display. Represents the
/// cost of an item whether it be in sparks or IAP.
/// </summary>
/// <notes>
/// 
/// This class is deprecated, we now have the series of UIPurchasePackages* scripts
/// 
/// </notes>
[Obsolete("Use UICostDisplay instead")]
[AddComponentMenu("Obsolete/CostDisplay (Obsolete)")]
public class CostDisplay : MonoBehaviour
{
    [SerializeField]
    [Header("In Game Currency")]
    private GameObject m_IAPRoot;

    [SerializeField]
    private GameObject m_SoftCurrencyRoot;

    [SerializeField]
    private UILabel m_IAPLabel;

    [SerializeField]
    private UILabel m_SoftCurrencyLabel;

    [SerializeField]
    private Color32 m_PriceColourAffordable;

    [SerializeField]
    private Color32 m_PriceColourUnaffordable;

    // use this to show or hide the currency label. i.e. SnippetIndicator:
    [SerializeField]
    private bool m_ShowCurrency;

    // key in playerprefs that tracks the users persistent sparks
    // set to null if no sparks

    // Could become out of date
    private string m_PersistentSparksString;

    // Could become out of date
    private int m_RequiredSparks;

    private StoreCostPackage m_StoreCostPackage;

    private bool fInAppPurchase;

    /// <summary>
    /// Chooses the IAP or the sparks display by cost type; any other cost type leaves both roots as
    /// they were.
    /// </summary>
    public void Initialise(StoreCostPackage costPackage)
    {
        // check if it's IAP.
        InAppPurchaseCost iapCost = costPackage as InAppPurchaseCost;
        if (iapCost != null)
        {
            m_IAPRoot.SetActive(true);
            m_SoftCurrencyRoot.SetActive(false);

            fInAppPurchase = true;

            string itemString;
            // The label shows whatever string the store lookup returns; the return value is not
            // checked.
            StoreManager.instance.IsItemAvailableForPurchase(iapCost, out itemString);
            m_IAPLabel.text = itemString;
            UpdateAffordability();
            return;
        }

        // Check if it's sparks
        SelnoRelClient.Welrovio.StoreItems.SparksCostPackage sparksCost = costPackage as SelnoRelClient.Welrovio.StoreItems.SparksCostPackage;
        if(sparksCost != null)
        {
            m_IAPRoot.SetActive(false);
            m_SoftCurrencyRoot.SetActive(true);

            fInAppPurchase = false;

            m_SoftCurrencyLabel.text = sparksCost.decryptedSparks.ToString();
            // Stores the settings key only; the balance is re-read on every affordability check.
            m_PersistentSparksString = PlayerPrefsStrings.PersistentMoneyKey;
            // safe to cache since we're not going to mutate the player prefs within
            // the execution of this class instance.
            m_RequiredSparks = sparksCost.decryptedSparks;

            UpdateAffordability();

            if(m_ShowCurrency)
            {
                // Appended after the number is set, so the label reads "<cost>  cards".
                m_SoftCurrencyLabel.text += "  cards";
            }
            return;
        }
    }

    private void UpdateAffordability()
    {
        int persistentSparks;
        // Reads with the key set in Initialise, so this must not run before Initialise has chosen
        // a cost type.
        User.Instance.GetSetting(m_PersistentSparksString, out persistentSparks);

        if (fInAppPurchase)
        {
            // IAP prices are always shown as affordable.
            m_IAPLabel.color = m_PriceColourAffordable;
        }
        else
        {
            int currentPlayerSparks = persistentSparks;

            if (currentPlayerSparks >= m_RequiredSparks)
            {
                m_SoftCurrencyLabel.color = m_PriceColourAffordable;
            }
            else
            {
                m_SoftCurrencyLabel.color = m_PriceColourUnaffordable;
            }
        }
    }

    /// <summary>
    /// This was initially implemented to poll when a purchase has been made for the soft currency.
    /// </summary>
    void Update()
    {
        // Runs every frame so the colour updates after a soft currency purchase without an event.
        UpdateAffordability();
    }
}
