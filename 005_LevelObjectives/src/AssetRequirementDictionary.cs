/*
 * Sums requested instance counts per asset path after variations are stripped, so different
 * variations of one asset add up under a single key.
 */
using System.Collections.Generic;

public class AssetRequirementDictionary : RequirementDictionary<string>, IAssetRequirementBuilder {
    private Dictionary<string,string> _variationLookup = new Dictionary<string, string>();

    public AssetRequirementDictionary(int capacity) : base(capacity) {}

	public override void Add(string assetPath, int count = 1) {
		// Null or empty paths are ignored rather than counted.
		if (string.IsNullOrEmpty(assetPath)) {
			return;
		}

		string strippedPath;
		// The stripped form of each raw path is cached, so RemoveAssetPathVariation runs once per
		// distinct path.
		if(! _variationLookup.TryGetValue(assetPath, out strippedPath)) {
			TrackSystemHelper.RemoveAssetPathVariation(assetPath, out strippedPath);
			_variationLookup.Add(assetPath, strippedPath);
		}

		int currentCount;
		if(m_AssetCounts.TryGetValue(strippedPath, out currentCount)) {
			m_AssetCounts[strippedPath] = currentCount + count;
		} else {
			// A failed TryGetValue leaves currentCount at 0, so a new key starts at count.
			m_AssetCounts.Add(strippedPath, currentCount + count);
		}
	}

	public override void Clear() {
    	// The variation cache is cleared together with the counts, so no stale entries remain.
    	_variationLookup.Clear();
    	base.Clear();
    }
}
