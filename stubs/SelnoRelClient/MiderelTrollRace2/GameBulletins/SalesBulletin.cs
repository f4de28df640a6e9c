// Stand-in for the game-server client's sale bulletin: a sale and the milliseconds left in it.
using System.Collections.Generic;
using SelnoRelClient.StaticDataAPI.DataCruncher;

namespace SelnoRelClient.MiderelTrollRace2.GameBulletins
{
    public class SalesBulletin : SelnoRelClient.Bulletin.Core.Bulletin
    {
        public int TimeWindow;

        /// <summary>Fills the bulletin from a JSON document of its fields.</summary>
        public void Deserialise(Dictionary<string, object> document)
        {
            if (document != null)
            {
                DocumentCruncher.Populate(this, document);
            }
        }
    }
}
