using UnityEngine;

namespace Host
{
    public partial class SceneBuilder
    {
        /// <summary>
        /// The featured card purchase popup the store's featured page opens for a card of the day:
        /// the card, its upgrade progress and buy-one / buy-all buttons priced in Kudos. The screen
        /// sits on its panel (it finds its panel by its own name), as CardPackPurchasePopup does.
        /// </summary>
        private void UIBuildFeaturedCardPurchase(GameObject root)
        {
            // The panel's name matches the component's type name. Changing it would break how the
            // screen finds its panel.
            GameObject panel = UIPanelNamed(root, "FeaturedCardPurchase", 57);
            FeaturedCardPurchase popup = panel.AddComponent<FeaturedCardPurchase>();
            popup.m_Popup = true;
            UISprite background = UISpriteNamed(panel, "FeaturedPurchaseBackground", "Blank");
            // Fields are set by name as strings, so renaming a field on FeaturedCardPurchase is
            // not caught at compile time.
            Set(popup, "m_TintableObjects", new UISprite[] { background });
            Set(popup, "m_CardTitle", UILabelNamed(panel, "FeaturedCardTitle", ""));
            Set(popup, "m_CardRoot", UISpriteNamed(panel, "FeaturedCardRoot", "Blank").gameObject);
            Set(popup, "m_CentreGemSprite", UISpriteNamed(panel, "FeaturedCentreGem", "Blank"));
            Set(popup, "m_CardsLeftCountLabel", UILabelNamed(panel, "FeaturedCardsLeft", ""));

            GameObject bar = UISpriteNamed(panel, "FeaturedProgressBar", "Blank").gameObject;
            UIProgressBar progress = bar.AddComponent<UIProgressBar>();
            UISprite fill = UISpriteNamed(bar, "FeaturedProgressFill", "Blank");
            // One fill sprite is both the bar's foreground and m_ProgressBarSprite, so the bar and
            // the popup act on the same widget.
            progress.foregroundWidget = fill;
            Set(popup, "m_CardProgressBar", progress);
            Set(popup, "m_ProgressBarSprite", fill);
            Set(popup, "m_SegmentSprite", UISpriteNamed(bar, "FeaturedProgressSegments", "Blank"));
            Set(popup, "m_CardProgress", UILabelNamed(bar, "FeaturedCardProgress", ""));
            GameObject alert = UINode(bar, "FeaturedUpgradeAvailable");
            // The tween goes on the icon inside the alert node, not on the node stored as
            // m_UpgradeAvailableAlert.
            UITween<TweenScale>(UISpriteNamed(alert, "FeaturedUpgradeAvailableIcon", "Blank").gameObject, 0, 0.5f);
            Set(popup, "m_UpgradeAvailableAlert", alert);

            GameObject buyOne = UINode(panel, "FeaturedBuyOne");
            // The cost display is built as a child of the button, so it moves and hides with the
            // button.
            GameObject buyOneButton = UIButtonNamed(buyOne, "FeaturedBuyOneButton", popup, "OnBuyOnceClicked", null).gameObject;
            Set(popup, "m_BuyOneButtonRoot", buyOne);
            Set(popup, "m_SparksCostOne", UIBuildCostDisplay(buyOneButton, "FeaturedCostOne"));

            GameObject buyMany = UINode(panel, "FeaturedBuyMany");
            GameObject buyManyButton = UIButtonNamed(buyMany, "FeaturedBuyManyButton", popup, "OnBuyMultiClicked", null).gameObject;
            Set(popup, "m_BuyManyButtonRoot", buyMany);
            // The quantity label also sits on the buy-many button, next to its cost.
            Set(popup, "m_MultiBuyQuantity", UILabelNamed(buyManyButton, "FeaturedMultiBuyQuantity", ""));
            Set(popup, "m_SparksCostMany", UIBuildCostDisplay(buyManyButton, "FeaturedCostMany"));

            // The handler is named as a string and must match a method on the popup exactly.
            UIButtonNamed(panel, "FeaturedCloseButton", popup, "OnHackyClosePressed", "Close");
        }
    }
}
