// Stand-in for the engine's IAchievement: one achievement's progress.
namespace UnityEngine.SocialPlatforms
{
    public interface IAchievement
    {
        string id { get; }

        /// <summary>Progress from 0 to 100.</summary>
        double percentCompleted { get; }
    }
}
