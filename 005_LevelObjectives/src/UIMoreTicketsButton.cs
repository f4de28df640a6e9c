/*
 * Keeps a button label showing how many tickets an ad gives, rewriting it every frame from
 * TicketController, and passes ad requests on to TicketController.
 */
using UnityEngine;

public class UIMoreTicketsButton : MonoBehaviour {

    #region Inspector Members
    [SerializeField] private UILabel m_AdGiftLabel;
    [SerializeField] private UIButton m_GetTicketsButton;
    #endregion

    #region Member Data
    private BoxCollider2D m_ButtonCollider;
    #endregion

    // Use this for initialization
    void Start () {
        // Must run before HandleIsAdAvailable, which uses this cached collider.
        m_ButtonCollider = m_GetTicketsButton.GetComponent<BoxCollider2D>();
    }
	
	// Update is called once per frame
	void Update () {
        m_AdGiftLabel.text = string.Format("Free {0} Tickets", TicketController.TicketsToGiftAd.ToString());
        // The result is not used here; HandleIsAdAvailable is what turns the collider on or off.
        TicketController.IsAdAvailable();
    }

    void HandleIsAdAvailable()
    {
        m_ButtonCollider.enabled = TicketController.IsAdAvailable();
    }

    void TryWatchAdForTickets()
    {
        TicketController.TryWatchAdForTickets();
    }
}
