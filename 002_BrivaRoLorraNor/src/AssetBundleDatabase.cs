/*
 * Looks up AssetBundleInfo entries stored in a serialized array, either by full name or by name
 * plus variant. Full-name lookups always scan the array. Name-and-variant lookups in play mode go
 * through a nested dictionary that is built on first use and then reused. Outside play mode they
 * scan the array directly. Both paths treat a null variant and an empty variant as the same key.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BrivaRo.LorraNor
{
    public class AssetBundleDatabase : ScriptableObject
    {
        public AssetBundleInfo[] assetBundles = new AssetBundleInfo[0];

        /// <summary>
        /// Outer key is the bundle Name and inner key is the sanitized variant; it stays null until
        /// the first play-mode name-and-variant lookup builds it.
        /// </summary>
        Dictionary<string, Dictionary<string, AssetBundleInfo>> assetBundlesByNameAndVariant;

        /// <summary>
        /// Linear scan that returns the first entry whose FullName matches, or null when none does
        /// or the array is empty.
        /// </summary>
        public AssetBundleInfo FindBundleInfoFullName(string fullName)
        {
            for (var i = 0; i < assetBundles.Length; i++)
            {
                var info = assetBundles[i];
                if (info.FullName == fullName)
                {
                    return info;
                }
            }

            return null;
        }

        /// <summary>
        /// Maps null to the empty string so it can serve as a dictionary key; any other value,
        /// including whitespace, is returned unchanged.
        /// </summary>
        string SanitizeVariant(string variant)
        {
            if (string.IsNullOrEmpty(variant))
            {
                return "";
            }

            return variant;
        }

        /// <summary>
        /// Rebuilds the whole lookup from the array; when two entries share a name and sanitized
        /// variant, the first one stays and each later one is only logged.
        /// </summary>
        void ConstructBundleDictionary()
        {
            // All to do with variants which are never user while using AssetBundleManager seriously.
            assetBundlesByNameAndVariant = new Dictionary<string, Dictionary<string, AssetBundleInfo>>();
            for (int q = 0; q < assetBundles.Length; q++)
            {
                AssetBundleInfo lAssetBundleInfo = assetBundles[q];
                Dictionary<string, AssetBundleInfo> lVariantDictionary;
                if (!assetBundlesByNameAndVariant.TryGetValue(lAssetBundleInfo.Name, out lVariantDictionary))
                {
                    lVariantDictionary = new Dictionary<string, AssetBundleInfo>();
                    assetBundlesByNameAndVariant.Add(lAssetBundleInfo.Name, lVariantDictionary);
                }

                string lSanitizedVariant = SanitizeVariant(lAssetBundleInfo.Variant);
                if (!lVariantDictionary.ContainsKey(lSanitizedVariant))
                {
                    lVariantDictionary.Add(lSanitizedVariant, assetBundles[q]);
                }
                else
                {
                    Debug.LogError("Did not expect duplicate bundle info for Name:" + lAssetBundleInfo.Name + " and variant:" + lSanitizedVariant);
                }
            }
        }
        
        // Only callers of this and parent functions are internal, so conform to better api.
        public AssetBundleInfo FindBundleInfoNameVariant(string name, string variant)
        {
            if (Application.isPlaying)
            {
                // Built only once, so entries added to the array afterwards are not seen by this
                // branch.
                if (assetBundlesByNameAndVariant == null)
                {
                    ConstructBundleDictionary();
                }

                // Example: a null or "" variant becomes "", so a bundle stored with no variant is
                // found by either.
                variant = SanitizeVariant(variant);
                Dictionary<string, AssetBundleInfo> lVariantDictionary;
                // The dictionary is faster than a linear search by 0.85 of a millisecond in one test. It's better in bigger projects.
                AssetBundleInfo lAssetBundleInfo;
                if (assetBundlesByNameAndVariant.TryGetValue(name, out lVariantDictionary) &&
                    lVariantDictionary.TryGetValue(variant, out lAssetBundleInfo))
                {
                    return lAssetBundleInfo;
                }

                return null;
            }
            else
            {
                // Outside play mode the dictionary is never built; the first entry matching both
                // name and variant wins.
                for (var i = 0; i < assetBundles.Length; i++)
                {
                    if (assetBundles[i].Name == name)
                    {
                        // In the linear scan, null and "" variants count as equal, as in the
                        // play-mode lookup. Otherwise the variants must match exactly.
                        if ((string.IsNullOrEmpty(assetBundles[i].Variant) && string.IsNullOrEmpty(variant)) || 
                            assetBundles[i].Variant == variant)
                        {
                            return assetBundles[i];                            
                        }
                    }
                }

                return null;
            }
        }
    }
}
