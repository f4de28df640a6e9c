using UnityEngine;

// Creates track node objects and holds the shared asset providers and object pools.
public class TrackServiceProvider
{
    private IThemedAssetProvider _themedAssetProvider;
    public IThemedAssetProvider themedAssetProvider { get { return _themedAssetProvider; } set { _themedAssetProvider = value; } }

    // should be hooked up when Parsed is created
    private ObjectPoolGroup _objectPools;
    public ObjectPoolGroup objectPools { get { return _objectPools; } set { _objectPools = value; } }
    
    /// <summary>
    /// Virtual so that subclasses can supply their own manager and node types.
    /// </summary>
    public virtual TrackNodeLayerMgr CreateTrackNodeLayerMgr()
    {
        return new GameObject("ReferenceNodeLayerMgr").AddComponent<TrackNodeLayerMgr>();
    }
    
    public virtual TrackNode CreateTrackNode()
    {
        return new GameObject("ReferenceTrackNode").AddComponent<TrackNode>();
    }
}
