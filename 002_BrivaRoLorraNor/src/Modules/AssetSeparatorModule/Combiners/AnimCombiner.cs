using System.Collections.Generic;
using UnityEngine;

namespace BrivaRo.LorraNor.Modules.AssetSeparatorModule.Combiners
{
    /// <summary>
    /// Adds each separated clip back to its Animation, under the clip's own name.
    /// </summary>
    public class AnimCombiner : ICombiner
    {
        private AnimDatabase m_Database;

        public AnimCombiner(AnimDatabase lDatabase)
        {
            m_Database = lDatabase;
        }

        /// <summary>
        /// Runs once per loaded prefab and handles only the database entries recorded for that
        /// resource path.
        /// </summary>
        public void OnProjectPrefabLoaded(string lResourcePath, Object lObject, Dictionary<string, Object> lLoadedAssets, out string lErrorMessage)
        {
            lErrorMessage = null;
            GameObject lGameObject = lObject as GameObject;
            if (lGameObject == null)
            {
                return;
            }
            for (int q = 0; q < m_Database.m_Entries.Count; q++)
            {
                AnimDatabase.Entry lEntry = m_Database.m_Entries[q];
                if (lEntry.m_ResourcePath != lResourcePath)
                {
                    continue;
                }
                // An empty object path means the prefab root. Otherwise Find searches below the
                // root and may return null.
                Transform lTarget = string.IsNullOrEmpty(lEntry.m_ObjectPath) ? lGameObject.transform : lGameObject.transform.Find(lEntry.m_ObjectPath);
                Animation lAnimation = lTarget != null ? lTarget.GetComponent<Animation>() : null;
                Object lClip;
                // A missing target, Animation, loaded asset or clip type all give the same error.
                // Each failure overwrites lErrorMessage, so only the last one is reported, and the
                // loop goes on with the remaining entries.
                if (lAnimation == null || !lLoadedAssets.TryGetValue(lEntry.m_ClipAssetPath, out lClip) || !(lClip is AnimationClip))
                {
                    lErrorMessage = string.Format("[AnimCombiner] No clip {0} for {1}/{2}", lEntry.m_ClipAssetPath, lResourcePath, lEntry.m_ObjectPath);
                    continue;
                }
                // A clip already present under that name is left alone, so combining the same
                // prefab twice adds no duplicates.
                if (lAnimation.GetClip(lClip.name) == null)
                {
                    lAnimation.AddClip((AnimationClip)lClip, lClip.name);
                }
            }
        }
    }
}
