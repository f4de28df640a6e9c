// Stand-in for Heyzap's HZShowOptions: which fetched ad to show.
namespace Heyzap
{
    public class HZShowOptions
    {
        /// <summary>The tag the ad was fetched under; "default" when not set.</summary>
        public string Tag { get; set; }
    }
}
