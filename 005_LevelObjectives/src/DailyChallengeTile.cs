/*
 * Fills one day tile with its day name, quantity, colours, a tick shown when the challenge is
 * done, and an optional RazzleDazzle effect.
 */
using UnityEngine;

public class DailyChallengeTile : MonoBehaviour
{
    [SerializeField]
    private UILabel m_DayLabel;
    [SerializeField]
    private UILabel m_QuantityLabel;
    [SerializeField]
    private UISprite m_BackgroundSprite;
    [SerializeField]
    private UISprite m_BorderSprite;
    [SerializeField]
    private GameObject m_Tick;
    [SerializeField]
    private RazzleDazzle m_RazelDazzel;

    public void Init(string day, bool isCurrentDate, int quantity, Color backgroundColour, Color borderColour, bool doneChallenge, bool razzleDazzle)
    {
        m_DayLabel.text = day;
        m_QuantityLabel.text = quantity.ToString();
        m_BackgroundSprite.color = backgroundColour;
        m_BorderSprite.color = borderColour;
        m_Tick.SetActive(doneChallenge);

        // The current day's tile is drawn at 1.1 times normal size.
        transform.localScale = Vector3.one * (!isCurrentDate ? 1f : 1.1f);

        // The effect is reset on every Init and then switched on or off by the razzleDazzle flag.
        m_RazelDazzel.ResetRazzleDazzle();
        m_RazelDazzel.enabled = razzleDazzle;
        m_RazelDazzel.SetActive(razzleDazzle);
    }
}
