// Stand-in for the game-server client's pushed sale bulletin; kept as JSON text between runs.
using SelnoRelClient.MiniJSON;
using SelnoRelClient.StaticDataAPI.DataCruncher;

namespace SelnoRelClient.MiderelTrollRace2.GameBulletins
{
    public class PushSalesBulletin : SalesBulletin
    {
        /// <summary>The bulletin as JSON, with its "$type", as Deserialise and SelnoRelClientTools.ConvertObject read it.</summary>
        public string Serialise()
        {
            return Json.Serialize(DocumentCruncher.ToDocument(this));
        }
    }
}
