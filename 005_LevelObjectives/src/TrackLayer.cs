using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.Serialization;
using ResourceMan;

[ExecuteInEditMode]
public abstract class TrackLayer : MonoBehaviour, ValidationUtility.IValidatable
{
    [HideInInspector][SerializeField] TrackRefBase   _refTrack;

    [HideInInspector] public bool hideGizmos = false;
    [NonSerialized] public int visualisationConfigMask;
    [HideInInspector] public DecorationLevel visualisationQuality;

    [Multiline]
    [SerializeField]
    [HideInInspector]
    string notes; // no longer used

    /// <summary>
    /// Marker bit ORed into an object's activeConfigs whenever its configuration membership is
    /// changed here; it sits far above any config index bit so config masks built from 1 &lt;&lt;
    /// index never reach it while fewer than 30 configurations exist.
    /// </summary>
    const int configurationsModifiedFlag = 0x40000000;


    [Serializable]
    public class Configuration
    {
        public string name;
        public bool ignore = false;

        public float minSpeed, maxSpeed;
        public bool mirrorable = true;

        public void CopyFrom (Configuration newConfig)
        {
            this.name       = newConfig.name;
            this.ignore     = newConfig.ignore;
            this.minSpeed   = newConfig.minSpeed;
            this.maxSpeed   = newConfig.maxSpeed;
            this.mirrorable = newConfig.mirrorable;
        }

        /// <summary>
        /// Half-open range: a speed equal to maxSpeed belongs to the next configuration, not this
        /// one, so adjacent ranges never both match.
        /// </summary>
        public bool IsSpeedInRange(float speed)
        {
            return (minSpeed <= speed) && (speed < maxSpeed);
        }
    }

    public const float speedRangeSliderMax = 18f;

    [HideInInspector]
    [SerializeField]
    List<Configuration> configurations = new List<Configuration>();

    [HideInInspector]
    public LayerCategory categoryFlags;

    [ResManThemePopup]
    public string[] excludeThemes;

    [ResManThemePopup]
    public string[] requiredThemes;

    [HideInInspector]
    [SerializeField]
    [FormerlySerializedAs("visualisationThemeName")]
    string visualisationThemeIdentifier;

    Context cachedThemeContext;
    DateTime   cachedThemeContextTime;


    [HideInInspector] public Context visualisationThemeOverride;

    [Serializable]
    public class VisualisationDescriptor
    {
        public string themeIdentifier;
        public bool transition;
        public int subThemeIndex;
        public bool altTheme;
    }



    [HideInInspector] [SerializeField] int _dynamicLength = 50;

    // fixed content is always repeated on an equal scale factor
    // Dynamic content is only repeated when
    //    (a) It has a dynamic spline
    //    (b) It is not fixed content
    // it is repeated unless  it has a single switch mode, in which case it fills the track once.
    // Scaling is done whenever the total length is not an exact multiple of the dynamic length specified.

    // When configuring dynamic track objects, you should position them in terms of track
    // objects facing top left.  If you are positioning dynamic track objects then it may be more
    // convenient to work with them in terms of a fixed spline.  It is up to you to decide how
    // you want to structure this data - the dynamic spline is only so that you can align
    // drawn track with your track layer.
    // Also, Please note that track is now oriented to face to the right!
    [HideInInspector] public DeformToSpline.Mode dynamicFillMode = DeformToSpline.Mode.OnceNoScale;

    [HideInInspector] public  bool showPipeBend;

    public enum FillMode
    {
        RepeatAndScale  = 0,  // 1,1,1,1...  scaling = 1/num samples
        FillOnceNoScale = 1,  // 1,0,0,0...
        ScaleToFill     = 2,  // 1,1,1,1...  but scaling when all can fit once
    }


    #region Properties
    public TrackRefBase refTrack
    {
        get { return _refTrack; }
    }

    public int configurationCount
    {
        get { return configurations.Count; }
    }

    #endregion

    #region Public Methods
    public bool HasConfigurationsForSpeed(float speed)
    {
        for (int i = 0; i != this.configurations.Count; ++i)
        {
            if (configurations[i].IsSpeedInRange(speed))
                return true;
        }

        return false;
    }


    /// <summary>
    /// An empty optional set means no requirement; otherwise at least one optional category must be
    /// present and none of the mutually exclusive ones may be.
    /// </summary>
    public bool MeetsLayerRequirements(LayerCategory optional, LayerCategory mutuallyExclusive)
    {
        // not meeting required categories?
        if (optional != 0)
        {
            if ((optional & this.categoryFlags) == 0)
                return false;
        }

        // has mutually exclusive categories?
        if (mutuallyExclusive != 0)
        {
            if ((mutuallyExclusive & this.categoryFlags) != 0)
                return false;
        }

        return true;
    }

    public bool HasCategories(LayerCategory categories)
    {
        // True only when every requested bit is present; an empty request always passes.
        return ((this.categoryFlags & categories) == categories);
    }


    public Configuration GetConfiguration (int idx)
    {
        return this.configurations[idx];
    }

    public Configuration GetFirstActiveConfiguration ()
    {
        return GetFirstActiveConfiguration(visualisationConfigMask);
    }

    /// <summary>
    /// Returns the lowest-indexed configuration whose bit is set in the mask, or null when no bit
    /// within the configuration count is set.
    /// </summary>
    public Configuration GetFirstActiveConfiguration (int testConfigMask)
    {
        for (int i = 0; i != this.configurationCount; ++i)
        {
            int configFlag = 1 << i;
            if ((configFlag & testConfigMask) != 0) {
                return this.configurations[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Index variant of the lookup above; returns -1 when no configuration bit is set.
    /// </summary>
    public int GetFirstActiveConfigurationIdx (int testConfigMask)
    {
        for (int i = 0; i != this.configurationCount; ++i)
        {
            int configFlag = 1 << i;
            if ((configFlag & testConfigMask) != 0) {
                return i;
            }
        }
        return -1;
    }

    public int AddConfiguration(string name, int atIdx=-1)
    {
        // always sort the new config in the last position, otherwise we can get mismatch between the data configurations and specified speed ranges
        Configuration config = new Configuration();
        config.name = name;
        // New configurations start with minSpeed 0 and maxSpeed 100, so they cover every speed up
        // to the slider range until edited.
        config.maxSpeed = 100f;
        this.configurations.Add(config);

        if (atIdx == -1) {
            atIdx = configurations.Count - 1;
        }

        // insert this configuration at specified location, recursively swap with previous to shuffle into place
        for (int i = configurationCount-1; i > atIdx; --i) {
            SwapConfiguration(i, i-1);
        }
        return atIdx;
    }


    public void RemoveConfiguration (int idx)
    {
        this.configurations.RemoveAt(idx);
        
        List<ITrackObjectData> trackObjects = GameObject_GetInterfacesInChildren.GetInterfacesInChildren<ITrackObjectData>(this.gameObject, true);
        // Only the low 16 bits are shifted; clearing bits 0..idx leaves the mask covering just the
        // configs that move down after the removal.
        int mask = 0xffff;
        for (int i = 0; i <= idx; ++i)
            mask &= ~(1 << i);
        
        for (int i = 0; i != trackObjects.Count; ++i)
        {
            // Shifts every config bit above the removed index down by one so each object's flags
            // keep following their configuration; e.g. removing idx 1 from 0b1101 gives 0b0111
            // minus bit 1's old meaning, i.e. bits 2 and 3 move to 1 and 2.
            int maskedBits = (mask & trackObjects[i].activeConfigs) >> 1;
            // Clears the old positions of the shifted bits before the shifted copy is ORed back,
            // so no stale high bit survives.
            trackObjects[i].activeConfigs &= ~mask;
            // Drops the removed configuration's own bit, which the shift above did not cover.
            trackObjects[i].activeConfigs &= ~(1 << idx);
            trackObjects[i].activeConfigs |= maskedBits;

            // mark as configuration modified
            trackObjects[i].activeConfigs |= configurationsModifiedFlag;
        }
    }

    public void SwapConfiguration (int idx1, int idx2)
    {
        Configuration configTemp = configurations[idx1];
        configurations[idx1] = configurations[idx2];
        configurations[idx2] = configTemp;

        List<ITrackObjectData> trackObjects = GameObject_GetInterfacesInChildren.GetInterfacesInChildren<ITrackObjectData>(this.gameObject, true);
        for (int i = 0; i != trackObjects.Count; ++i)
        {
            trackObjects[i].activeConfigs = SwapConfigMaskBits(trackObjects[i].activeConfigs, idx1, idx2);
        }
        visualisationConfigMask = SwapConfigMaskBits(visualisationConfigMask, idx1, idx2);
    }

    public void CycleConfiguration()
    {
        if (configurationCount == 0)
            return;

        // When no configuration is active the index is -1, so the increment below starts the cycle
        // at configuration 0.
        int currentConfigIdx = GetFirstActiveConfigurationIdx(visualisationConfigMask);

        currentConfigIdx += 1;
        if (currentConfigIdx >= configurationCount)
            currentConfigIdx = 0;

        // Replaces the mask with a single bit, so after cycling exactly one configuration is
        // visualised.
        visualisationConfigMask = 1 << currentConfigIdx;
    }
    
    /// <summary>
    /// Exchanges the two bit positions in a mask and leaves every other bit as it was; e.g. mask
    /// 0b0010 with idx 1 and 3 becomes 0b1000.
    /// </summary>
    int SwapConfigMaskBits(int mask, int idx1, int idx2)
    {
        int flag1 = 1 << idx1;
        int flag2 = 1 << idx2;
        int result = mask;

        // Both branches read the original mask rather than result, so the second test still sees
        // the bit before it was overwritten.
        if ((mask & flag1) != 0)
            result |= flag2;
        else
            result &= ~flag2;

        if ((mask & flag2) != 0)
            result |= flag1;
        else
            result &= ~flag1;

        return result;
    }
    #endregion


    #region Spline Alignment
    public void SetRefTrack (TrackRefBase newRefTrack)
    {
        // additional validation as long as new reference is not for clearing the current setting using null
        if (newRefTrack != null)
        {
            if (! newRefTrack.ValidateSetupForReference(true))
                return;
        }
        
        _refTrack = newRefTrack;
        
        // In play mode the cache is only dropped, not rebuilt here; in the editor it is rebuilt at
        // once so gizmos and track data see the new splines.
        if (Application.isPlaying)
            this.cachedLocalSplines = null;
        else
            BuildCachedSplines();
    }

    public bool isRefTrackDynamic
    {
        get { return (refTrack is DynamicTrackRef); }
    }

    public int dynamicLength
    {
        get { return this._dynamicLength; }
        set
        {
            if (value != this._dynamicLength)
            {
                this._dynamicLength = value;
                // The cached splines are built from dynamicLength, so they are dropped whenever
                // the length changes.
                this.cachedLocalSplines = null;
            }
        }
    }
    #endregion


    #region Resource Visualisation
    [HideInInspector] [NonSerialized] public Dictionary<string, ICurvyBaked> cachedLocalSplines;

    protected abstract Context FindTrackLayerVisualisation(string theme);

    public Context visualisationThemeContext
    {
        get
        {
            // A non-empty override always wins over the stored theme identifier.
            if (visualisationThemeOverride != null && visualisationThemeOverride.count > 0)
                return visualisationThemeOverride;

            if (visualisationThemeIdentifier != null)
            {
                // cache the context lookup for a second to save unnecessary lookups during layout calc
                if (Application.isEditor)
                {
                    // In the editor the lookup result is reused for one second; a change to the
                    // identifier inside that second is not seen until the cache times out.
                    if ((DateTime.Now - cachedThemeContextTime).TotalSeconds < 1.0)
                        return cachedThemeContext;
                }
                cachedThemeContext = FindTrackLayerVisualisation(visualisationThemeIdentifier);
                cachedThemeContextTime = DateTime.Now;
                return cachedThemeContext;
            }

            return null;
        }
    }

    /// <summary>
    /// Valid only when the context exists, is non-empty and none of its entries is null or empty.
    /// </summary>
    public bool IsVisualisationThemeContextValid()
    {
        if (Context.IsNullOrEmpty(visualisationThemeContext))
            return false;

        for (int i = 0; i != this.visualisationThemeContext.count; ++i)
        {
            if (string.IsNullOrEmpty(this.visualisationThemeContext[i]))
                return false;
        }

        return true;
    }

    [HideInInspector] [SerializeField] Transform _trackObjects;
    public Transform trackObjects
    {
        get {
            // Created on first access, so reading this property can add a "TrackObjects" child to
            // the hierarchy.
            if (_trackObjects == null) {
                _trackObjects = Transform_FindOrCreateChildTransform.FindOrCreateChildTransform(this.transform, "TrackObjects");
            }
            return _trackObjects;
        }
    }

    public List<ITrackObjectData> GetAllTrackData (bool sort)
    {
        List<ITrackObjectData> retList = GameObject_GetInterfacesInChildren.GetInterfacesInChildren<ITrackObjectData>(this.trackObjects.gameObject, true);
        if (sort)
        {
            bool isDynamic = (refTrack is DynamicTrackRef);
            // Dynamic layers are ordered by distance along the layer spline; fixed layers by
            // squared distance from the layer origin, which orders the same as true distance
            // without a square root.
            if (isDynamic) {
                retList.Sort ((left,right)=>
                              { return left.layerSplineDist.CompareTo(right.layerSplineDist); });
            } else {
                retList.Sort ((left,right)=>
                              { return (this.transform.position - left.transform.position).sqrMagnitude.CompareTo
                                  ((this.transform.position - right.transform.position).sqrMagnitude); });
            }
        }
        return retList;
    }
    #endregion


    #region Track Data Validation

    public static bool IsTrackDataActive (ITrackObjectData trackObject, int mask, DecorationLevel qualityLevel)
    {
        // Turns a single quality level into its flag bit; e.g. level 2 becomes flag 0b100.
        return IsTrackDataActive(trackObject, mask, (DecorationLevelFlags)(1 << (int)qualityLevel));
    }

    /// <summary>
    /// An object counts as active only when it shares a configuration bit with the mask, shares a
    /// quality flag, and its GameObject is itself active.
    /// </summary>
    public static bool IsTrackDataActive (ITrackObjectData trackObject, int mask, DecorationLevelFlags qualityFlags)
    {
        // config mask for active config is set
        if ((trackObject.activeConfigs & mask) == 0)
            return false;

        // quality flag is set. Moved state handling to individual posers
        if ((trackObject.activeQualityFlags & qualityFlags) == 0)
            return false;

        // object is active
        if (! trackObject.gameObject.activeSelf)
            return false;

        return true;
    }
    #endregion


    #region Drawing Spline Guides
    public List<CurvySpline> GetAllSplines ()
    {
        List<CurvySpline> results = new List<CurvySpline>();

        if (refTrack)
        {
            List<TrackRefSpline> allSplines = new List<TrackRefSpline>();

            // find the splines via a track. But if they are connected to the outputs of the track...?
            // We should stop the connection from going through.
            refTrack.FindAllConnectedSplines(ref allSplines, true);
            for (int i = 0; i < allSplines.Count; ++i) {
                results.Add(allSplines[i]);
            }
        }

        return results;
    }

    public List<CurvySpline> GetAllLaneSplines ()
    {
        List<CurvySpline> results = new List<CurvySpline>();

        if (refTrack)
        {
            List<TrackRefSpline> allSplines = new List<TrackRefSpline>();

            // find the splines via a track. But if they are connected to the outputs of the track...?
            // We should stop the connection from going through.
            refTrack.FindConnectedLaneSplines(ref allSplines, true);
            for (int i = 0; i < allSplines.Count; ++i) {
                results.Add(allSplines[i]);
            }
        }

        return results;
    }

    public ICurvyBaked FindCachedLocalSpline (string name)
    {
        ICurvyBaked splineBaked;
        if (cachedLocalSplines != null && !String.IsNullOrEmpty(name) && cachedLocalSplines.TryGetValue(name, out splineBaked))
        {
            return splineBaked;
        }
        return null;
    }
    #endregion


    #region Loading Theme Assets
    public T LoadThemedPrefab<T>(string resourcePath) where T : UnityEngine.Object
    {
        // Returns null rather than loading when the path is empty, the theme context is invalid,
        // or the file is missing from that context.
        if (! string.IsNullOrEmpty(resourcePath) && IsVisualisationThemeContextValid ()) {
            if (ResourceMan.ResMan.Instance.HasFile(visualisationThemeContext, resourcePath ))
                return ResourceMan.ResMan.Instance.LoadObjectWithContext<T>(visualisationThemeContext, resourcePath);
        }

        return null;
    }
    #endregion



    #region Cloning & Removing Layers
    public ITrackObjectLayerView AddLayerViewForData (ITrackObjectData data)
    {
        ITrackObjectLayerView view = TrackObjectLayerViewFactory.Instance.AddViewForData(data.gameObject, data);
        data.transform.parent = this.trackObjects;
        data.transform.localPosition = Vector3.zero;
        data.transform.localRotation = Quaternion.identity;
        return view;
    }

    public string GetDefaultSpline()
    {
        // if the refTrack is a dynamic one, it is set immediately in the editor
        if (refTrack is DynamicTrackRef) {
            // Dynamic references use their alignment spline; otherwise the first input's alignment
            // spline is used, so a fixed reference needs at least one input.
            return ((DynamicTrackRef)refTrack).alignmentSpline.name;
        } else {
            return refTrack.inputs[0].alignmentSplineCP.Spline.name;
        }
    }

    public void BuildCachedSplines()
    {
        // With no reference the cache is set to null, which FindCachedLocalSpline treats as no
        // splines found.
        if (refTrack == null) {
            this.cachedLocalSplines = null;
        } else {
            // Track object data relies on finding cached splines.
            if (this.cachedLocalSplines == null) {
                this.cachedLocalSplines = new Dictionary<string, ICurvyBaked>();
            } else {
                this.cachedLocalSplines.Clear();
            }

            int maxApproximation = 1000;
            if (refTrack is DynamicTrackRef)
            {
                List<TrackRefSpline> allSplines = new List<TrackRefSpline>();
                refTrack.FindAllConnectedSplines(ref allSplines, true);

                // an extra spline we create to represent the whole dynamic length
                // create this first so that our order of splines is maintained
                CurvyBakedFactory.Create(new Vector3[] { Vector3.zero, new Vector3(0, 0, this.dynamicLength) }, null, 20);

                for (int i = 0; i < allSplines.Count; ++i) {
                    // Spline names are the cache keys, so a second spline with the same name is
                    // logged and skipped rather than replacing the first.
                    if (this.cachedLocalSplines.ContainsKey(allSplines[i].name) ) {
                        Debug.LogError ("A spline with the same name is already in the collection: " + allSplines[i].name + "/" + refTrack.name, refTrack.gameObject);
                        continue;
                    }

                    allSplines[i].RefreshImmediately();

                    // we need to transform back to local space
                    Transform cpCutPosition = CurvySpline_GetLastControlPoint.GetFirstControlPoint(allSplines[i]).transform;
                    Vector3 localPos   = refTrack.transform.InverseTransformPoint (cpCutPosition.position);
                    Quaternion localRot= Quaternion.Inverse(refTrack.transform.rotation) * cpCutPosition.rotation;
                    
                    // Each dynamic spline is reduced to a straight two-point line running
                    // dynamicLength along local +Z from that control point, with a constant
                    // rotation.
                    Vector3[] samplePositions = new Vector3[2] {
                        localPos,
                        localPos + new Vector3(0,0,this.dynamicLength)
                    };

                    Quaternion[] sampleRotations = new Quaternion[2] {
                        localRot, localRot
                    };

                    ICurvyBaked curve = CurvyBakedFactory.Create(samplePositions, sampleRotations, 1);

                    curve.ShowControlPoints = false;
                    curve.ShowApproximation = false;
                    curve.ShowOrientation = false;
                    curve.ShowTangents    = false;

                    this.cachedLocalSplines.Add(allSplines[i].name, curve);
                }
            }
            else
            {
                // find the splines via a track. But if they are connected to the outputs of the track...?
                // We should stop the connection from going through.
                List<TrackRefSpline> allSplines = new List<TrackRefSpline>();
                refTrack.FindAllConnectedSplines(ref allSplines, true);

                for (int i = 0; i < allSplines.Count; ++i) {
                    if (this.cachedLocalSplines.ContainsKey(allSplines[i].name) ) {
                        Debug.LogError ("A spline with the same name is already in the collection: " + allSplines[i].name + "/" + refTrack.name, refTrack.gameObject);
                        continue;
                    }

                    allSplines[i].RefreshImmediately();
                    // Fixed references bake the full curve into the track's local space, with at
                    // most 1000 approximation points.
                    ICurvyBaked curve = CurvyBakedFactory.Create(allSplines[i], refTrack.transform.worldToLocalMatrix, maxApproximation);
                    curve.ShowControlPoints = false;
                    curve.ShowApproximation = false;
                    curve.ShowOrientation = false;
                    curve.ShowTangents    = false;
                    this.cachedLocalSplines.Add(allSplines[i].name, curve);
                }
            }
        }
    }
    #endregion

#region Editor Only

    public void OnDrawGizmosSelected()
    {
        DrawGizmos(true);
    }

    public void OnDrawGizmos()
    {
        DrawGizmos(false);
    }

    public virtual void DrawGizmos(bool selected)
    {
        if (refTrack)
        {
            Gizmos.color = Color.red;
            // Gizmos are drawn in this layer's local space, matching the local-space cached
            // splines.
            Gizmos.matrix = transform.localToWorldMatrix;
            if (refTrack is DynamicTrackRef) {
                Gizmos.DrawLine(Vector3.zero, new Vector3(0, 0, dynamicLength));
            }


            if (this.cachedLocalSplines != null)
            {
                var enumerator = this.cachedLocalSplines.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    enumerator.Current.Value.DrawGizmos(selected, Color.green, -1);
                }
            }
        }
    }

    public static void GizmosDrawLine(IList<Vector3> points)
    {
        for (int i = 1; i < points.Count; ++i) {
            Gizmos.DrawLine(points[i-1], points[i]);
        }

    }

    public static void DrawHandle(Matrix4x4 matrix, Vector3 point, string name)
    {
    }
#endregion

    /// <summary>
    /// Lists all model assets that this layer would need budget pool entries for
    /// </summary>
    public string[] ListAssets (int activeConfigMask = int.MaxValue, int decFlags = int.MaxValue)
    {
        List<ITrackObjectData> trackDataList = GameObject_GetInterfacesInChildren.GetInterfacesInChildren<ITrackObjectData>(this.gameObject, true);

        AssetRequirementDictionary requirements = new AssetRequirementDictionary (trackDataList.Count);

        // we iterate over all objects, rather than trying to predict what the track will build
        // so we don't need to create the track. Objects must still need to be configured for the tile context.
        for (int dataIdx = 0; dataIdx != trackDataList.Count; ++dataIdx) {
            if (! IsTrackDataActive(trackDataList[dataIdx], activeConfigMask, (DecorationLevelFlags)decFlags))
                continue;

            // give each object the chance to indicate what asset pool entries it is going to use at runtime,
            // if spawning it from a track...
            trackDataList[dataIdx].AddAssetPoolRequirements(requirements, 200f);
        }

        // Only asset names are returned; the counts are dropped.
        return requirements.AssetCounts.Keys.ToArray();
    }

    public Dictionary<string, int> ConstructAssetRequirements(List<ITrackObjectData> trackData, DecorationLevel decorLevel, float gridSize, float scanRange)
    {
        AssetRequirementDictionary globalReqs = new AssetRequirementDictionary(trackData.Count);

        AssetRequirementDictionary entryReqs  = new AssetRequirementDictionary(trackData.Count);

        // The arguments are passed as (gridSize, scanRange) into parameters named (probeLength,
        // gridSize), so gridSize is the probe length and scanRange the step between samples.
        List<List<ITrackObjectData>> allSamples = CreateSamplesOfData(gridSize, scanRange);

        for (int i = 0; i < allSamples.Count; ++i) {
            // Each configuration is measured on its own and the per-asset maximum is kept, because
            // only one configuration is in use at a time on a given stretch.
            for (int cfgIdx = 0; cfgIdx < this.configurationCount; ++cfgIdx) {
                int cfgMask = 1 << cfgIdx;
                entryReqs.Clear();

                TrackLayer.ConstructAssetRequirements(entryReqs, allSamples[i], cfgMask, decorLevel, gridSize);

                globalReqs.MergeMaximumValues(entryReqs);
            }
        }

        return globalReqs.AssetCounts;
    }


    public Dictionary<System.Type, int> ConstructObjectRequirements(List<ITrackObjectData> trackData, DecorationLevel maxDecLevel, float gridSize, float scanRange)
    {
        ObjectRequirementDictionary globalReqs = new ObjectRequirementDictionary(trackData.Count);

        ObjectRequirementDictionary entryReqs  = new ObjectRequirementDictionary(trackData.Count);

        List<List<ITrackObjectData>> allSamples = CreateSamplesOfData(gridSize, scanRange);

        for (int i = 0; i < allSamples.Count; ++i) {
            for (int cfgIdx = 0; cfgIdx < this.configurationCount; ++cfgIdx) {
                int cfgMask = 1 << cfgIdx;
                entryReqs.Clear();

                TrackLayer.ConstructObjectRequirements(entryReqs, allSamples[i], cfgMask, maxDecLevel, gridSize);

                globalReqs.MergeMaximumValues(entryReqs);
            }
        }

        return globalReqs.AssetCounts;
    }

    public List<List<ITrackObjectData>> CreateSamplesOfData (float probeLength, float gridSize)
    {
        // What do we want to know about the track layer pools?
        // What asset pools are we going to use?
        // What object view lists are we going to use?
        // We must search the *whole* track for these details, so we need to iterate over the whole length
        // when resolving the context.
        List<ITrackObjectData> trackData = GameObject_GetInterfacesInChildren.GetInterfacesInChildren<ITrackObjectData>(this.gameObject, true);

        List<List<ITrackObjectData>> allSamples;
        
        // Number of sample tiles across the layer; e.g. length 50 with step 20 gives 3 tiles,
        // starting at 0, 20 and 40.
        int numSamples = Mathf.CeilToInt(dynamicLength / gridSize);
        allSamples = new List<List<ITrackObjectData>>(numSamples);

        for (float overallPos = 0; overallPos < dynamicLength; overallPos += gridSize)
        {
            List<ITrackObjectData> currentTileData = new List<ITrackObjectData>(trackData.Count);
            allSamples.Add(currentTileData);
            
            // we need any data from negative positions and from the overall range.
            float localStartPos = overallPos;
            float negativeDataPos;
            
            // data falling off the start of this sample tile...
            for (negativeDataPos = localStartPos; negativeDataPos < 0; negativeDataPos += dynamicLength) {
                CollectDataInRange(trackData, ref currentTileData, Mathf.Clamp(dynamicLength + negativeDataPos, 0, dynamicLength), dynamicLength);
            }
            
            // actual data in this sample tile...
            CollectDataInRange(trackData, ref currentTileData, localStartPos, Mathf.Clamp(localStartPos + probeLength, 0, dynamicLength));

            // When the probe runs past the layer end, the overflow wraps to the start; e.g. length
            // 50, start 40, probe 20 gives overflow 10, so 0..10 is also collected.
            float localEndPos = localStartPos + probeLength - dynamicLength;
            for (negativeDataPos = localEndPos; negativeDataPos > 0; negativeDataPos -= dynamicLength) {
                CollectDataInRange(trackData, ref currentTileData, 0, Mathf.Clamp(negativeDataPos, 0, dynamicLength));
            }
        }

        return allSamples;
    }

    static void CollectDataInRange(List<ITrackObjectData> trackData, ref List<ITrackObjectData> results, float rangeStart, float rangeEnd)
    {
        for (int i = 0; i < trackData.Count; ++i) {
            ITrackObjectData data = trackData[i];
            // An object is included when its pooling span around its spline distance overlaps the
            // range at all, so one object can be collected in several tiles.
            if (rangeStart <= (data.layerSplineDist + data.poolingRangeMax) &&
                (data.layerSplineDist + data.poolingRangeMin) <= rangeEnd) {
                results.Add(data);
            }
        }
    }

    // find all that are active and add them to the list
    public static void ConstructAssetRequirements(IAssetRequirementBuilder reqDict, IList<ITrackObjectData> trackData, int mask, DecorationLevel decLevel, float scanRange)
    {
        for (int i = 0; i != trackData.Count; ++i) {
            if (TrackLayer.IsTrackDataActive(trackData[i], mask, decLevel)) {
                trackData[i].AddAssetPoolRequirements(reqDict, scanRange);
            }
        }
    }

    // find all that are active and add them to the list
    public static void ConstructObjectRequirements(IObjectRequirementBuilder reqDict, IList<ITrackObjectData> trackData, int mask, DecorationLevel decLevel, float scanRange)
    {
        for (int i = 0; i != trackData.Count; ++i) {
            if (TrackLayer.IsTrackDataActive(trackData[i], mask, decLevel)) {
                Type viewType = TrackObjectTrackViewFactory.Instance.ViewTypeForData(trackData[i]);
                // Each active object needs one view of its own type, on top of any extra types it
                // reports below.
                reqDict.Add(viewType, 1);
                trackData[i].AddObjectTypeRequirements(reqDict);
            }
        }
    }

    public void TestBuildLayer(TrackBase trackRoot, TrackServiceProvider svcProvider, Context context, DecorationLevel decLevel, Transform trackContainer)
    {
        Transform[] searchTargets = new Transform[] {
            this.trackObjects
        };

        TrackLayerCache testCache = new TrackLayerCache(
            string.Empty,
            this,
            string.Empty,
            trackRoot,
            trackRoot);

        // Fixed references place every iteration at advance 0; dynamic ones step each copy on by
        // the scaled dynamic length.
        float advanceScale = 0;
        if (this.isRefTrackDynamic) {
            advanceScale = this.dynamicLength;
        }

        for (int gridIdx = 0; gridIdx < searchTargets.Length; ++gridIdx) {
            Transform searchTarget = searchTargets[gridIdx];
            if (searchTarget == null)
                continue;

            List<ITrackObjectData> trackData = GameObject_GetInterfacesInChildren.GetInterfacesInChildren<ITrackObjectData>(searchTarget.gameObject, true);

            // first, spawn the initial objects
            for (int sampleIdx = 0; sampleIdx < trackData.Count; ++sampleIdx) {
                var data = trackData[sampleIdx];

                if (! data.gameObject.activeSelf)
                    continue;

                for (int i = 0; i < testCache.iterations; ++i) {
                    GameObject cloneObj = new GameObject(data.name);
                    cloneObj.transform.parent = trackContainer;

                    ITrackObjectTrackView view = TrackObjectTrackViewFactory.Instance.AddViewForData(cloneObj, data);
                    view.OnAppliedToTrack(
                        trackRoot,
                        svcProvider,
                        testCache,
                        context,
                        data,
                        testCache.scale * i * advanceScale,
                        testCache.trackLength,
                        testCache.scale);

                    // Asks for the whole range so every pooled asset is loaded during the test
                    // build.
                    view.UpdateAssetsInRange(0, float.MaxValue, float.MaxValue); // ensure pool is built
                }
            }
        }
    }

    public bool IsTrackCompatible(TrackBase track)
    {
        return (refTrack == track.reference);
    }

    void MarkObjectsForRebuild()
    {
        this.BuildCachedSplines();

        List<ITrackObjectLayerView> trackObjectViews = GameObject_GetInterfacesInChildren.GetInterfacesInChildren<ITrackObjectLayerView>(this.gameObject, true);
        for (int i = 0; i != trackObjectViews.Count; ++i) {
            trackObjectViews[i].RefreshAll(true);
        }
    }

    public enum RangeType {
        Complete, Partial
    }

    public static bool IsInRange (ITrackObjectData data, float scale, float advance, float trackLength, float scanRange, RangeType rangeType)
    {
        if (rangeType == RangeType.Partial)
        {
            // Peformance: When checking object view membership, only use the partial when spawning, not when adding to audit list.

            // must be before the track end
            // note that the action range allows us to discard at the end/start of the track, but not lag loads.
            // partial lets us specify low count buffer at the head/tail of tracks
            return (advance - scanRange < scale * data.poolingRangeMax &&
                    advance + trackLength > scale * data.poolingRangeMin);
        }
        else
        {
            // Complete: the whole pooling span must lie inside that window.
            return (advance - scanRange  < scale * data.poolingRangeMin &&
                    advance + trackLength > scale * data.poolingRangeMax);
        }
    }

    public static bool IsInRange (float minPoolRange, float maxPoolRange, float scale, float advance, float trackLength, float scanRange, RangeType rangeType = RangeType.Partial)
    {
        if (rangeType == RangeType.Partial)
        {
            // Peformance: When checking object view membership, only use the partial when spawning, not when adding to audit list.
            
            // must be before the track end
            // note that the action range allows us to discard at the end/start of the track, but not lag loads.
            // partial lets us specify low count buffer at the head/tail of tracks
            return (advance - scanRange < scale * maxPoolRange &&
                    advance + trackLength > scale * minPoolRange);
        }
        else
        {
            return (advance - scanRange  < scale * minPoolRange &&
                    advance + trackLength > scale * maxPoolRange);
        }
    }

    public void ClearAllObjectsConfigFlags(int mask)
    {
        List<ITrackObjectData> trackColl = GameObject_GetInterfacesInChildren.GetInterfacesInChildren<ITrackObjectData>(this.gameObject, true);
        trackColl.ForEach((trackObject) => {
            // Only objects that actually lose a bit are flagged as modified.
            if ((trackObject.activeConfigs & mask) != 0) {
                trackObject.activeConfigs &= ~mask;
                trackObject.activeConfigs |= configurationsModifiedFlag;
            }
        }); // these objects have a parent class to provide this
    }

    public void SetAllObjectsConfigFlags(int mask)
    {
        List<ITrackObjectData> trackColl = GameObject_GetInterfacesInChildren.GetInterfacesInChildren<ITrackObjectData>(this.gameObject, true);

        trackColl.ToList().ForEach((trackObject) => {
            // Only objects missing at least one of the bits are changed and flagged.
            if ((trackObject.activeConfigs & mask) != mask) {
                trackObject.activeConfigs |= mask;
                trackObject.activeConfigs |= configurationsModifiedFlag;
            }
        }); // these objects have a parent class to provide this
    }

    #region Mirroring Configs
    public bool IsMirrorable()
    {
        // Dynamic references are always mirrorable; fixed ones need exactly one input and one
        // output with the same lane count, alignment and lanes.
        if (this.refTrack is DynamicTrackRef)
            return true;

        if (this.refTrack.inputs.Count == 1 && this.refTrack.outputs.Count == 1 &&
            this.refTrack.inputs[0].laneCount == this.refTrack.outputs[0].laneCount)
        {
            if (this.refTrack.inputs[0].GetAlignment() != this.refTrack.outputs[0].GetAlignment())
                return false;

            for (int laneIdx = 0; laneIdx != this.refTrack.inputs[0].laneCount; ++laneIdx)
            {
                if (this.refTrack.inputs[0].GetLane(laneIdx) != this.refTrack.outputs[0].GetLane(laneIdx))
                    return false;
            }

            return true;
        }

        return false;
    }

    public IEnumerator MirrorConfigs(YieldTimer timer, int maxIterations=-1)
    {
        Dictionary<ITrackObjectData, ITrackObjectData> trackDataXlat = new Dictionary<ITrackObjectData, ITrackObjectData>();
        
        List<ITrackObjectData> existingTrackData = GameObject_GetInterfacesInChildren.GetInterfacesInChildren<ITrackObjectData>(this.gameObject, true);
        
        int iterationYieldCounter = 0;
        
        // Captured before the loop so the configurations added here are not mirrored again.
        int existingConfigs = this.configurationCount;
        int yieldCounter = 0;
        
        for (int cfgIdx = 0; cfgIdx != existingConfigs; ++cfgIdx)
        {
            Configuration thisConfig = this.GetConfiguration(cfgIdx);
            
            if (! thisConfig.mirrorable)
                continue;
            
            // Appended at the end, so existing configuration indices and their object bits do not
            // move.
            int addedCfg = this.AddConfiguration(string.Empty);
            
            int addedCfgMask = (1 << addedCfg);
            int mirrorCfgMask = (1 << cfgIdx);
            
            Configuration addedConfig = this.GetConfiguration(addedCfg);
            addedConfig.CopyFrom(thisConfig);
            addedConfig.name += "_mirrored";
            
            for (int cfgObjIdx = 0; cfgObjIdx != existingTrackData.Count; ++cfgObjIdx)
            {
                ITrackObjectData trackObject = existingTrackData[cfgObjIdx];
                
                // clear the bit incase we stop mirroring on this object
                trackObject.activeConfigs &= ~addedCfgMask;
                
                if ((trackObject.activeConfigs & mirrorCfgMask) != mirrorCfgMask)
                    continue;
                
                // block further if the spline is a name xref - and not "Layer Overlay" XrefSplineName
                // because layer overlay splines are "universal" xrefspline names, like inputLaneSplineOutermost
                if (string.IsNullOrEmpty(trackObject.splineName) == false && trackObject.splineName.StartsWith("inputLaneSpline") == false)
                {
                    Debug.LogError ("Skipping mirroring of object using spline name: " + trackObject.splineName + " on object: " + trackObject.name + ", not propagating to layer: " + this.name, trackObject.gameObject);
                    continue;
                }
                
                ITrackObjectData mirroredObject;
                
                // One clone per original object is shared by every mirrored configuration, so an
                // object active in several configurations is copied only once.
                if (! trackDataXlat.TryGetValue(trackObject, out mirroredObject))
                {
                    GameObject clonedTrackObjectGO = GameObject.Instantiate(trackObject.gameObject) as GameObject;
                    clonedTrackObjectGO.name = trackObject.name;
                    clonedTrackObjectGO.transform.parent = trackObject.transform.parent;
                    clonedTrackObjectGO.transform.position = trackObject.transform.position;
                    clonedTrackObjectGO.transform.rotation = trackObject.transform.rotation;
                    
                    // copy spline config
                    mirroredObject = GameObject_GetInterfacesInChildren.GetInterfacesInChildren<ITrackObjectData>(clonedTrackObjectGO, true)[0];
                    trackDataXlat.Add(trackObject, mirroredObject);

                    // Instantiate will copy the active configs set for this configuration, when it should have only the mirrored config set, so wire it off
                    mirroredObject.activeConfigs = 0;
                    mirroredObject.MirrorAboutSpline();
                    iterationYieldCounter += 1;
                }

                // this is on the original spline, as well as the mirrored version
                mirroredObject.activeConfigs |= addedCfgMask;
                
                // Yields to spread the work across frames when the timer runs out or when
                // maxIterations new clones have been made.
                if (timer.ShouldYield () || (maxIterations > 0 && iterationYieldCounter >= maxIterations))
                {
                    yield return null;
                    // Called again after resuming so the timer starts a fresh budget for the next
                    // frame.
                    timer.ShouldYield ();
                    iterationYieldCounter = 0;
                }
            }
            
            ++yieldCounter;
        }
    }
    #endregion

    #region Validate
    public string[] FindMissingAssets (Context testContext)
    {
        string []assets = this.ListAssets(int.MaxValue, int.MaxValue);
        var missingAssets = new List<string>();
        for (int i = 0; i < assets.Length; ++i) {
            var asset = assets[i];
            if (string.IsNullOrEmpty(asset))
                continue;
            
            // Each missing asset is listed once, however many objects use it.
            if (! ResMan.Instance.HasFile(testContext, asset) && ! missingAssets.Contains(asset) ) {
                missingAssets.Add(asset);
            }
        }
        return missingAssets.ToArray();
    }


    /// <summary>
    /// Determines whether this trackLayer has the specified excluded theme.
    /// </summary>
    /// <returns><c>true</c> if this instance has excluded theme the specified theme; otherwise, <c>false</c>.</returns>
    public bool HasExcludedTheme (Context context)
    {
        // A layer with no exclusions never excludes a context.
        if (excludeThemes == null || excludeThemes.Length == 0)
            return false;

        for (int i = 0; i != context.count; ++i)
        {
            if (Array.IndexOf(this.excludeThemes, context[i]) != -1)
                return true;
        }
        
        return false;
    }

    public bool HasAnyThemeExclusions()
    {
        return (excludeThemes != null && excludeThemes.Length > 0);
    }

    public bool HasAnyThemeRequirements()
    {
        return (requiredThemes != null && requiredThemes.Length > 0);
    }

    /// <summary>
    /// Determines if this trackLayer has the required theme for the specified context.
    /// </summary>
    public bool HasRequiredTheme (Context context)
    {
        // A layer with no requirements accepts every context; otherwise one matching theme in the
        // context is enough.
        if (requiredThemes == null || requiredThemes.Length == 0)
            return true;
        
        for (int i = 0; i != context.count; ++i)
        {
            if (Array.IndexOf(this.requiredThemes, context[i]) != -1)
                return true;
        }
        
        return false;
    }


    public void ValidateForThemes (Context[] referencingContext)
    {
        // Halts validation for mis-configured layers with bogus references.
        int missingAssetCount = 0;
        var missingContextAssets = new Dictionary<Context, string []>();
        int i;
        
        for (i = 0; i != referencingContext.Length; ++i)
        {
            var context = referencingContext[i];
            
            // Contexts this layer would never be used with are skipped, so their themes and assets
            // are not checked.
            if (! HasRequiredTheme(context))
                continue;
            
            if (HasExcludedTheme(context))
                continue;
            
            for (int j = 0; j != context.count; ++j)
            {
                string theme = context[j];
                // An unloaded theme stops validation at once, before assets are checked.
                if (!ResMan.Instance.IsThemeLoaded(theme))
                {
                    throw new ValidationException("Theme has not been imported: " + theme + ", referenced by track theme: " + context + " for trackLayer: " + this.name, this.gameObject);
                }
            }

            // so that we can find assets and identify where they are found
            if (! missingContextAssets.ContainsKey (context))
            {
                var assets = FindMissingAssets (context);
                if (assets.Length > 0) {
                    missingContextAssets.Add(context, assets);
                    missingAssetCount += assets.Length;
                }
            }
        }

        if (missingAssetCount > 0)
        {
            var warningBuilder = new StringBuilder(this.name + " has " + missingAssetCount + " missing asset references, for contexts:\n");
            
            foreach (var pair in missingContextAssets) {
                warningBuilder.AppendLine (pair.Key.ToString());
                string [] assets = pair.Value;
                for (i = 0; i != assets.Length; ++i) {
                    warningBuilder.Append ("\t- ");
                    warningBuilder.AppendLine (assets[i]);
                }
            }
            throw new ValidationException (warningBuilder.ToString(), this.gameObject);
        }
    }

    public virtual void RunValidation()
    {
        if (refTrack == null)
            throw new ValidationException("No track reference for layer", this.gameObject);
        // The visualisation context is only required outside play mode.
        if (!Application.isPlaying && !IsVisualisationThemeContextValid ())
            throw new ValidationException("No visualisation context for layer", this.gameObject);
    }

    void CheckTileBoundaries()
    {
        // test that we have no tile objects outside of the tile area
        List<ITrackObjectData> trackObjData = GameObject_GetInterfacesInChildren.GetInterfacesInChildren<ITrackObjectData>(gameObject, false);
        List<ITrackObjectData> outOfRangeObjects = new List<ITrackObjectData>();
        
        for (int i = 0; i < trackObjData.Count; ++i) {
            Vector3 localPos = transform.InverseTransformPoint(trackObjData[i].transform.position);
            // Objects must lie between 0 and dynamicLength along the layer's local Z axis.
            if (localPos.z < 0 || localPos.z > dynamicLength) {
                outOfRangeObjects.Add(trackObjData[i]);
            }
        }

        if (outOfRangeObjects.Count > 0)
        {
            throw new ValidationException("The layer: " + this.name + " has track objects that fall out of the allocated range: " +
                                          String.Join("\t\n", outOfRangeObjects.Select(trackObject => trackObject.name).ToArray()), outOfRangeObjects.First().gameObject);
        }
    }
    #endregion
}
