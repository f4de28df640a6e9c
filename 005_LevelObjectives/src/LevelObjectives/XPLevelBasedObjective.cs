/*
 * Base for objectives whose targets depend on the player's XP level; it fixes that level when the
 * instance is built, so targets stay the same while the objective runs. The level is read from
 * XPManager in the constructor, saved as the only field of the progress JSON, and restored from it
 * on load.
 */
using System.Collections.Generic;

namespace LevelObjectives
{
    public abstract class XPLevelBasedObjective : LevelObjectiveInstance
    {
        protected const string JSON_PLAYER_XP_LEVEL = "playerXPLevel";

        // Constructor
        public XPLevelBasedObjective(LevelObjectiveDefinition def) : base(def)
        {
            mPlayerLevelAtStart = XPManager.Instance.CurrentXPLevel.XPLevel;
        }

        private int mPlayerLevelAtStart;

        public int PlayerXPLevelAtStart
        {
            get { return mPlayerLevelAtStart; }
        }

        protected override void LoadProgressFromJsonObj(int version, Dictionary<string, object> json)
        {
            // Only version 1 data is read; for newer versions the level captured by the
            // constructor is kept.
            if (version > 1)
            {
                return;
            }

            if (json.ContainsKey(JSON_PLAYER_XP_LEVEL))
            {
                // The value is unboxed as long before narrowing, so the stored object must be a
                // boxed long; when the key is missing, the level falls back to the current XP
                // level.
                mPlayerLevelAtStart = (int) (long) json[JSON_PLAYER_XP_LEVEL];
            }
            else
            {
                mPlayerLevelAtStart = XPManager.Instance.CurrentXPLevel.XPLevel;
            }
        }

        protected override Dictionary<string, object> SaveProgressToJsonObj(out int version)
        {
            version = 1;
            Dictionary<string, object> json = new Dictionary<string, object>();
            json.Add(JSON_PLAYER_XP_LEVEL, mPlayerLevelAtStart);

            return json;
        }
    }
}
