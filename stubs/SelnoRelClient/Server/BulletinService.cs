// Stand-in for the studio's game server: the bulletins of data/Bulletins.json, scheduled from now and sent while they run.
using System;
using System.Collections.Generic;
using SelnoRelClient.Bulletin.Core;
using SelnoRelClient.MiderelTrollRace2.GameBulletins;
using SelnoRelClient.MiderelTrollRace2.Gifting;
using SelnoRelClient.StaticDataAPI.DataCruncher;

namespace SelnoRelClient.Server
{
    internal static class BulletinService
    {
        const string kFile = "Bulletins";
        const string kStartsIn = "StartsInMinutes";
        const string kLasts = "LastsMinutes";

        /// <summary>Each bulletin of the document starts StartsInMinutes from now and lasts LastsMinutes; those running now are sent.</summary>
        public static GetDebugBulletinsResponse GetBulletins(string documentName)
        {
            Dictionary<string, object> documents;
            string version;
            object documentObject;
            if (string.IsNullOrEmpty(documentName) || !ServerData.TryRead(kFile, out documents, out version) || !documents.TryGetValue(documentName, out documentObject))
            {
                throw new ServerException(SelnoRelError.kBadRequest, "The server has no bulletin document '" + documentName + "'.");
            }
            long now = SelnoRelServer.UtcNowMillis;
            List<SelnoRelClient.Bulletin.Core.Bulletin> bulletins = new List<SelnoRelClient.Bulletin.Core.Bulletin>();
            foreach (object item in (List<object>)documentObject)
            {
                Dictionary<string, object> fields = new Dictionary<string, object>((Dictionary<string, object>)item);
                long startsIn = TakeMinutes(fields, kStartsIn);
                long lasts = TakeMinutes(fields, kLasts);
                SelnoRelClient.Bulletin.Core.Bulletin bulletin = (SelnoRelClient.Bulletin.Core.Bulletin)DocumentCruncher.ConvertTo(fields, typeof(SelnoRelClient.Bulletin.Core.Bulletin));
                bulletin.StartTimestamp = now + startsIn * 60000L;
                bulletin.EndTimestamp = bulletin.StartTimestamp + lasts * 60000L;
                if (bulletin.StartTimestamp > now || bulletin.EndTimestamp <= now)
                {
                    continue;
                }
                SalesBulletin sale = bulletin as SalesBulletin;
                if (sale != null)
                {
                    sale.TimeWindow = (int)Math.Min(int.MaxValue, bulletin.EndTimestamp - now);
                }
                GiftBulletin gift = bulletin as GiftBulletin;
                if (gift != null)
                {
                    gift.GiftStart = bulletin.StartTimestamp;
                }
                bulletins.Add(bulletin);
            }
            return new GetDebugBulletinsResponse { Bulletins = bulletins.ToArray() };
        }

        static long TakeMinutes(Dictionary<string, object> fields, string key)
        {
            object value;
            if (!fields.TryGetValue(key, out value))
            {
                return 0L;
            }
            fields.Remove(key);
            return Convert.ToInt64(value);
        }
    }
}
