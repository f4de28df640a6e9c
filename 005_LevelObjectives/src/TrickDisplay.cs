/*
 * Animates an on-screen trick stamp and a text callout in response to gameplay events. A trick
 * start sets the stamp sprites, tilts the stamp at random and fires the animator's "Trick"
 * trigger. A bail sends the animator back to "Default". A scored trick with no card shows its text
 * and replays the tweens.
 */
using UnityEngine;

public class TrickDisplay : MonoBehaviour
{
    [SerializeField] private Transform m_SpriteAnchor;
    [SerializeField] private UISprite[] m_TrickSprite;
    [SerializeField] private Animator m_MovementAnimator;
    [SerializeField] private float m_StampRotationMax;
    [SerializeField] private UILabel m_TrickEventLabel;
    [SerializeField] private UITweener[] m_TrickEventTweens;
    
    private void Start()
    {
        // The subscriptions happen in Start, so the three singletons must already exist when this
        // component starts.
        SingletonMonoBehaviour<TrickController>.Instance.OnTrickBegan += this.OnTrickBegan;
        SingletonMonoBehaviour<GameController>.Instance.OnPlayerDidBail += this.OnPlayerBail;
        SingletonMonoBehaviour<ScoreController>.Instance.OnTrickAdded += this.OnTrickAdded;

        m_TrickEventLabel.text = string.Empty;
    }

    private void OnTrickAdded(string display, float addu_ft, int stam, TrickCardDefinition card)
    {
        // Only card-less score entries get the text callout, and entries that carry a card are
        // ignored here.
        if (card == null)
        {
            m_TrickEventLabel.text = display;

            for (int i = 0; i < m_TrickEventTweens.Length; i++)
            {
                m_TrickEventTweens[i].ResetToBeginning();
                m_TrickEventTweens[i].PlayForward();
            }
        }
    }
    
    private void OnTrickBegan(TrickController.TrickDef trick)
    {
        Vector3 euler = m_SpriteAnchor.localRotation.eulerAngles;
        // Picks a random z tilt within plus or minus m_StampRotationMax, so a value of 20 gives an
        // angle between -20 and 20 degrees.
        euler.z = Random.RandomRange(-m_StampRotationMax, m_StampRotationMax);
        m_SpriteAnchor.localRotation = Quaternion.Euler(euler);

        for (int i = 0; i < m_TrickSprite.Length; i++)
        {
            m_TrickSprite[i].spriteName = trick.CardDefinition.ForegroundSprite;
        }
        m_MovementAnimator.SetTrigger("Trick");
    }

    private void OnPlayerBail()
    {
        m_MovementAnimator.SetTrigger("Default");
    }

    private void OnPlayerTariseBail()
    {
    }

    private void OnDisable()
    {
        m_MovementAnimator.enabled = false;
        // Rebind resets the animator to its default state, so re-enabling starts cleanly before
        // OnEnable fires "Trick" again.
        m_MovementAnimator.Rebind();
    }

    private void OnEnable()
    {
        m_MovementAnimator.enabled = true;
        m_MovementAnimator.Rebind();
        m_MovementAnimator.SetTrigger("Trick");
    }
}
