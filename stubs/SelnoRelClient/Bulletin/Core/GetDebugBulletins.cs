// Stand-in for the game-server client's request for the bulletins of one debug document.
namespace SelnoRelClient.Bulletin.Core
{
    public class GetDebugBulletins : SelnoRelRequest
    {
        public string DebugDocumentName;
    }
}
