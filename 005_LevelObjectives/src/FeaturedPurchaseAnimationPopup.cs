/*
 * Shows a purchased card in a popup and closes it automatically. ShowMenu destroys any earlier
 * card, places a new card template on the anchor and picks a card-back sprite from the rarity and
 * type. It also stores a callback and starts a short timer, after which Update fires the Close
 * trigger. AnimationCloseComplete clears the anchor, hides the screen and runs the stored callback
 * once.
 */
using System;
using UnityEngine;

public class FeaturedPurchaseAnimationPopup : UISingletonScreen<FeaturedPurchaseAnimationPopup>
{
    [SerializeField]
    private Transform m_CardAnchor;

    [SerializeField]
    private Animator m_Animator;

    [SerializeField]
    private UISprite m_CardBack;

    protected override string m_ScreenName
    {
        get
        {
            return name;
        }
    }

    public override void Awake()
    {
        base.Awake();
    }

    private System.Action m_Action;
    private float m_CloseTimer;
    private CardTemplate m_TrickCard;

    public void ShowMenu(TrickCardDefinition definition, System.Action pPostOpenFunction)
    {
        ComplateAnimation();

        // After 0.1 seconds, Update sets the animator's Close trigger.
        m_CloseTimer = 0.1f;

        m_TrickCard = SingletonMonoBehaviour<CardManager>.Instance.InstantiateCardTemplate(definition, true);
        Generic.ObjectAttach(m_TrickCard.transform, m_CardAnchor);
        var widget = m_TrickCard.GetComponent<UIWidget>();
        widget.SetAnchor(m_CardAnchor);

        // Uncommon cards use the "Epic" sprite name; every other rarity uses its own name.
        string rarityStr = definition.TrickRarity != eTrickRarity.Uncommon ? definition.TrickRarity.ToString() : "Epic";
        string typeStr = definition.TrickData.Type.ToString();
        string spriteStr = $"m_IconDetail_{rarityStr}_{typeStr}";
        m_CardBack.spriteName = spriteStr;

        m_Action = pPostOpenFunction;

        ShowMenu();
    }

    private void Update()
    {
        if (m_CloseTimer > 0)
        {
            m_CloseTimer -= Time.deltaTime;
            if (m_CloseTimer <= 0)
            {
                m_Animator.SetTrigger("Close");
            }
        }
    }

    private void ComplateAnimation()
    {
        m_Animator.SetTrigger("Opened");
        if (m_TrickCard != null)
        {
            Destroy(m_TrickCard.gameObject);
        }
    }

    private void AnimationCloseComplete()
    {
        NGUITools.DestroyChildren(m_CardAnchor);
        HideMenu();
        if (m_Action != null)
        {
            m_Action.Invoke();
            // Cleared after the call so that the callback runs only once for each ShowMenu.
            m_Action = null;
        }
    }
}
