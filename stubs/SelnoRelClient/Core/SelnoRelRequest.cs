// Stand-in for the game-server client's request base: sent through a SelnoRelter, completed on a later frame.
namespace SelnoRelClient
{
    public abstract class SelnoRelRequest
    {
        public delegate void RequestCompleteCallback(SelnoRelRequest request);

        public RequestCompleteCallback selnorelRequestCompleteCallback;

        public SelnoRelResponse selnorelResponse;

        public SelnoRelError selnorelError;

        public SelnoRelResponse Response
        {
            get { return selnorelResponse; }
        }

        public SelnoRelError error
        {
            get { return selnorelError; }
        }

        /// <summary>Called once the answer is set, before the callback, for requests that copy fields out of it.</summary>
        internal virtual void OnCompleted()
        {
        }

        internal void Complete(SelnoRelResponse response, SelnoRelError error)
        {
            selnorelResponse = response;
            selnorelError = error;
            OnCompleted();
            if (selnorelRequestCompleteCallback != null)
            {
                selnorelRequestCompleteCallback(this);
            }
        }
    }
}
