/*
 * Shows the price of a store cost package in soft currency. For a sparks package, Initialise sets
 * the spark sprite and price text and stores the key and cost. Update then recolours the label
 * each frame by comparing the user's balance with that cost. An in-app purchase package only
 * queries the store and leaves the display as it is; any other type throws.
 */
using UnityEngine;
using SelnoRelClient.Store.Core;
using SelnoRelClient.Welrovio.StoreItems;

[AddComponentMenu("Obsolete/SoftCostDisplay (Obsolete)")]
[System.Obsolete("Use UICostDisplay instead")]
public class SoftCostDisplay : MonoBehaviour
{
    [Header("In Game Currency")]
    [SerializeField] private UISprite m_SoftCurrencySprite;
    [SerializeField] private UILabel m_SoftCurrencyPrice;
    [SerializeField] private Color32 m_PriceColourAffordable;
    [SerializeField] private Color32 m_PriceColourUnaffordable;

    private string mSoftKey;
    private int mSoftCost;
    private StoreCostPackage mCostPackage;

    public void Initialise(StoreCostPackage a_CostPackage)
    {
        InAppPurchaseCost iapCost = a_CostPackage as InAppPurchaseCost;
        if (iapCost != null)
        {
            string amount;
            // The returned availability and amount are not used.
            StoreManager.instance.IsItemAvailableForPurchase(iapCost, out amount);
            return;
        }

        SparksCostPackage sparksPackage = a_CostPackage as SparksCostPackage;
        if (sparksPackage != null)
        {
            SingletonMonoBehaviour<UI>.Instance.SetSprite(m_SoftCurrencySprite, "cp_blue_spark_small_orn");
            m_SoftCurrencyPrice.text = sparksPackage.decryptedSparks.ToString();
            mSoftKey = "Sparks";
            mSoftCost = sparksPackage.decryptedSparks;
            UpdateColour();
            return;
        }

        throw new System.Exception("Storecostpackage is not a known cost package type! type: " + a_CostPackage.GetType());
    }

    private void UpdateColour()
    {
        int val;
        SingletonMonoBehaviour<User>.Instance.GetSetting(mSoftKey, out val);

        // Equal counts as affordable: 50 sparks against a cost of 50 shows the affordable colour.
        if (val >= mSoftCost)
        {
            m_SoftCurrencyPrice.color = m_PriceColourAffordable;
        }
        else
        {
            m_SoftCurrencyPrice.color = m_PriceColourUnaffordable;
        }
    }

    private void Update()
    {
        UpdateColour();
    }
}
