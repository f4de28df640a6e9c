using Facebook.MiniJSON;
using SelnoRelClient;
using SelnoRelClient.Bulletin.Core;
using SelnoRelClient.MiderelTrollRace2.GameBulletins;
using SelnoRelClient.MiderelTrollRace2.DailyEventBulletins;
using SelnoRelClient.MiderelTrollRace2.Gifting;
using MessageScreens;
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// Bulletin manager.
/// </summary>
public class BulletinManager : SingletonMonoBehaviour<BulletinManager>
{
	public delegate void BulletinsLoaded ();
	public event BulletinsLoaded OnBulletinsLoaded;

	public List<GiftBulletin> giftList = new List<GiftBulletin>();

	float bulletinTimestamp;
	bool FirstTimeJoin = false;

	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start()
	{
		SingletonMonoBehaviour<GameController>.Instance.PauseCallback += HandlePause;
	}

	/// <summary>
	/// Handles the pause.
	/// </summary>
	/// <param name="pause">If set to <c>true</c> pause.</param>
	void HandlePause(bool pause)
	{
		// if the game is UNPAUSED and it's been 3 minutes since the last bulletins were loaded, request new bulletins
		if (pause == false)
		{
			// Real time keeps counting while paused. Example: a diff of 240 seconds passes the
			// 180-second threshold and logs 4 minutes.
			double diff = Time.realtimeSinceStartup - bulletinTimestamp;

			if (diff > 180)
			{
				Debug.Log(jf.axu(375759541) + (diff / 60) + jf.axu(375759458));

				RequestBulletins();
			}
		}
	}

	/// <summary>
	/// Requests the bulletins.
	/// </summary>
	/// <param name="timeToLive">Time to live.</param>
	/// 
	public void RequestBulletins(long timeToLive = 0)
	{
		bulletinTimestamp = Time.realtimeSinceStartup;
		RequestBulletinsDebugDocument("live");
	}
	// For debugging a particular document
	public void RequestBulletinsDebugDocument(string document_name)
	{
		GetDebugBulletins request = new GetDebugBulletins();

		request.DebugDocumentName = document_name;

		request.selnorelRequestCompleteCallback += HandleBulletin;
		SingletonMonoBehaviour<GameController>.Instance.selnoRelter.Send(request);
	}
	private void HandleBulletin(SelnoRelRequest request)
	{
		GetDebugBulletinsResponse response = request.selnorelResponse as GetDebugBulletinsResponse;
		if (response != null)
		{
			HandleBulletins(response.Bulletins);
		}
	}

	/// <summary>
	/// Handles the bulletins.
	/// </summary>
	/// <param name="bulletins">Bulletins.</param>
	public void HandleBulletins( Bulletin[] bulletins )
	{
		List<OutfitSaleBulletin> outfitObjs = new List<OutfitSaleBulletin>();

		// A null array throws here, while null entries are skipped. Listeners are still notified
		// when nothing matched.
		for(int i = 0; i < bulletins.Length; i++)
		{
			if (bulletins[i] == null)
				continue;

			var type = bulletins[i].GetType();
			// Push sales match the exact type only, so a subclass falls through to the checks
			// below. Those use is, and the first match wins.
			if( type == typeof(PushSalesBulletin) )
			{
				SingletonMonoBehaviour<PushSaleMgr>.Instance.OnBulletin((PushSalesBulletin)bulletins[i]);
			}
			else if (bulletins [i] is DailyEventBulletin) {
				MoonBug.LogError (jf.axu(375759404), false);
			}
			else if (bulletins [i] is OutfitSaleBulletin) {
				outfitObjs.Add (bulletins [i] as OutfitSaleBulletin);
			}
			else if (bulletins [i] is GiftBulletin) {

				// The gift list persists across calls and is deduplicated by GiftStart. A gift
				// with a start already stored is ignored even if other fields differ.
				if (!giftList.Any ((ch) => ch.GiftStart == ((GiftBulletin)bulletins [i]).GiftStart)) {
					giftList.Add (bulletins [i] as GiftBulletin);
				}
			}
			else
			{
				Debug.LogWarning(jf.axu(375759850) + type.ToString());
			}
		}

		// let listeners know that bulletins have been loaded
		if (OnBulletinsLoaded != null)
			OnBulletinsLoaded();
	}

	/// <summary>
	/// Messages the specified serverGiftMesage.
	/// </summary>
	/// <param name="serverGiftMesage">Server gift mesage.</param>
	/// <param name="giftMessageJson">Gift message json.</param>
	void onServerGiftMessage(long serverGiftMesage, string giftMessageJson)
	{
		var serverNow = SelnoRelTime.DateTimeToEpoch( SelnoRelTime.UtcNow, false );

		Dictionary<string, object> JsonData = (Dictionary<string, object>)Json.Deserialize(giftMessageJson);
		SalesBulletin giftMessage = new SalesBulletin();
		giftMessage.Deserialise(JsonData);


		// The gift time minus server now, in whatever units DateTimeToEpoch returns. A past time
		// gives a negative window, and the int cast wraps differences beyond int range.
		giftMessage.TimeWindow = (int)(serverGiftMesage - serverNow);

		SingletonMonoBehaviour<MessageScreens.MessageManager>.Instance.CreateMessage("registry_gift_popup", giftMessage);
	}
}
