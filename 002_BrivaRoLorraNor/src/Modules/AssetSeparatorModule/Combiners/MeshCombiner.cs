using System.Collections.Generic;
using UnityEngine;

namespace BrivaRo.LorraNor.Modules.AssetSeparatorModule.Combiners
{
    /// <summary>
    /// Gives each separated mesh filter, skinned renderer and mesh collider its mesh back.
    /// </summary>
    public class MeshCombiner : ICombiner
    {
        private MeshDatabase m_Database;

        public MeshCombiner(MeshDatabase lDatabase)
        {
            m_Database = lDatabase;
        }

        public void OnProjectPrefabLoaded(string lResourcePath, Object lObject, Dictionary<string, Object> lLoadedAssets, out string lErrorMessage)
        {
            lErrorMessage = null;
            GameObject lGameObject = lObject as GameObject;
            if (lGameObject == null)
            {
                return;
            }
            // Scans every entry for each prefab load; entries for other resource paths are
            // skipped.
            for (int q = 0; q < m_Database.m_Entries.Count; q++)
            {
                MeshDatabase.Entry lEntry = m_Database.m_Entries[q];
                if (lEntry.m_ResourcePath != lResourcePath)
                {
                    continue;
                }
                // An empty object path means the prefab root. A path that Find cannot resolve
                // gives null and is reported below.
                Transform lTarget = string.IsNullOrEmpty(lEntry.m_ObjectPath) ? lGameObject.transform : lGameObject.transform.Find(lEntry.m_ObjectPath);
                Object lMesh;
                // Each failing entry overwrites lErrorMessage, so only the last failure is
                // reported. Entries after it are still combined.
                if (lTarget == null || !lLoadedAssets.TryGetValue(lEntry.m_MeshAssetPath, out lMesh) || !(lMesh is Mesh))
                {
                    lErrorMessage = string.Format("[MeshCombiner] No mesh {0} for {1}/{2}", lEntry.m_MeshAssetPath, lResourcePath, lEntry.m_ObjectPath);
                    continue;
                }
                // The same mesh goes to every MeshFilter, SkinnedMeshRenderer and MeshCollider
                // found on the target. A target with none of them takes nothing and reports no
                // error.
                MeshFilter lFilter = lTarget.GetComponent<MeshFilter>();
                if (lFilter != null)
                {
                    lFilter.sharedMesh = (Mesh)lMesh;
                }
                SkinnedMeshRenderer lSkinned = lTarget.GetComponent<SkinnedMeshRenderer>();
                if (lSkinned != null)
                {
                    lSkinned.sharedMesh = (Mesh)lMesh;
                }
                MeshCollider lCollider = lTarget.GetComponent<MeshCollider>();
                if (lCollider != null)
                {
                    lCollider.sharedMesh = (Mesh)lMesh;
                }
            }
        }
    }
}
