/*
 * Tracks the one timed sale offered to the player and shows it as an "ActiveSale" message. On
 * start it restores the sale saved in user settings, but shows it only if the player has not
 * marked it seen and it has not yet ended. New sales come in through OnBulletin, which also saves
 * them for later sessions. MarkAsSeen records the shown sale's identifier so that Start skips it
 * next time, and it needs a sale to be active. A context-menu debug path builds a bulletin from
 * JSON and hands it to BulletinManager.
 */
using System.Collections.Generic;
using UnityEngine;
using SelnoRelClient.Bulletin.Core;
using SelnoRelClient.MiderelTrollRace2.GameBulletins;
using SelnoRelClient;
using MessageScreens;

public class PushSaleMgr : SingletonMonoBehaviour<PushSaleMgr>
{
    [SerializeField, Multiline]
    string debugSalesBulletin;

    PushSalesBulletin m_activeSale;
    public PushSalesBulletin activeSale
    {
        get { return m_activeSale; }
    }

    /// <summary>
    /// Identifier of the last sale the player marked as seen, loaded from the SaleViewed setting.
    /// </summary>
    string m_saleID;

    void Start()
    {
        User.Instance.GetSetting("SaleViewed", out m_saleID);
        string saleToDeliver;
        if (User.Instance.GetSetting("ActiveSale", out saleToDeliver))
        {
            var bulletin = new PushSalesBulletin();
            bulletin.Deserialise(MiniJSON.Json.Deserialize(saleToDeliver) as Dictionary<string, object>);

            // A sale the player has already viewed, or one past its end time, is ignored, and
            // activeSale then stays null.
            if (m_saleID != bulletin.Identifier && bulletin.EndTimestamp > SelnoRelTime.DateTimeToEpoch(SelnoRelTime.UtcNow, false))
            {
                m_activeSale = bulletin;
                MessageManager.Instance.CreateMessage("ActiveSale", bulletin);
            }
        }
    }

    public void OnBulletin(PushSalesBulletin bulletin)
    {
        // A second delivery of the current sale is ignored, so the message is not created twice.
        if (activeSale != null &&  activeSale.Identifier == bulletin.Identifier)
        {
            return;
        }

        // An expired bulletin is dropped and the current sale is kept.
        if (bulletin.EndTimestamp <= SelnoRelTime.DateTimeToEpoch(SelnoRelTime.UtcNow, false))
        {
            return;
        }

        m_activeSale = bulletin;

        // Saving the sale lets Start restore it next session; SaleViewed is left as it is, so a
        // sale with a new identifier still shows.
        User.Instance.SetSetting("ActiveSale", m_activeSale.Serialise());

        MessageScreens.MessageManager.Instance.CreateMessage("ActiveSale", bulletin);
    }
    
    public void MarkAsSeen()
    {
        m_saleID = activeSale.Identifier;
        User.Instance.SetSetting("SaleViewed", activeSale.Identifier);
    }

    [ContextMenu("Execute Debug Bulletin")]
    public void ExecuteDebugBulletin()
    {
        Activate(debugSalesBulletin, 3, false);
    }

    void Activate(string bulletin, float mins, bool randomId)
    {
        var psb = (PushSalesBulletin)SelnoRelClientTools.ConvertObject((Dictionary<string, object>)MiniJSON.Json.Deserialize(bulletin));
        // With randomId false the identifier is always NEWSALE0, so repeated debug runs reuse one
        // identifier.
        psb.Identifier = "NEWSALE" + (randomId ? UnityEngine.Random.Range(0, System.Int32.MaxValue) : 0);
        psb.StartTimestamp = 0;
        // Epoch values are in milliseconds here: for mins 3, the end time is 180000 ms after now.
        psb.EndTimestamp = SelnoRelTime.DateTimeToEpoch(SelnoRelTime.UtcNow, false) + (long)(mins * 60 * 1000);
        psb.TimeWindow = 0;

        Debug.Log("DEBUG BULLETIN");
        BulletinManager.Instance.HandleBulletins(new Bulletin[] { psb });
    }
}
