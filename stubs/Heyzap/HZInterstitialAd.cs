// Stand-in for Heyzap's HZInterstitialAd: an interstitial that is available once fetched and reports show and hide when shown.
namespace Heyzap
{
    public class HZInterstitialAd
    {
        public delegate void AdDisplayListener(string state, string tag);

        static readonly HZAdUnit s_Unit = new HZAdUnit("interstitial", false);

        public static void SetDisplayListener(AdDisplayListener listener)
        {
            s_Unit.SetDisplayListener(listener == null ? null : new System.Action<string, string>(listener));
        }

        public static void Fetch()
        {
            s_Unit.Fetch(null);
        }

        public static void Fetch(string tag)
        {
            s_Unit.Fetch(tag);
        }

        public static bool IsAvailable(string tag)
        {
            return s_Unit.IsAvailable(tag);
        }

        public static void ShowWithOptions(HZShowOptions showOptions)
        {
            s_Unit.Show(showOptions);
        }
    }
}
