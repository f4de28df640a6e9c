/*
 * Shows an item's price either as an in-app purchase price string or as a soft-currency amount
 * (Sparks or Kudos) filled into templated labels. Initialise hides both layouts and then activates
 * only the one that could handle the cost. The soft layout stores the currency key and cost it was
 * given. Update then uses them each frame to restyle the labels as affordable or unaffordable
 * against the user's current balance.
 */
using System.Collections.Generic;
using SelnoRelClient.Welrovio.StoreItems;
using SelnoRelClient.Store.Core;
using UnityEngine;

[AddComponentMenu("NGUI/Extension/CostDisplay")]
public class UICostDisplay : MonoBehaviour, ValidationUtility.IValidatable
{
    /// <summary>
    /// Placeholder in a label's TokenText that is replaced with the numeric cost.
    /// </summary>
    public const string kToken_CostNumber = "{Cost}";
    /// <summary>
    /// Placeholder that is replaced with the localised currency name.
    /// </summary>
    public const string kToken_CostCurrency = "{Currency}";
    /// <summary>
    /// Both placeholders, with the currency token listed first.
    /// </summary>
    public static string[] kTokens = new string[] { kToken_CostCurrency, kToken_CostNumber };

    [SerializeField] private SoftLayout m_SoftCostLayout;
    [SerializeField] private IAPLayout m_IAPCostLayout;


    /// <summary>
    /// Both layouts start hidden, so nothing shows until an Initialise call picks one.
    /// </summary>
    private void Awake()
    {
        if (m_SoftCostLayout.Root != null)
        {
            m_SoftCostLayout.Root.SetActive(false);
        }
        if (m_IAPCostLayout.Root != null)
        {
            m_IAPCostLayout.Root.SetActive(false);
        }
    }

    /// <summary>
    /// The in-app purchase type is checked first. Any other cost goes to the soft layout, which
    /// accepts only Sparks or Kudos packages. A null cost matches neither branch and logs the
    /// null-cost error.
    /// </summary>
    public void Initialise(StoreCostPackage costAmount)
    {
        if (m_SoftCostLayout.Root)
        {
            m_SoftCostLayout.Root.SetActive(false);
        }
        if (m_IAPCostLayout.Root)
        {
            m_IAPCostLayout.Root.SetActive(false);
        }

        if (costAmount is InAppPurchaseCost iapCost)
        {
            m_IAPCostLayout.Initialise(iapCost);
            m_IAPCostLayout.Root.SetActive(true);
        }
        else if (m_SoftCostLayout.TryInitialise(costAmount))
        {
            m_SoftCostLayout.Root.SetActive(true);
        }
        else if (costAmount != null)
        {
            Debug.LogError("Don't know how to initalise UICostDisplay with cost of type " + costAmount.GetType().Name, gameObject);
        }
        else
        {
            Debug.LogError("Can't initalise UICostDisplay to null cost", gameObject);
        }
    }

    /// <summary>
    /// Always uses the soft layout with the Sparks icon and name, but the affordability check reads
    /// the balance under currencyKey. The soft TryInitialise overload for an int always returns
    /// true, so the soft root is always shown.
    /// </summary>
    public void Initialise(int a_Spark, string currencyKey = "Currency_Sparks")
    {
        m_SoftCostLayout.Root.SetActive(false);
        if (m_IAPCostLayout.Root != null)
        {
            m_IAPCostLayout.Root.SetActive(false);
        }

        if (m_SoftCostLayout.TryInitialise(a_Spark, currencyKey))
        {
            m_SoftCostLayout.Root.SetActive(true);
        }
    }

    public void Disable()
    {
        // Overwrites only the first label's text, leaving any other labels as they were.
        m_SoftCostLayout.Labels[0].Label.text = UIConstants.kSetAsDefault;
    }

    /// <summary>
    /// The colour is refreshed every frame while the soft layout is visible, so it switches style
    /// as soon as the user's balance crosses the cost.
    /// </summary>
    private void Update()
    {
        if (m_SoftCostLayout.Root != null && m_SoftCostLayout.Root.activeSelf)
        {
            m_SoftCostLayout.UpdateCostColour();
        }
    }

    /// <summary>
    /// The soft layout must have at least one label, because the display writes into Labels[0] and
    /// loops over Labels.
    /// </summary>
    public void RunValidation()
    {
        if (m_SoftCostLayout.Labels == null || m_SoftCostLayout.Labels.Length == 0)
        {
            throw new ValidationException("Is missing labels", gameObject, null);
        }
    }

    [System.Serializable]
    public class IAPLayout
    {
        public GameObject Root;
        public UILabel CostLabel;

        /// <summary>
        /// The label shows the price string written out by the store manager for this cost.
        /// </summary>
        public void Initialise(InAppPurchaseCost cost)
        {
            StoreManager.instance.IsItemAvailableForPurchase(cost, out string price);

            if (CostLabel)
            {
                CostLabel.text = price;
            }
        }
    }

    [System.Serializable]
    public class SoftLayout
    {
        public GameObject Root;
        public UISprite CostSprite;
        public LabelToken[] Labels;

        [LabelStyle(false)]
        public int AffordableStyle;

        [LabelStyle(false)]
        public int UnaffordableStyle;

        /// <summary>
        /// The user setting that is read as the current balance. When empty, the balance is treated
        /// as 0.
        /// </summary>
        private string m_CurrencyKey;
        private string m_CurrencyName;
        /// <summary>
        /// The cost that the balance is compared against in UpdateCostColour.
        /// </summary>
        private int m_CurrencyCost;

        public bool TryInitialise(StoreCostPackage costAmount)
        {
            if (costAmount is SparksCostPackage sparkCost)
            {
                SingletonMonoBehaviour<UI>.Instance.SetSprite(CostSprite, UIConstants.kSprite_CurrencySparkIcon);

                m_CurrencyName = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Sparks);
                m_CurrencyKey = Constants.kCurrencyKey_Sparks;
                m_CurrencyCost = sparkCost.decryptedSparks;
                // With a cost of 250 and a TokenText of "{Cost} {Currency}", the label becomes
                // "250" followed by the localised Sparks name.
                Dictionary<string, string> currencyTokenReplaceList = new Dictionary<string, string>()
                {
                    {UICostDisplay.kToken_CostNumber, m_CurrencyCost.ToString()},
                    {UICostDisplay.kToken_CostCurrency, m_CurrencyName}
                };
                for (int i = 0; i < Labels.Length; i++)
                {
                    Labels[i].UpdateLabel(currencyTokenReplaceList);
                }
                // The style is applied straight away so the first frame is already correct,
                // without waiting for Update.
                UpdateCostColour();

                return true;
            }
            else if (costAmount is KudosCostPackage kudosCost)
            {
                if (CostSprite != null)
                {
                    SingletonMonoBehaviour<UI>.Instance.SetSprite(CostSprite, UIConstants.kSprite_CurrencyKudosIcon);
                }

                m_CurrencyName = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Kudos);
                m_CurrencyKey = Constants.kCurrencyKey_Kudos;
                m_CurrencyCost = kudosCost.decryptedKudos;
                Dictionary<string, string> currencyTokenReplaceList = new Dictionary<string, string>()
                {
                    {UICostDisplay.kToken_CostNumber, m_CurrencyCost.ToString()},
                    {UICostDisplay.kToken_CostCurrency, m_CurrencyName}
                };
                for (int i = 0; i < Labels.Length; i++)
                {
                    Labels[i].UpdateLabel(currencyTokenReplaceList);
                }
                UpdateCostColour();
                return true;
            }
            // Anything other than a Sparks or Kudos package, including null, is rejected without
            // changing the labels or the stored cost.
            return false;
        }

        /// <summary>
        /// Takes the cost as a plain number instead of a package, so the balance key can differ
        /// from the Sparks name and icon that are shown.
        /// </summary>
        public bool TryInitialise(int a_Spark, string currencyKey = "Currency_Sparks")
        {
            if (CostSprite)
            {
                SingletonMonoBehaviour<UI>.Instance.SetSprite(CostSprite, UIConstants.kSprite_CurrencySparkIcon);
            }

            m_CurrencyName = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Sparks);
            m_CurrencyKey = currencyKey;
            m_CurrencyCost = a_Spark;
            Dictionary<string, string> currencyTokenReplaceList = new Dictionary<string, string>()
            {
                {UICostDisplay.kToken_CostNumber, a_Spark.ToString()},
                {UICostDisplay.kToken_CostCurrency, m_CurrencyName}
            };

            for (int i = 0; i < Labels.Length; i++)
            {
                Labels[i].UpdateLabel(currencyTokenReplaceList);
            }

            UpdateCostColour();

            return true;
        }


        public void UpdateCostColour()
        {
            int currencyAmount;

            // With no key, an empty or null one, the balance is taken as 0. The cost then counts
            // as affordable only if it is 0 or less.
            if (!string.IsNullOrEmpty(m_CurrencyKey))
            {
                SingletonMonoBehaviour<User>.Instance.GetSetting(m_CurrencyKey, out currencyAmount);
            }
            else
            {
                currencyAmount = 0;
            }

            int styleToApply;
            // The comparison includes equality: a balance of 250 against a cost of 250 is
            // affordable, while 249 is unaffordable.
            if (currencyAmount >= m_CurrencyCost)
            {
                styleToApply = AffordableStyle;
            }
            else
            {
                styleToApply = UnaffordableStyle;
            }

            for (int i = 0; i < Labels.Length; i++)
            {
                SingletonMonoBehaviour<UIStyleManager>.Instance.ApplyStyle(styleToApply, Labels[i].Label);
            }
        }
    }

    [System.Serializable]
    public class LabelToken
    {
        public UILabel Label;

        [Tooltip("e.g.: {Cost} Sparks")]
        public string TokenText;

        public void UpdateLabel(Dictionary<string, string> tokenLists)
        {
            Label.text = SwapTokens(TokenText, tokenLists);
        }

        /// <summary>
        /// Each token is replaced everywhere it occurs, one token after another. A replacement
        /// value that itself contains a token's text can therefore be substituted again by a later
        /// pass.
        /// </summary>
        public static string SwapTokens(string str, Dictionary<string, string> tokenLists)
        {
            foreach (var pkTokenList in tokenLists)
            {
                str = str.Replace(pkTokenList.Key, pkTokenList.Value);
            }

            return str;
        }
    }
}
