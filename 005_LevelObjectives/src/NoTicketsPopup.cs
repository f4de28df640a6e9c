/*
 * Popup offering tickets either for watching an advert or through a store purchase, using the
 * store item named by TicketStoreItemId, looked up on each show and each purchase. OnNoTickets
 * subscribers learn which path was taken: true right after the advert is requested, without
 * waiting for its outcome, and false once a purchase completes and tickets are reloaded.
 */
using SelnoRelClient.Store.Core;
using BrivaRo.Store;
using UnityEngine;
using UnityEngine.Serialization;

public class NoTicketsPopup : UISingletonScreen<NoTicketsPopup>
{
	public delegate void NoTicketsEvent(bool watchingAd);
	public event NoTicketsEvent OnNoTickets;
	protected override string m_ScreenName { get { return this.name; } }

	[CardStore]
	[Header("Store Reference")]
	public int TicketStoreItemId = -1;

	[SerializeField]
	private UICostDisplay	m_CostDisplay;

	[SerializeField]
	[FormerlySerializedAs( "m_PlusTicketLabel" )]
	private UILabel	m_AdvertsPlusTicketLabel;

	public override void ShowMenu()
	{
		base.ShowMenu();

        StoreItem item = StoreManager.instance.StoreFrontCollection.GetStoreItem(TicketStoreItemId);
		m_AdvertsPlusTicketLabel.text = "+" + TicketController.TicketsToGiftAd;
        m_CostDisplay.Initialise(item.Costs[0]);
	}

	public override void HideMenu()
	{
		base.HideMenu();
	}

	public void WatchAdvert()
	{	
		TicketController.TryWatchAdForTickets();

		if (OnNoTickets != null)
		{
			OnNoTickets(true);
		}
	}

    public void BuyAllTickets()
    {    
        StoreItem item = StoreManager.instance.StoreFrontCollection.GetStoreItem(TicketStoreItemId);
        StoreManager.instance.PurchaseAtUITransform(null, item, OnStoreBuyComplete, null);
    }

    private void OnStoreBuyComplete( StoreItem item )
    {
        TicketController.Reload(true);

        if (OnNoTickets != null)
        {
            OnNoTickets(false);
        }
    }
}
