// Stand-in for the game-server client's bulletin: a timed notice from the server, identified and bounded by epoch milliseconds.
namespace SelnoRelClient.Bulletin.Core
{
    public class Bulletin
    {
        public string Identifier;
        public long StartTimestamp;
        public long EndTimestamp;
    }
}
