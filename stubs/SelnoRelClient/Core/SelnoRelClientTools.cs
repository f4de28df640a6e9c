// Stand-in for the game-server client's tools: builds the typed object a JSON document describes.
using System.Collections.Generic;
using SelnoRelClient.StaticDataAPI.DataCruncher;

namespace SelnoRelClient
{
    public static class SelnoRelClientTools
    {
        /// <summary>The object whose class the document's "$type" names, filled from its other keys.</summary>
        public static object ConvertObject(Dictionary<string, object> document)
        {
            return DocumentCruncher.ConvertObject(document);
        }
    }
}
