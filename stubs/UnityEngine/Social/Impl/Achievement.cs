// Stand-in for the engine's Achievement: one achievement's progress as a platform holds it.
namespace UnityEngine.SocialPlatforms.Impl
{
    public class Achievement : IAchievement
    {
        public Achievement(string id)
        {
            this.id = id;
        }

        public string id { get; set; }

        public double percentCompleted { get; set; }
    }
}
