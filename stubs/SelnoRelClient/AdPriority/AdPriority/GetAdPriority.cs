// Stand-in for the game-server client's request for an advert priority list by name.
namespace SelnoRelClient.AdPriority.AdPriority
{
    public class GetAdPriority : SelnoRelRequest
    {
        public string ListName;

        /// <summary>The version the client holds; -1 for none.</summary>
        public int DataVersion = -1;

        public GetAdPriority(string listName)
        {
            ListName = listName;
        }
    }
}
