/*
 * Builds a run of track queue items from themed layer matrices and appends them to a cyclic queue
 * until a length or count limit is reached. EnqueueTracks first maps each track path to the layer
 * types available for it from the laneitems and base-mesh matrices. It then either cycles through
 * shuffled lane-item layers and picks an available track for each, or draws available tracks at
 * random. A second pass visits each distinct track path among the new items and hands out
 * base-mesh, decoration and boost layers round-robin from shuffled, filtered lists. FilterLayers
 * records one failure flag set per meta, which CreateLayerRejectionInfo turns into passed/failed
 * log listings; all buffers are shared fields, so calls must not overlap.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class QueueConstructor
{
    /// <summary>
    /// Flags choosing which empty-result or repeat conditions EnqueueTracks writes to the error
    /// log; any combination may be passed, and Any (0xFFFF) sets all three bits.
    /// </summary>
    [System.Flags] public enum ErrorReport
    {
        NoLaneItemsAvailable    = (1 << 0), // when specified theme, category filters eliminate all laneitems available
        NoTracksAvailable       = (1 << 1), // when specificed theme, category filters eliminate all tracks available
        LaneItemsRepeated       = (1 << 2), // when all layers eliminated and enqueuer starts reusing layers
        Any                     = 0xFFFF,
    }

    /// <summary>
    /// Bits stored per track path in the availability maps and used for the enqueueLayerTypes
    /// request: LaneItems selects the lane-item enqueue path, and BaseMeshes makes every track
    /// require at least one base mesh.
    /// </summary>
    [System.Flags] public enum LayerType
    {
        LaneItems   = (1 << 0),
        BaseMeshes  = (1 << 1),
    }

    /// <summary>
    /// Optional extra logging: AvailableLaneitems logs the passed/failed lane-item listing on
    /// success, and DetailedLayerRejections makes FilterLayers run every check and scan for
    /// duplicate paths.
    /// </summary>
    [System.Flags] public enum LogReporting
    {
        AvailableLaneitems      = (1 << 0),
        DetailedLayerRejections = (1 << 1),
    }

    public const LogReporting kLogReporting_All           = LogReporting.AvailableLaneitems | LogReporting.DetailedLayerRejections;
    public const LogReporting kLogReporting_None          = (LogReporting)0;

    /// <summary>
    /// Read at each FilterLayers call and when deciding whether to log available lane items, so a
    /// change takes effect on the next EnqueueTracks call.
    /// </summary>
    public LogReporting logReportingLevel { get { return _logReporting; } set { _logReporting = value; } }

    /// <summary>
    /// True from the start of EnqueueTracks until it returns; callers can check it before starting
    /// another call that would reuse the same buffers.
    /// </summary>
    public bool inUse => _inUse;

    /// <summary>
    /// matrixCount only sets starting capacities: the lists are sized to it and the dictionaries to
    /// twice it, and they grow past that if needed.
    /// </summary>
    public QueueConstructor(int matrixCount, LogReporting logReporting)
    {
        _validLayerPrefabsBuffer   = new List<TrackLayerMeta>(matrixCount);
        _validLayerPrefabsFailures = new List<LayerFailure>(matrixCount);
        _trackPrefabMetaBuffer     = new List<TrackLayerCache>(matrixCount);

        _availableLaneitems     = new Dictionary<string, LayerType>(matrixCount * 2);
        _availableLaneitemMetas = new Dictionary<string, LayerType>(matrixCount * 2);
        _availableBaseMeshMetas = new Dictionary<string, LayerType>(matrixCount * 2);
        _availableBaseMeshes    = new Dictionary<string, int>(matrixCount * 2);

        this.logReportingLevel = logReporting;
    }

    private void SetInUse(bool inUse) { _inUse = inUse; }

    /// <summary>
    /// Refills validLayerPrefabs with the metas that pass every filter, and fills
    /// validLayerPrefabsFailures with one flag set per meta at the same index, where zero means
    /// passed. Without detailed reporting, checking a meta stops at the first stage that fails, so
    /// its flags show only that stage. With detailed reporting, all checks run. A null
    /// availableLayers skips the availability check, a null filteredLayer skips the path check, and
    /// a null or empty trackFilter skips the cache check.
    /// </summary>
    private static void FilterLayers( ref List<TrackLayerMeta> validLayerPrefabs, 
                                      ref List<LayerFailure> validLayerPrefabsFailures,
                                      IList<TrackLayerMeta> allLayerMeta,
                                      ResourceMan.Context themeContext,
                                      LayerCategory laneitemsIncluded, LayerCategory laneitemsExcluded, 
                                      TrackCategory trackCategoriesIncluded, TrackCategory trackCategoriesExcluded,
                                      LayerType layerTypesIncluded, IDictionary<string, LayerType> availableLayers, 
                                      string trackFilter, string filteredLayer,
                                      bool reportDetailedFailures)
    {
        // Both lists are cleared first because callers pass the same buffers to successive filter
        // calls.
        validLayerPrefabs.Clear();
        validLayerPrefabsFailures.Clear();

        for (int i = 0; i < allLayerMeta.Count; ++i)
        {
            // Added before any check so failures stays parallel to allLayerMeta, even for metas
            // skipped by continue; CreateLayerRejectionInfo reads both lists with the same index.
            validLayerPrefabsFailures.Add(0);

            if (reportDetailedFailures)
            {
                // Counts metas with the same path, itself included, so any count above 1 means a
                // duplicate; this scan is quadratic in the meta count and runs only with detailed
                // reporting.
                int duplicateCount = 0;

                for (int j = 0; j < allLayerMeta.Count; ++j)
                    if (allLayerMeta[j].layerPath == allLayerMeta[i].layerPath)
                        duplicateCount++;

                if (duplicateCount > 1)
                    LogError(string.Format("Duplicate meta file with path <b>{0}</b> ({1} found) - pipeline error, build bundles", allLayerMeta[i].layerPath, duplicateCount), null);
            }

            TrackLayerMeta trackLayerPrefab = allLayerMeta[i];

            // Included categories require every requested bit: with included A|B and layer flags
            // A, the AND gives A rather than A|B, so the layer fails.
            if (laneitemsIncluded != 0 && (laneitemsIncluded & trackLayerPrefab.layerPrefab.categoryFlags) != laneitemsIncluded)
                validLayerPrefabsFailures[i]    |= LayerFailure.LayerCategoryRequirementsNotMet;

            // Excluded categories fail on any single shared bit.
            if (laneitemsExcluded != 0 && (laneitemsExcluded & trackLayerPrefab.layerPrefab.categoryFlags) != 0)
                validLayerPrefabsFailures[i]    |= LayerFailure.LayerCategoryExcluded;

            if (filteredLayer != null && !trackLayerPrefab.layerPath.Contains(filteredLayer))
                validLayerPrefabsFailures[i]    |= LayerFailure.LayerPathDidNotMatchSpec;

            // Here trackFilter is a track path that the layer must hold a cache for.
            if (!string.IsNullOrEmpty(trackFilter) && !trackLayerPrefab.HasCacheForTrack(trackFilter))
                validLayerPrefabsFailures[i]    |= LayerFailure.NoCacheForSpecifiedTrackPath;

            // The cheap category, path and cache checks run before the theme checks; without
            // detailed reporting, a failing meta is dropped here.
            if (!reportDetailedFailures && validLayerPrefabsFailures[i] != 0)
                continue;

            // Theme checks against the context passed to EnqueueTracks; a layer can fail both, and
            // both flags are then recorded.
            if (trackLayerPrefab.layerPrefab.HasExcludedTheme(themeContext))
                validLayerPrefabsFailures[i]    |= LayerFailure.ThemeExcluded;

            if (!trackLayerPrefab.layerPrefab.HasRequiredTheme(themeContext))
                validLayerPrefabsFailures[i]    |= LayerFailure.NoRequiredTheme;

            if (!reportDetailedFailures && validLayerPrefabsFailures[i] != 0)
                continue;

            // Gathered across all of the layer's track caches; each flag becomes true if at least
            // one cache qualifies.
            bool meetsTrackCategoryReq      = false;
            bool doesntExcludeTrackCategory = false;
            bool hasRequiredLayerType       = false;

            foreach (var kvp in trackLayerPrefab.trackLayerCaches)
            {
                TrackCategory kvpCategories = kvp.Value.trackPrefab.categories;
                string kvpTrackPath = kvp.Value.trackPrefabPath;

                // Unlike the layer categories, track inclusion passes when any one cache shares
                // any included bit.
                if ((trackCategoriesIncluded & kvpCategories) != 0)
                    meetsTrackCategoryReq       = true;

                // Set when at least one cache has none of the excluded categories; the result
                // matters only when exclusions were given.
                if (trackCategoriesExcluded != 0 && (trackCategoriesExcluded & kvpCategories) == 0)
                    doesntExcludeTrackCategory  = true;

                LayerType availableLayerTypes;
                // Looks up the cache's track path in the availability map and passes when its
                // recorded types overlap the requested ones; with layerTypesIncluded 0 nothing can
                // overlap, which is why the check below also requires it to be non-zero.
                if (availableLayers != null && availableLayers.TryGetValue(kvpTrackPath, out availableLayerTypes))
                {
                    if ((layerTypesIncluded & availableLayerTypes) != 0)
                        hasRequiredLayerType = true;
                }
            }

            // Each track-level flag is set only when its filter was given, so empty category
            // arguments never reject a layer.
            if (trackCategoriesIncluded != 0 && !meetsTrackCategoryReq)
                validLayerPrefabsFailures[i]        |= LayerFailure.TrackCategoryRequirementsNotMet;

            if (trackCategoriesExcluded != 0 && !doesntExcludeTrackCategory)
                validLayerPrefabsFailures[i]        |= LayerFailure.TrackCategoriesExcluded;

            if (availableLayers != null && layerTypesIncluded != 0 && !hasRequiredLayerType)
                validLayerPrefabsFailures[i]        |= LayerFailure.LayersRequiredUnavailable;

            // Only metas with no flags at all reach the output list.
            if (validLayerPrefabsFailures[i] != 0)
                continue;

            validLayerPrefabs.Add(trackLayerPrefab);
        }
    }

    /// <summary>
    /// Adds every track path reachable from a layer that meets the category rules, the path filter,
    /// the track substring filter and the track category rules. It ORs layerType into that path's
    /// entry, so a path already mapped to LaneItems and added again with BaseMeshes ends as
    /// LaneItems|BaseMeshes. The map is not cleared here; the caller clears it.
    /// </summary>
    private void PopulateAvailableLayers(ref Dictionary<string, LayerType> availableLayers, 
                                         IList<TrackLayerMeta> layerMeta, LayerType layerType,
                                         LayerCategory laneitemsIncluded, LayerCategory laneitemsExcluded, TrackCategory trackCategoriesIncluded, TrackCategory trackCategoriesExcluded,
                                         string filteredLayer, string trackFilter)
    {
        for (int i = 0; i < layerMeta.Count; ++i)
        {
            var layer = layerMeta[i];

            if (!layer.layerPrefab.MeetsLayerRequirements(laneitemsIncluded, laneitemsExcluded))
                continue;

            if (filteredLayer != null)
            { 
                if (!layer.layerPath.Contains(filteredLayer))
                    continue;
            }

            foreach (var kvp in layer.trackLayerCaches)
            {
                // The track filter here is a substring match on the track path, unlike
                // FilterLayers, which asks the layer for a cache for that exact path.
                if (!string.IsNullOrEmpty(trackFilter))
                { 
                    if (!kvp.Value.trackPrefabPath.Contains(trackFilter))
                        continue;
                }

                if (!kvp.Value.trackPrefab.MeetsTrackRequirements(trackCategoriesIncluded, trackCategoriesExcluded))
                    continue;

                string trackPath = kvp.Value.trackPrefabPath;

                LayerType existingTypes;
                if (!availableLayers.TryGetValue(trackPath, out existingTypes))
                    availableLayers.Add(trackPath, layerType);
                else
                    availableLayers[trackPath] = existingTypes | layerType;
            }
        }
    }

    /// <summary>
    /// Returns the summed approxLength of the items it pushed and adds their count to
    /// totalAvailable; early exits return 0. A dependentLength or dependentCount of -1 means no
    /// limit. Both limits are checked before each push, so the last item can overshoot the length:
    /// with a limit of 100 and tracks 40 long, the result is 120. Items go to the back of the
    /// queue, and the later layer pass relies on them being its last entries.
    /// </summary>
    public float EnqueueTracks(ref CyclicQueue<TrackQueueItem> queue,
                               ref int totalAvailable,
                               BrivaRo.Random.IFenleZo random,
                               TrackBuilder trackBuilder,
                               ResourceMan.Context themeContext,
                               float dependentLength = -1,
                               int dependentCount = -1, 
                               TrackCategory trackCategoriesIncluded = TrackCategory.None,
                               TrackCategory trackCategoriesExcluded = TrackCategory.None,
                               LayerType enqueueLayerTypes = 0,
                               LayerCategory queueLayerLaneitemsIncluded = LayerCategory.None,
                               LayerCategory queueLayerLaneitemsExcluded = LayerCategory.None,
                               LayerCategory basemeshLayerLaneitemsIncluded = LayerCategory.None,
                               LayerCategory basemeshLayerLaneitemsExcluded = LayerCategory.None,
                               LayerCategory boostLayerLaneitemsIncluded = LayerCategory.None,
                               LayerCategory boostLayerLaneitemsExcluded = LayerCategory.None,
                               LayerCategory decorationLayerLaneitemsIncluded = LayerCategory.None,
                               LayerCategory decorationLayerLaneitemsExcluded = LayerCategory.None,
                               string queueLayerFilter = null,
                               string trackFilter = null,
                               string basemeshPath = null,
                               object userData = null,
                               ErrorReport errorReport = ErrorReport.Any)
    {
        // Set first so inUse covers the whole call; each return below clears it again.
        SetInUse(true);

        // Stops before touching any buffer when the theme's matrices are not loaded.
        if (!trackBuilder.themedLayerMatrices.AreMatricesLoadedForContext(themeContext))
        {
            LogError($"Pipeline's LayerMatrix context {themeContext} is not loaded correctly. Check logs to see if matrices failed to load and PopulateMatrixOutput was completed correctly.");
            SetInUse(false);
            return 0;
        }

        // Cleared per call because PopulateAvailableLayers only adds to them.
        _availableLaneitemMetas.Clear();
        _availableBaseMeshMetas.Clear();

        // Only the laneitems and base-mesh matrices feed the availability maps; the boost and
        // decoration matrices are used in the per-track layer pass.
        var laneitemsMatrix     = trackBuilder.themedLayerMatrices.GetMatrixWithContext(themeContext, ThemedLayerMatrices.MatrixLayer.Laneitems);
        var boostMatrix         = trackBuilder.themedLayerMatrices.GetMatrixWithContext(themeContext, ThemedLayerMatrices.MatrixLayer.Boost);
        var basemeshMatrix      = trackBuilder.themedLayerMatrices.GetMatrixWithContext(themeContext, ThemedLayerMatrices.MatrixLayer.BaseMeshes);
        var decorationMatrix    = trackBuilder.themedLayerMatrices.GetMatrixWithContext(themeContext, ThemedLayerMatrices.MatrixLayer.Decorations);

        if (laneitemsMatrix == null)    LogError("Laneitems matrix not loaded for context " + themeContext);
        if (boostMatrix == null)        LogError("Boost matrix not loaded for context " + themeContext);
        if (basemeshMatrix == null)     LogError("Basemesh matrix not loaded for context " + themeContext);
        if (decorationMatrix == null)   LogError("Decoration matrix not loaded for context " + themeContext);

        PopulateAvailableLayers(ref _availableLaneitemMetas, laneitemsMatrix.layerMetas, LayerType.LaneItems, queueLayerLaneitemsIncluded, queueLayerLaneitemsExcluded, trackCategoriesIncluded, trackCategoriesExcluded, trackFilter, queueLayerFilter);
        PopulateAvailableLayers(ref _availableBaseMeshMetas, basemeshMatrix.layerMetas, LayerType.BaseMeshes, basemeshLayerLaneitemsIncluded, basemeshLayerLaneitemsExcluded, trackCategoriesIncluded, trackCategoriesExcluded, basemeshPath, queueLayerFilter);
        
        // Combines the two per-matrix maps, with enqueueLayerTypes deciding the key set. LaneItems
        // alone keeps the lane-item paths, BaseMeshes alone keeps the base-mesh paths, both keep
        // only the paths present in both maps, and 0 keeps their union. Each kept path carries the
        // bits of the maps it appeared in.
        _availableLaneitems.Clear();

        foreach (var layer in _availableLaneitemMetas)
        {
            // When base meshes are required, a lane-item track with no base-mesh entry is dropped.
            if ((enqueueLayerTypes & LayerType.BaseMeshes) != 0)
            {
                if (!_availableBaseMeshMetas.ContainsKey(layer.Key))
                    continue;
            }

            if (!_availableLaneitems.ContainsKey(layer.Key))
            {
                _availableLaneitems.Add(layer.Key, LayerType.LaneItems);
            }
            else
            {
                _availableLaneitems[layer.Key] = _availableLaneitems[layer.Key] | LayerType.LaneItems;
            }
        }

        foreach (var layer in _availableBaseMeshMetas)
        {
            // The matching check: when lane items are requested, a base-mesh path also needs a
            // lane-item entry.
            if ((enqueueLayerTypes & LayerType.LaneItems) != 0)
            {
                if (!_availableLaneitemMetas.ContainsKey(layer.Key))
                    continue;
            }

            if (!_availableLaneitems.ContainsKey(layer.Key))
            {
                _availableLaneitems.Add(layer.Key, LayerType.BaseMeshes);
            }
            else
            {
                _availableLaneitems[layer.Key] = _availableLaneitems[layer.Key] | LayerType.BaseMeshes;
            }
        }

        // No track passed the combined filters; nothing is pushed, totalAvailable is untouched,
        // and the query is logged when NoTracksAvailable is requested.
        if (_availableLaneitems.Count == 0)
        {
            if ((errorReport & ErrorReport.NoTracksAvailable) != 0)
            {
                StringBuilder builder = new StringBuilder(1 * 1024);

                builder.AppendLine("<b>No tracks available for enqueueing, given current query settings:</b>");
                builder.Append("Context: ");                                      builder.Append(themeContext);
                builder.Append(" / Include trackCategories: ");                   builder.Append(trackCategoriesIncluded);
                builder.Append(" / Exclude trackCategories: ");                   builder.Append(trackCategoriesExcluded);  builder.AppendLine();
                builder.Append("enqueueLayerTypes: ");                            builder.Append(enqueueLayerTypes);        builder.AppendLine();

                builder.Append("<i>queue layer</i> include category: ");          builder.Append(queueLayerLaneitemsIncluded);
                builder.Append(" / <i>queue layer</i> exclude category: ");       builder.Append(queueLayerLaneitemsExcluded);
                builder.Append(" / <i>base mesh layer</i> include category: ");   builder.Append(basemeshLayerLaneitemsIncluded);
                builder.Append(" / <i>base mesh layer</i> exclude category: ");   builder.Append(basemeshLayerLaneitemsExcluded);
                builder.Append(" / <i>boost layer</i> include category: ");       builder.Append(boostLayerLaneitemsIncluded);
                builder.Append(" / <i>boost layer</i> exclude category: ");       builder.Append(boostLayerLaneitemsExcluded); builder.AppendLine();

                builder.Append("trackFilter: ");            builder.Append(trackFilter);
                builder.Append(" / basemeshPath: ");        builder.Append(basemeshPath);
                builder.Append(" / queueLayerFilter: ");    builder.Append(queueLayerFilter);

                LogError(builder.ToString());
            }

            SetInUse(false);
            return 0;
        }

        // Counts the items pushed by this call; the layer pass below uses it to find them at the
        // end of the queue.
        int createTrackPrefabCount = 0;

        float resultingTrackLength = 0;

        // With LaneItems requested, each pushed item pairs a lane-item layer with one of that
        // layer's tracks; otherwise tracks are drawn directly from the available map.
        if ((enqueueLayerTypes & LayerType.LaneItems) != 0)
        {
            // _availableLaneitems is passed as the availability map, so a layer passes only if one
            // of its track caches sits on a kept track path whose types overlap enqueueLayerTypes.
            FilterLayers(ref _validLayerPrefabsBuffer, ref _validLayerPrefabsFailures, laneitemsMatrix.layerMetas, themeContext, queueLayerLaneitemsIncluded, queueLayerLaneitemsExcluded, trackCategoriesIncluded, trackCategoriesExcluded, enqueueLayerTypes, _availableLaneitems, null, trackFilter, (logReportingLevel & LogReporting.DetailedLayerRejections) != 0);

            // No layer passed; the report appends the passed and failed listing from the failures
            // just recorded for the laneitems matrix.
            if (_validLayerPrefabsBuffer.Count == 0)
            {
                if ((errorReport & ErrorReport.NoLaneItemsAvailable) != 0)
                {
                    StringBuilder rejectionInfo = new StringBuilder(1 * 1024);

                    {
                        rejectionInfo.Append("Context: " + themeContext);
                        rejectionInfo.Append(" / dependentLength: " + dependentLength);
                        rejectionInfo.Append(" / dependentCount: " + dependentCount);
                        rejectionInfo.Append('\n');

                        rejectionInfo.Append(" / Include trackCategories: " + trackCategoriesIncluded);
                        rejectionInfo.Append(" / Exclude trackCategories: " + trackCategoriesExcluded);
                        rejectionInfo.Append('\n');
                        rejectionInfo.Append("enqueueLayerTypes: " + enqueueLayerTypes);
                        rejectionInfo.Append('\n');
                
                        rejectionInfo.Append("<i>queue layer</i> include category: " + queueLayerLaneitemsIncluded);
                        rejectionInfo.Append(" / <i>queue layer</i> exclude category: " + queueLayerLaneitemsExcluded);
                        rejectionInfo.Append(" / <i>base mesh layer</i> include category: " + basemeshLayerLaneitemsIncluded);
                        rejectionInfo.Append(" / <i>base mesh layer</i> exclude category: " + basemeshLayerLaneitemsExcluded);
                        rejectionInfo.Append(" / <i>boost layer</i> include category: " + boostLayerLaneitemsIncluded);
                        rejectionInfo.Append(" / <i>boost layer</i> exclude category: " + boostLayerLaneitemsExcluded);
                        rejectionInfo.Append(" / <i>decoration layer</i> include category: " + decorationLayerLaneitemsIncluded);
                        rejectionInfo.Append(" / <i>decoration layer</i> exclude category: " + decorationLayerLaneitemsExcluded);
                        rejectionInfo.Append('\n');

                        rejectionInfo.Append("trackFilter: " + trackFilter);
                        rejectionInfo.Append(" / basemeshPath: " + basemeshPath);
                        rejectionInfo.Append('\n');

                        rejectionInfo.Append('\n');

                        CreateLayerRejectionInfo(ref rejectionInfo, laneitemsMatrix.layerMetas, _validLayerPrefabsFailures);
                    }

                    LogError(string.Format("<b>No valid layer prefab was found, given current queue settings.</b>\n{0}", rejectionInfo));
                }

                SetInUse(false);
                return 0;
            }

            // Success-path log: the same query dump plus the passed/failed listing of the
            // lane-item metas.
            if ((logReportingLevel & LogReporting.AvailableLaneitems) != 0)
            { 
                StringBuilder availableLaneitemsBuilder = new StringBuilder(1 * 1024);
                availableLaneitemsBuilder.AppendLine("Available laneitems: " + _validLayerPrefabsBuffer.Count + " found");
                availableLaneitemsBuilder.AppendLine("<b>Queue Filter Settings:</b>");
                availableLaneitemsBuilder.Append("Context: " + themeContext);
                availableLaneitemsBuilder.Append(" / dependentLength: " + dependentLength);
                availableLaneitemsBuilder.Append(" / dependentCount: " + dependentCount);
                availableLaneitemsBuilder.Append('\n');

                availableLaneitemsBuilder.Append(" / Include trackCategories: " + trackCategoriesIncluded);
                availableLaneitemsBuilder.Append(" / Exclude trackCategories: " + trackCategoriesExcluded);
                availableLaneitemsBuilder.Append('\n');
                availableLaneitemsBuilder.Append("enqueueLayerTypes: " + enqueueLayerTypes);
                availableLaneitemsBuilder.Append('\n');
            
                availableLaneitemsBuilder.Append("<i>queue layer</i> include category: " + queueLayerLaneitemsIncluded);
                availableLaneitemsBuilder.Append(" / <i>queue layer</i> exclude category: " + queueLayerLaneitemsExcluded);
                availableLaneitemsBuilder.Append(" / <i>base mesh layer</i> include category: " + basemeshLayerLaneitemsIncluded);
                availableLaneitemsBuilder.Append(" / <i>base mesh layer</i> exclude category: " + basemeshLayerLaneitemsExcluded);
                availableLaneitemsBuilder.Append(" / <i>boost layer</i> include category: " + boostLayerLaneitemsIncluded);
                availableLaneitemsBuilder.Append(" / <i>boost layer</i> exclude category: " + boostLayerLaneitemsExcluded);
                availableLaneitemsBuilder.Append(" / <i>decoration layer</i> include category: " + decorationLayerLaneitemsIncluded);
                availableLaneitemsBuilder.Append(" / <i>decoration layer</i> exclude category: " + decorationLayerLaneitemsExcluded);
                availableLaneitemsBuilder.Append('\n');

                availableLaneitemsBuilder.Append("trackFilter: " + trackFilter);
                availableLaneitemsBuilder.Append(" / basemeshPath: " + basemeshPath);

                CreateLayerRejectionInfo(ref availableLaneitemsBuilder, laneitemsMatrix.layerMetas, _validLayerPrefabsFailures);
                Debug.Log(availableLaneitemsBuilder.ToString());
            }

            // Shuffled once per call, so every pass through the list follows the same random
            // order.
            BrivaRo.Random.FenleZoUtils.Shuffle(random, _validLayerPrefabsBuffer);

            // go through until we've hit our limits.
            int iterationTotal = 0;
            // i starts at -1 so that the first ++i selects index 0; j counts pushed items against
            // the dependentCount limit.
            for (int i = -1, j = 0; (true); )
            {
                if (dependentLength != -1f && resultingTrackLength >= dependentLength)
                    break;

                if (dependentCount != -1 && j >= dependentCount)
                    break;

                // Caps the loop. iterationTotal is tested before it is incremented, so the loop
                // breaks on the 1002nd pass and at most 1001 items are pushed; this also bounds a
                // call where both limits are -1.
                if (iterationTotal++ > 1000)
                {
                    LogError("Enqueueing while loop iterated more than 1000 times without making it out. Did a track prefab get accidentally deleted? Failure occurred at track " + iterationTotal); 
                    break;
                }

                // Wraps to the start once every valid layer has been used, so layers repeat in the
                // same shuffled order. For example, 3 layers and dependentCount 7 give indices
                // 0,1,2,0,1,2,0, and the repeat message is logged twice.
                if (++i >= _validLayerPrefabsBuffer.Count)
                {
                    i = 0;

                    if ((errorReport & ErrorReport.LaneItemsRepeated) != 0)
                    {
                        StringBuilder repeatedLayerInfo = new StringBuilder(1 * 1024);
                        {
                            repeatedLayerInfo.Append("Repeating all track layers. dependentLength: " + dependentLength + " / dependentCount: " + dependentCount + " / Available layers: " + _validLayerPrefabsBuffer.Count + "\n");
                            repeatedLayerInfo.Append("Context: " + themeContext);
                            repeatedLayerInfo.Append(" / dependentLength: " + dependentLength);
                            repeatedLayerInfo.Append(" / dependentCount: " + dependentCount);
                            repeatedLayerInfo.Append('\n');

                            repeatedLayerInfo.Append(" / Include trackCategories: " + trackCategoriesIncluded);
                            repeatedLayerInfo.Append(" / Exclude trackCategories: " + trackCategoriesExcluded);
                            repeatedLayerInfo.Append('\n');
                            repeatedLayerInfo.Append("enqueueLayerTypes: " + enqueueLayerTypes);
                            repeatedLayerInfo.Append('\n');
                                            
                            repeatedLayerInfo.Append("<i>queue layer</i> include category: " + queueLayerLaneitemsIncluded);
                            repeatedLayerInfo.Append(" / <i>queue layer</i> exclude category: " + queueLayerLaneitemsExcluded);
                            repeatedLayerInfo.Append(" / <i>base mesh layer</i> include category: " + basemeshLayerLaneitemsIncluded);
                            repeatedLayerInfo.Append(" / <i>base mesh layer</i> exclude category: " + basemeshLayerLaneitemsExcluded);
                            repeatedLayerInfo.Append(" / <i>boost layer</i> include category: " + boostLayerLaneitemsIncluded);
                            repeatedLayerInfo.Append(" / <i>boost layer</i> exclude category: " + boostLayerLaneitemsExcluded);
                            repeatedLayerInfo.Append('\n');

                            repeatedLayerInfo.Append("trackFilter: " + trackFilter);
                            repeatedLayerInfo.Append(" / basemeshPath: " + basemeshPath);
                            repeatedLayerInfo.Append('\n');

                            repeatedLayerInfo.Append('\n');

                            CreateLayerRejectionInfo(ref repeatedLayerInfo, laneitemsMatrix.layerMetas, _validLayerPrefabsFailures);
                        }

                        LogError(repeatedLayerInfo.ToString());
                    }
                }

                var trackLayerMeta = _validLayerPrefabsBuffer[i];

                TrackLayerCache trackLayerCache = null;
                
                // Collects the layer's track caches whose key is an available track path; one of
                // them is chosen at random below.
                _trackPrefabMetaBuffer.Clear();

                foreach (var kvp in trackLayerMeta.trackLayerCaches)
                {
                    if (_availableLaneitems.ContainsKey(kvp.Key))
                        _trackPrefabMetaBuffer.Add(kvp.Value);
                }

                if (_trackPrefabMetaBuffer.Count > 0)
                {
                    // The random value modulo the candidate count picks the cache; with 3
                    // candidates, a draw of 10 picks index 1.
                    int quedTrack = random.NextInt() % _trackPrefabMetaBuffer.Count;
                    trackLayerCache = _trackPrefabMetaBuffer[quedTrack];

                    // approxLength comes from the chosen cache, and resultingTrackLength adds the
                    // same value further down.
                    TrackQueueItem queuedTrackPrefab = new TrackQueueItem();
                    createTrackPrefabCount++;

                    var validLayerPrefab    = _validLayerPrefabsBuffer[i];
                    queuedTrackPrefab.laneitem  = validLayerPrefab.layerPath;
                    queuedTrackPrefab.trackPrefabPath    = trackLayerCache.trackPrefabPath;
                    queuedTrackPrefab.themeContext = themeContext;
                    queuedTrackPrefab.approxLength = trackLayerCache.trackLength;
                    queuedTrackPrefab.userData = userData;

                    queue.PushBack(queuedTrackPrefab);
                }
                else
                    throw new Exception("Failure finding track cache for layerprefab");

                if (trackLayerCache != null)
                    resultingTrackLength += trackLayerCache.trackLength;

                j++;
            }
        }
        else
        {
            // Path without lane items: items are drawn uniformly from _availableLaneitems and
            // carry no laneitem field. With both limits -1 the iteration cap is the only exit.
            for (int i = 0; (true) ; i++)
            {
                // Same limit checks as the lane-item path, tested before each push, so the length
                // can overshoot by one track.
                if (dependentLength != -1f && resultingTrackLength >= dependentLength)
                    break;

                if (dependentCount != -1 && i >= dependentCount)
                    break;

                // Tested on i before the push, so i runs from 0 to 1000 and at most 1001 items are
                // pushed.
                if (i > 1000)
                {
                    LogError("Enqueueing while loop iterated more than 1000 times without making it out. Failure occurred at track " + i);
                    break;
                }

                // Picks the n-th entry of the dictionary by walking its enumerator. MoveNext runs
                // before the count test, so with count 4 and a draw of 10, n is 2, MoveNext runs
                // three times, and Current is the third entry.
                int randomTrackIndex = random.NextInt() % _availableLaneitems.Count;

                Dictionary<string, LayerType>.Enumerator iterator = _availableLaneitems.GetEnumerator();

                while (iterator.MoveNext() && randomTrackIndex > 0)
                    randomTrackIndex--;

                string trackPrefab = iterator.Current.Key;
                TrackNodePool trackPool;

                // The track's length comes from the builder's node pool for that path, not from a
                // layer cache.
                trackBuilder.TryGetPool(trackPrefab, out trackPool);

                resultingTrackLength += trackPool.approxTrackLength;

                TrackQueueItem queuedTrackPrefab = new TrackQueueItem();

                createTrackPrefabCount++;

                queuedTrackPrefab.themeContext = themeContext;
                queuedTrackPrefab.trackPrefabPath = trackPrefab;
                queuedTrackPrefab.approxLength = trackPool.approxTrackLength;
                queuedTrackPrefab.userData = userData;

                queue.PushBack(queuedTrackPrefab);
            }
        }

        // Used as a set of track paths whose layers were already assigned in this pass; the values
        // are always 0.
        _availableBaseMeshes.Clear();

        // Visits each new item but handles each distinct track path once: the first item with a
        // given path assigns layers to every new item sharing it.
        for (int i = 0; i < createTrackPrefabCount; ++i)
        {
            // The new items are the last createTrackPrefabCount queue entries; with a count of 10
            // after pushing 4, this covers indices 6 to 9.
            int curr = queue.count - createTrackPrefabCount + i;
            string trackPath = queue[curr].trackPrefabPath;

            if (_availableBaseMeshes.ContainsKey(trackPath))
                continue;

            // Base meshes are filtered per track path, kept only when the layer has a cache for
            // that track and its path contains basemeshPath; the availability map is null, so that
            // check is skipped.
            FilterLayers(ref _validLayerPrefabsBuffer, ref _validLayerPrefabsFailures, basemeshMatrix.layerMetas, themeContext, basemeshLayerLaneitemsIncluded, basemeshLayerLaneitemsExcluded, trackCategoriesIncluded, trackCategoriesExcluded, enqueueLayerTypes, null, trackPath, basemeshPath, (logReportingLevel & LogReporting.DetailedLayerRejections) != 0);
            BrivaRo.Random.FenleZoUtils.Shuffle(random, _validLayerPrefabsBuffer);

            int nextValidLayerPrefab = 0;

            if (_validLayerPrefabsBuffer.Count > 0)
            {
                // Hands the shuffled base meshes round-robin to every new item on this track: 2
                // meshes for 5 items give A, B, A, B, A.
                for (int j = 0; j < createTrackPrefabCount; ++j)
                {
                    int index                           = queue.count - createTrackPrefabCount + j;
                    TrackQueueItem queuedTrackPrefab    = queue[index];

                    if (queuedTrackPrefab.trackPrefabPath == trackPath)
                    {
                        var validLayerPrefab        = _validLayerPrefabsBuffer[nextValidLayerPrefab];
                        queuedTrackPrefab.baseMesh  = validLayerPrefab.layerPath;

                        nextValidLayerPrefab++;

                        if (nextValidLayerPrefab >= _validLayerPrefabsBuffer.Count)
                            nextValidLayerPrefab = 0;
                    }
                }
            }
            else if ((enqueueLayerTypes & LayerType.BaseMeshes) == LayerType.BaseMeshes)
            {
                StringBuilder rejectionInfo = new StringBuilder(1 * 1024);

                {
                    rejectionInfo.Append("Enqueue Layer Types Requires: " + LayerType.BaseMeshes + ", but no base meshes were qualified for this track.\n\n");
                    rejectionInfo.Append("Context: " + themeContext);
                    rejectionInfo.Append(" / dependentLength: " + dependentLength);
                    rejectionInfo.Append(" / dependentCount: " + dependentCount);
                    rejectionInfo.Append('\n');

                    rejectionInfo.Append(" / Include trackCategories: " + trackCategoriesIncluded);
                    rejectionInfo.Append(" / Exclude trackCategories: " + trackCategoriesExcluded);
                    rejectionInfo.Append('\n');
                    rejectionInfo.Append("enqueueLayerTypes: " + enqueueLayerTypes);
                    rejectionInfo.Append('\n');
                                    
                    rejectionInfo.Append("<i>queue layer</i> include category: " + queueLayerLaneitemsIncluded);
                    rejectionInfo.Append(" / <i>queue layer</i> exclude category: " + queueLayerLaneitemsExcluded);
                    rejectionInfo.Append(" / <i>base mesh layer</i> include category: " + basemeshLayerLaneitemsIncluded);
                    rejectionInfo.Append(" / <i>base mesh layer</i> exclude category: " + basemeshLayerLaneitemsExcluded);
                    rejectionInfo.Append(" / <i>boost layer</i> include category: " + boostLayerLaneitemsIncluded);
                    rejectionInfo.Append(" / <i>boost layer</i> exclude category: " + boostLayerLaneitemsExcluded);
                    rejectionInfo.Append(" / <i>decoration layer</i> include category: " + decorationLayerLaneitemsIncluded);
                    rejectionInfo.Append(" / <i>decoration layer</i> exclude category: " + decorationLayerLaneitemsExcluded);
                    rejectionInfo.Append('\n');
                    
                    rejectionInfo.Append("trackFilter: " + trackFilter);
                    rejectionInfo.Append(" / trackPath: " + trackPath);
                    rejectionInfo.Append('\n');
        
                    rejectionInfo.Append('\n');

                    CreateLayerRejectionInfo(ref rejectionInfo, basemeshMatrix.layerMetas, _validLayerPrefabsFailures);
                }

                LogError(rejectionInfo.ToString());
                SetInUse(false);
                return 0;
            }

            // The decoration matrix is filtered with the decoration category arguments. The boost
            // matrix below is filtered with the boost category arguments. Each result goes
            // into the field named for its matrix.
            FilterLayers(ref _validLayerPrefabsBuffer, ref _validLayerPrefabsFailures, decorationMatrix.layerMetas, themeContext, decorationLayerLaneitemsIncluded, decorationLayerLaneitemsExcluded, trackCategoriesIncluded, trackCategoriesExcluded, enqueueLayerTypes, null, trackPath, null, (logReportingLevel & LogReporting.DetailedLayerRejections) != 0);
            // Each matrix gets its own shuffle, so the decoration and boost orders are independent
            // of the base-mesh order.
            BrivaRo.Random.FenleZoUtils.Shuffle(random, _validLayerPrefabsBuffer);

            nextValidLayerPrefab = 0;

            // Same round-robin as for base meshes; if no decoration passes, items on this track
            // get none and the call continues.
            if (_validLayerPrefabsBuffer.Count > 0)
            {
                for (int j = 0; j < createTrackPrefabCount; ++j)
                {
                    int index                           = queue.count - createTrackPrefabCount + j;
                    TrackQueueItem queuedTrackPrefab    = queue[index];

                    if (queuedTrackPrefab.trackPrefabPath == trackPath)
                    {
                        var validLayerPrefab        = _validLayerPrefabsBuffer[nextValidLayerPrefab];
                        queuedTrackPrefab.decoration = validLayerPrefab.layerPath;
                        
                        nextValidLayerPrefab++;

                        if (nextValidLayerPrefab >= _validLayerPrefabsBuffer.Count)
                            nextValidLayerPrefab = 0;
                    }
                }
            }

            FilterLayers(ref _validLayerPrefabsBuffer, ref _validLayerPrefabsFailures, boostMatrix.layerMetas, themeContext, boostLayerLaneitemsIncluded, boostLayerLaneitemsExcluded, trackCategoriesIncluded, trackCategoriesExcluded, enqueueLayerTypes, null, trackPath, null, (logReportingLevel & LogReporting.DetailedLayerRejections) != 0);
            BrivaRo.Random.FenleZoUtils.Shuffle(random, _validLayerPrefabsBuffer);

            nextValidLayerPrefab = 0;

            // As with decorations, an empty boost list leaves the items without a boost layer and
            // logs nothing.
            if (_validLayerPrefabsBuffer.Count > 0)
            {
                for (int j = 0; j < createTrackPrefabCount; ++j)
                {
                    int index                           = queue.count - createTrackPrefabCount + j;
                    TrackQueueItem queuedTrackPrefab    = queue[index];

                    if (queuedTrackPrefab.trackPrefabPath == trackPath)
                    {
                        var validLayerPrefab        = _validLayerPrefabsBuffer[nextValidLayerPrefab];
                        queuedTrackPrefab.boostLayer = validLayerPrefab.layerPath;

                        nextValidLayerPrefab++;

                        if (nextValidLayerPrefab >= _validLayerPrefabsBuffer.Count)
                            nextValidLayerPrefab = 0;
                    }
                }
            }

            // Marks the path as handled so later items with the same path are skipped by the check
            // above.
            _availableBaseMeshes.Add(trackPath, 0);
        }

        SetInUse(false);

        // Only the items pushed by this call are added.
        totalAvailable = totalAvailable + createTrackPrefabCount;

        return resultingTrackLength;
    }

    /// <summary>
    /// Static logging helper shared by every report path; context is passed on through Unity's bool
    /// conversion of the object, which is false for null.
    /// </summary>
    public static void LogError(string message, UnityEngine.Object context = null)
    {
        MoonBug.LogError(message, (bool)context);
    }

    /// <summary>
    /// Private bit flags recorded per meta by FilterLayers; a meta passes only when no bit is set,
    /// and the combined value prints as flag names in rejection listings.
    /// </summary>
    [System.Flags] private enum LayerFailure
    {
        LayerCategoryRequirementsNotMet = (1 << 0),
        LayerCategoryExcluded           = (1 << 1),
        NoCacheForSpecifiedTrackPath    = (1 << 4),
        LayerPathDidNotMatchSpec        = (1 << 5),
        TrackCategoryRequirementsNotMet = (1 << 6),
        TrackCategoriesExcluded         = (1 << 7),
        LayersRequiredUnavailable       = (1 << 8),
        ThemeExcluded                   = (1 << 9),
        NoRequiredTheme                 = (1 << 10),
    }

    /// <summary>
    /// Splits metas into passed and failed listings by the failure entry at the same index, then
    /// appends both listings with their counts out of the meta total. layerFailures must hold at
    /// least layerMeta.Count entries, as the last FilterLayers call over that same meta list leaves
    /// it.
    /// </summary>
    private static void CreateLayerRejectionInfo(ref StringBuilder rejectionInfo, List<TrackLayerMeta> layerMeta, List<LayerFailure> layerFailures)
    {
        StringBuilder passedList = new StringBuilder(1 * 1024);
        StringBuilder failedList = new StringBuilder(1 * 1024);

        int passedCount = 0;
        int failedCount = 0;

        for (int i = 0; i < layerMeta.Count; ++i)
        {
            StringBuilder targetBuilder;

            if (layerFailures[i] == 0)
            {
                targetBuilder = passedList;
                passedCount++;
            }
            else
            {
                targetBuilder = failedList;
                failedCount++;
            }   

            // The index prints as four digits, for example Meta 0007.
            targetBuilder.Append("Meta " + i.ToString("D4") + ": " + layerMeta[i].layerPath);

            if (layerFailures[i] != 0)
            {
                // Pads the path to 100 characters before the flags so that failure names line up;
                // a 30-character path gets 70 spaces, and a path of 100 characters or more gets
                // none.
                int stringBuildLength = 100 - layerMeta[i].layerPath.Length;

                while (stringBuildLength-- > 0)
                    targetBuilder.Append(' ');

                targetBuilder.Append(layerFailures[i]);
            }
        }

        rejectionInfo.AppendFormat("\n<b>--PASSED [{0}/{1}]--</b>\n", passedCount, layerMeta.Count);
        rejectionInfo.Append(passedList);

        rejectionInfo.AppendFormat("\n<b>--FAILED [{0}/{1}]--</b>\n", failedCount, layerMeta.Count);
        rejectionInfo.Append(failedList);
    }


    /// <summary>
    /// Shared by every FilterLayers call in EnqueueTracks; each call clears and refills both, so
    /// they always describe the most recent filter, with failures parallel to that filter's metas.
    /// </summary>
    List<TrackLayerMeta> _validLayerPrefabsBuffer;
    List<LayerFailure> _validLayerPrefabsFailures;
    

    /// <summary>
    /// Maps each track path this call may enqueue to its layer types, built from the two per-matrix
    /// maps below.
    /// </summary>
    Dictionary<string, LayerType> _availableLaneitems;
    /// <summary>
    /// Per-matrix availability: the track path to the types that PopulateAvailableLayers added from
    /// the laneitems or base-mesh matrix.
    /// </summary>
    Dictionary<string, LayerType> _availableLaneitemMetas;
    Dictionary<string, LayerType> _availableBaseMeshMetas;
    /// <summary>
    /// Track paths already given base-mesh, decoration and boost layers in the current call.
    /// </summary>
    Dictionary<string, int> _availableBaseMeshes;

    LogReporting _logReporting;

    /// <summary>
    /// Candidate caches for the current lane-item layer, cleared before each pick.
    /// </summary>
    List<TrackLayerCache>_trackPrefabMetaBuffer;
    private bool _inUse;
}
