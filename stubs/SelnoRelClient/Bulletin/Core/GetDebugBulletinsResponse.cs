// Stand-in for the game-server client's bulletins reply: those of the document running now.
namespace SelnoRelClient.Bulletin.Core
{
    public class GetDebugBulletinsResponse : SelnoRelResponse
    {
        public Bulletin[] Bulletins;
    }
}
