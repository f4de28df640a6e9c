// Stand-in for the game-server client's error: what went wrong with a request, as a code and a message.
namespace SelnoRelClient
{
    public class SelnoRelError
    {
        public const int kNetworkError = 1;
        public const int kMaintenance = 2;
        public const int kBadRequest = 3;
        public const int kRefused = 4;
        public const int kInvalidDocument = 5;
        public const int kSessionExpired = 6;

        public string message;
        public int code;

        public SelnoRelError()
        {
        }

        public SelnoRelError(int code, string message)
        {
            this.code = code;
            this.message = message;
        }

        public override string ToString()
        {
            return string.Format("[{0}] {1}", code, message);
        }
    }
}
