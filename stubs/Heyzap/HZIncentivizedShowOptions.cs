// Stand-in for Heyzap's HZIncentivizedShowOptions: which fetched rewarded ad to show.
namespace Heyzap
{
    public class HZIncentivizedShowOptions : HZShowOptions
    {
    }
}
