/*
 * Popup that reveals one reward card. ShowMenu clears any previous card, instantiates and anchors
 * the card template, picks a card-back sprite from rarity and type, and stores a completion
 * callback. Update fires the Fade trigger 0.1 s after showing. CleanUp destroys the anchored card,
 * hides the popup and invokes the callback once.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SingleCardRevealPopup : UISingletonScreen<SingleCardRevealPopup>
{
    [SerializeField]
    private Transform m_CardAnchor;
    [SerializeField]
    private Animator m_Animator;
    [SerializeField]
    private UISprite m_CardBack;

    private Action m_OnHideCallback;
    private float m_Time;
    private CardTemplate m_CardTemplate;

    protected override string m_ScreenName
    {
        get { return name; }
    }

    public override void Awake()
    {
        base.Awake();
    }

    public void ShowMenu(TrickCardDefinition reward, Action m_OnComplete)
    {
        HideCard();

        m_Time = .1f;

        m_CardTemplate = CardManager.Instance.InstantiateCardTemplate(reward, true);
        Generic.ObjectAttach(m_CardTemplate.transform, m_CardAnchor);

        var widget = m_CardTemplate.GetComponent<UIWidget>();
        widget.SetAnchor(m_CardAnchor);

        // Uncommon cards reuse the Rare back; for example, an Uncommon card of type X uses
        // "Card_Base_Rare_X".
        string rarity = reward.TrickRarity != eTrickRarity.Uncommon ? reward.TrickRarity.ToString() : "Rare";
        string type = reward.TrickData.Type.ToString();
        string backName = string.Format("Card_Base_{0}_{1}", rarity, type);
        m_CardBack.spriteName = backName;

        m_OnHideCallback = m_OnComplete;
        ShowMenu();
    }

    private void Update()
    {
        if (m_Time > 0f)
        {
            // Fires Fade once, on the frame the countdown crosses zero.
            if ((m_Time -= Time.deltaTime) <= 0f)
            {
                m_Animator.SetTrigger("Fade");
            }
        }
    }

    private void HideCard()
    {
        m_Animator.SetTrigger("Hide");
        if (m_CardTemplate != null)
        {
            Destroy(m_CardTemplate.gameObject);
        }
    }

    private void CleanUp()
    {
        m_CardAnchor.DestroyChildren();
        HideMenu();
        if (m_OnHideCallback != null)
        {
            // Cleared after invoking, so a second CleanUp does not call the callback again.
            m_OnHideCallback();
            m_OnHideCallback = null;
        }
    }
}
