/*
 * Serves game assets for one database of separated resources, through a component on its own
 * GameObject. CreateAndInitialise loads the database from Resources, and Initialise indexes its
 * resource files by path and sets up the mesh and animation combiners. LoadAssetsFromBundle then
 * pulls every listed bundled asset into a path-keyed cache over several frames. Load and LoadAsync
 * answer requests from that cache or from a project resource adapter rooted at the database name,
 * instantiating GameObjects once into a hidden root and passing each result through the combiners.
 * UnloadBundleAssets destroys the instances and unloads the cached assets, and OnDestroy runs it
 * to completion.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BrivaRo.LorraNor;
using BrivaRo.LorraNor.Modules.AssetSeparatorModule;
using BrivaRo.LorraNor.Modules.AssetSeparatorModule.Combiners;
using BrivaRo.TalnoDex;
using UnityEngine;
using Object = UnityEngine.Object;

namespace BrivaRo.LorraNor.Modules.AssetSeparatorModule
{
    /// <summary>
    /// Must be initialised before any lookup, since every lookup reads the dictionaries that
    /// Initialise creates.
    /// </summary>
    public class DatabasePlayerView : MonoBehaviour, IResourceAdapter
    {
        /// <summary>
        /// Unloaded is set by Initialise and after unloading; Loading is set only once the bundle
        /// index has been read; Loaded is set when every load job has finished; Unloading is set
        /// while instances and cached assets are being released.
        /// </summary>
        public enum eBundleAssetState
        {
            Unloaded,
            Loading,
            Loaded,
            Unloading,
        }
    
        private string m_AssetBundleFullName;

        public const string kBundleIndexName = "AssetSeparatorBundleIndex.txt";

        /// <summary>
        /// Only its file name without extension is used, as the last segment of the Resources path
        /// in CreateAndInitialise.
        /// </summary>
        public const string kAssetSeparatorDatabaseName = "AssetSeparatorDatabase.asset";
        
        private AssetSeparatorDatabase m_Database;
        
        /// <summary>
        /// Maps a resource path to its file entry from the database; a path missing here is sent
        /// straight to the project adapter.
        /// </summary>
        private Dictionary<string, ResourceFile> m_ResourceFileDict;
        
        /// <summary>
        /// Run in array order by Combine on every asset handed out by Load or LoadAsync.
        /// </summary>
        private ICombiner[] m_Combiners;

        /// <summary>
        /// Filled by LoadAssetsFromBundle and keyed by resource path; a key may hold a null asset
        /// when a bundle load returned nothing.
        /// </summary>
        private Dictionary<string, Object> m_LoadedAssets;

        /// <summary>
        /// True until Initialise has built the resource dictionary, or whenever that dictionary is
        /// null.
        /// </summary>
        public bool HasContextBeenLost
        {
            get { return m_ResourceFileDict == null; }
        }

        /// <summary>
        /// Hold our prefabs here as game objects all deactivated.
        /// </summary>
        private Transform m_PrefabRoot;
        /// <summary>
        /// One instance per GameObject resource path; Load and LoadAsync hand back this same
        /// instance every time rather than a fresh copy.
        /// </summary>
        private Dictionary<string, GameObject> m_PrefabInstances;

        public eBundleAssetState BundleAssetState { get; private set; }

        /// <summary>
        /// Created in Initialise with the database name as root; used for every file that is not
        /// served from the bundle cache.
        /// </summary>
        private IResourceAdapter m_ProjectResourcesAdapter;

        /// <summary>
        /// Pairs an index entry with its request once started; Request is null while the job waits
        /// in the pending list.
        /// </summary>
        private class LoadJob
        {
            public BundleIndex.AssetEntry AssetEntry;
            public IResourceAdapterRequest Request;
        }

        private bool m_DebugLogging;
        
        /// <param name="lDatabaseName">Directories for an asset bundle are named based on current!platform; this is the name of the directory without the platform.</param>
        /// <returns>Null on error. Otherwise a Database monobehaviour wrapper around AssetSeparator browser to fetch game assets.</returns>
        public static DatabasePlayerView CreateAndInitialise(string lDatabaseName, bool lDebugLogging)
        {
            // Example: database name "Level1" gives the Resources path
            // "Level1/AssetSeparatorDatabase".
            string lPath = lDatabaseName + "/" + Path.GetFileNameWithoutExtension(DatabasePlayerView.kAssetSeparatorDatabaseName);
            // A missing asset gives null and the method returns null without creating a
            // GameObject; an asset of another type makes the explicit cast throw.
            AssetSeparatorDatabase lDatabase = (AssetSeparatorDatabase)Resources.Load(lPath);
            if (lDatabase == null)
            {
                Debug.LogError("No database at path: " + lPath);
                return null;
            }

            DatabasePlayerView lDatabasePlayerView = new GameObject("Database: " + lDatabaseName)
                .AddComponent<DatabasePlayerView>();
            lDatabasePlayerView.Initialise(lDatabaseName, lDatabase, lDebugLogging);
            
            return lDatabasePlayerView;
        }

        /// <summary>
        /// Destroy is deferred to the end of the frame and is only allowed in play mode, so
        /// edit-mode calls use DestroyImmediate.
        /// </summary>
        private static void DestroyEditorSafe(Object lObject)
        {
            if (Application.isPlaying)
            {
                Destroy(lObject);
            }
            else
            {
                DestroyImmediate(lObject);
            }
        }

        /// <param name="lAssetBundleFullName">Directories for an asset bundle are named based on current!platform; this is the name of the directory without the platform.</param>
        public void Initialise(string lAssetBundleFullName, AssetSeparatorDatabase lDatabase, bool lDebugLogging)
        {
            m_AssetBundleFullName = lAssetBundleFullName;
            m_Database = lDatabase;

            m_ProjectResourcesAdapter = new ResourceAdapterCustomRoot(m_AssetBundleFullName);
            this.BundleAssetState = eBundleAssetState.Unloaded;
            m_DebugLogging = lDebugLogging;

            // A duplicate resource path is logged and the first entry is kept.
            m_ResourceFileDict = new Dictionary<string, ResourceFile>(m_Database.m_ResourceFiles.Count);
            for (int q = 0; q < m_Database.m_ResourceFiles.Count; q++)
            {
                if (m_ResourceFileDict.ContainsKey(m_Database.m_ResourceFiles[q].m_ResourcePath))
                {
                    Debug.LogError("Did not expect duplicate files in FileList of AssetSepratorDatabase for bundle:" +
                                   lAssetBundleFullName);
                }
                else
                {
                    m_ResourceFileDict.Add(m_Database.m_ResourceFiles[q].m_ResourcePath, m_Database.m_ResourceFiles[q]);
                }
            }

            m_Combiners = new ICombiner[]
            {
                new MeshCombiner(m_Database.m_MeshDatabase),
                new AnimCombiner(m_Database.m_AnimDatabase),
            };

            m_LoadedAssets = new Dictionary<string, Object>();
            m_PrefabInstances = new Dictionary<string, GameObject>();
            // The root is inactive, so every prefab instance parented under it stays inactive in
            // the hierarchy even when its own active flag is set.
            m_PrefabRoot = new GameObject("PrefabInstances").transform;
            m_PrefabRoot.transform.parent = this.transform;
            m_PrefabRoot.gameObject.SetActive(false);
        }

        void OnDestroy()
        {
            // Steps the unloader to completion in one go; with lMaxItemsPerYield at 0 it never
            // pauses between items, and if a load is still running it stops after logging.
            IEnumerator lUnloader = UnloadBundleAssets();
            while (lUnloader.MoveNext())
            {
            }
        }

        /// <summary>
        /// Loading an asset bundle requires a semi-async process to enable asset bundles to be loaded somewhat
        /// smoothly over many frames. Assets are Instantiated here only when requested by Load, and only for
        /// GameObjects. Other assets like VertexData, are cached.
        /// </summary>
        public IEnumerator LoadAssetsFromBundle(string lAssetBundleFullName, int lQueue = -1, int lConcurrentAssetLoads = -1, Action<float> lOnProgress = null)
        {
            // The queue value goes to the bundle adapter; -1 for lConcurrentAssetLoads means no
            // limit on parallel requests.
            return LoadAssetsFromBundle(new AssetBundleResourceAdapter(lAssetBundleFullName, lQueue), lConcurrentAssetLoads, lOnProgress);
        }

        /// <summary>
        /// Loading an asset bundle requires a semi-async process to enable asset bundles to be loaded somewhat
        /// smoothly over many frames. Assets are Instantiated here only when requested by Load, and only for
        /// GameObjects. Other assets like VertexData, are cached.
        /// </summary>
        public IEnumerator LoadAssetsFromBundle(IResourceAdapter lBundleAdapter, int lConcurrentAssetLoads = -1, Action<float> lOnProgress = null)
        {
            if (m_DebugLogging)
            {
                Debug.Log("[AssetSeparator] Loading assets for bundle: " + m_AssetBundleFullName);
            }
            // A second load without an unload in between throws here, before anything is
            // requested.
            if (m_LoadedAssets.Count != 0)
            {
                throw new Exception(
                    "[AssetSeparator] Error Expected previous assets to be cleared in AssetSeparator database:" + m_AssetBundleFullName);
            }
            // The index is read before any asset; its map turns each database resource path into
            // the path inside the bundle.
            IResourceAdapterRequest lBundleIndexLoader = lBundleAdapter.LoadAsync(m_Database.m_BundleIndexPath, typeof(TextAsset));
            while (!lBundleIndexLoader.IsDone())
            {
                yield return null;
            }

            TextAsset lIndexFile = (TextAsset)lBundleIndexLoader.Asset;
            if (lIndexFile == null)
            {
                throw new Exception("[AssetSeparator] Expected to find BundleIndex in AssetBundle at: " + m_Database.m_BundleIndexPath);
            }
            BundleIndex lBundleIndex = JsonUtility.FromJson<BundleIndex>(lIndexFile.text);
            // The text asset is released once parsed; only the BundleIndex object is kept.
            Resources.UnloadAsset(lIndexFile); 

            BundleAssetState = eBundleAssetState.Loading;
            
            // Load assets
            int lLoadsTotal = m_Database.m_BundledAssetList.Count;
            // The total counts every listed asset, including ones missing from the index, which
            // are logged and never queued; those count as done in the progress value.
            List<LoadJob> lPending = new List<LoadJob>(lLoadsTotal);
            List<LoadJob> lActive = new List<LoadJob>(lLoadsTotal);
            for (int q = 0; q < m_Database.m_BundledAssetList.Count; q++)
            {
                string lBundleAssetPath = m_Database.m_BundledAssetList[q];
                BundleIndex.AssetEntry lBundleEntry;
                if (lBundleIndex.ResourceBundlePathMap.TryGetValue(lBundleAssetPath, out lBundleEntry))
                {
                    lPending.Add(new LoadJob()
                    {
                        AssetEntry = lBundleEntry,
                    });
                }
                else
                {
                    Debug.LogError(string.Format("[AssetSeparator] Expected resource in bundle at path: {0} ", lBundleAssetPath));
                }
            }

            // Unity gets confused if you try to async load too many assets at once and stops javascript reporting progress, etc.
            if (lConcurrentAssetLoads == -1)
            {
                // With no cap, every pending job starts on the first pass of the loop.
                lConcurrentAssetLoads = int.MaxValue;
            }

            do
            {
                while (lActive.Count < lConcurrentAssetLoads && lPending.Count > 0)
                {
                    // Jobs are taken from the end of the list, so assets are requested in reverse
                    // order of the database list.
                    LoadJob lJob = lPending[lPending.Count - 1];
                    lJob.Request = lBundleAdapter.LoadAsync(lJob.AssetEntry.m_BundlePath, typeof(Object));
                    lPending.RemoveAt(lPending.Count - 1);
                    lActive.Add(lJob);
                }

                // Walking backwards lets finished jobs be removed without skipping the next one.
                for (int q = lActive.Count - 1; q >= 0; q--)
                {
                    if (lActive[q].Request.IsDone())
                    {
                        LoadJob lJob = lActive[q];
                        lActive.RemoveAt(q);

                        // Two index entries for the same resource path abort the whole load with
                        // an exception.
                        if (m_LoadedAssets.ContainsKey(lJob.AssetEntry.m_ResourcePath))
                        {
                            throw new Exception("[AssetSeparator] Error Did not expect duplicate resource. Bundle:" +
                                           m_AssetBundleFullName + " Asset:" + lJob.AssetEntry.m_ResourcePath);
                        }

                        if (lJob.Request.Asset == null)
                        {
                            Debug.LogError(string.Format(
                                "[AssetSeparator] Did not expect null asset. AssetBundle: {0} Asset: {1}", m_AssetBundleFullName,
                                lJob.AssetEntry.m_ResourcePath));
                        }

                        // A null asset is still cached after the error, so later lookups of that
                        // path return null instead of falling back to the project adapter.
                        m_LoadedAssets.Add(lJob.AssetEntry.m_ResourcePath, lJob.Request.Asset);
                    }
                }

                if (lOnProgress != null)
                {
                    // Example: 10 listed assets with 4 pending and 2 active report (10 - 4 - 2) /
                    // 10 = 0.4; an empty list reports 1.
                    float lProgress = lLoadsTotal > 0
                        ? (float) (lLoadsTotal - lPending.Count - lActive.Count)/(float) lLoadsTotal
                        : 1f;
                    lOnProgress(lProgress);
                }

                int lFrame = Time.frameCount;
                // Yielding once per pass gives the pending requests the frame updates they need to
                // progress.
                yield return null;
                // This check runs only when debug logging is on.
                if (lFrame == Time.frameCount && m_DebugLogging) 
                {
                    Debug.LogError("[AssetSeparator] Expected yield to not return until next frame so when loading from asset bundles they can get Update calls to load. But frame has not changed, FrameCount: " + Time.frameCount);
                }
            }
            while (lPending.Count > 0 || lActive.Count > 0);

            this.BundleAssetState = eBundleAssetState.Loaded;
        }

        public IEnumerator UnloadBundleAssets(int lMaxItemsPerYield = 0)
        {
            // While a load is running, this logs and stops without touching the caches or the
            // state.
            if (BundleAssetState == eBundleAssetState.Loading)
            {
                Debug.LogError("[AssetSeparator] UnloadBundleAssets can't be done before loading task has finished");
                yield break;
            }
            this.BundleAssetState = eBundleAssetState.Unloading;
            // The counter is shared by both loops. Example: with a limit of 3, five instances and
            // four assets, it pauses after the third instance, after the first asset (2 carried
            // over plus 1) and after the fourth asset; a limit of 0 never pauses.
            int lDestroyYieldCounter = 0;
            // Destroy lots of prefabs and they'll find memory while the game carries on.
            if (m_PrefabInstances != null)
            {
                foreach (var lGameObjectPair in m_PrefabInstances)
                {
                    DatabasePlayerView.DestroyEditorSafe(lGameObjectPair.Value);
                    lDestroyYieldCounter++;
                    if (lMaxItemsPerYield > 0 && lDestroyYieldCounter >= lMaxItemsPerYield)
                    {
                        yield return null;
                        lDestroyYieldCounter = 0;
                    }
                }

                m_PrefabInstances.Clear();
            }

            // Destroy lots of non-prefabs and they'll find memory while the game carries oon.
            if (m_LoadedAssets != null)
            {
                foreach (var lLoadedAsset in m_LoadedAssets)
                {
                    // Cached bundle assets are released with Resources.UnloadAsset rather than
                    // destroyed.
                    Resources.UnloadAsset(lLoadedAsset.Value);
                    lDestroyYieldCounter++;
                    if (lMaxItemsPerYield > 0 && lDestroyYieldCounter >= lMaxItemsPerYield)
                    {
                        yield return null;
                        lDestroyYieldCounter = 0;
                    }
                }

                m_LoadedAssets.Clear();
            }

            this.BundleAssetState = eBundleAssetState.Unloaded;
        }

        /// <summary>
        /// Asynchronous loader for materials, textures, etc.
        /// </summary>
        public IResourceAdapterRequest LoadAsync(string lResourcePath, Type lType)
        {
            ResourceFile lResourceFile;
            // Unknown paths go to the project adapter; known ones get a request that serves them
            // from the instance or bundle caches first.
            if (!m_ResourceFileDict.TryGetValue(lResourcePath, out lResourceFile))
            {
                // If the user adds files after building asset bundles then all such files should be given to their
                // project resource adapter.
                if (m_DebugLogging)
                {
                    Debug.LogWarning(
                        string.Format(
                            "[AssetSeparator] Expected all files loaded to be known by the AssetSeparator database. Database: {0} File: '{1}' \n" +
                            " Do the asset bundles need rebuilding since adding files? Is the path correct? The database expects all resource paths to be strictly formatted so that there is minimal processing at run time. No leading '/' or backslashes, paths are case sensitive and shouldn't include extensions."
                            , m_AssetBundleFullName, lResourcePath));
                }
                return m_ProjectResourcesAdapter.LoadAsync(lResourcePath, lType);
            }

            // The returned request does no work until its IsDone is polled.
            return new DatabasePlayerViewRequest(this, lResourceFile, lType);
        }
    
        /// <summary>
        /// Runs its load as an iterator stepped one MoveNext per IsDone call, so it advances only
        /// while a caller polls it.
        /// </summary>
        private class DatabasePlayerViewRequest : IResourceAdapterRequest
        {
            private IResourceAdapterRequest m_WrappedRequest;
            private IEnumerator m_LoadJob;
            /// <summary>
            /// Kept so that a priority set before the wrapped request exists is applied when that
            /// request is assigned.
            /// </summary>
            private int m_Priority;

            public DatabasePlayerViewRequest(DatabasePlayerView lParent, ResourceFile lFile, Type lType)
            {
                m_LoadJob = Load(lParent, lFile, lType);
            }

            private IEnumerator Load(DatabasePlayerView lParent, ResourceFile lFile, Type lType)
            {
                if (lFile.HasFlags(ResourceFile.eFlags.IsGameObject))
                {
                    GameObject lInstance;
                    // Two requests for the same prefab started before either finishes both
                    // load it. The later one reuses the instance the first one added.
                    if (!lParent.m_PrefabInstances.TryGetValue(lFile.m_ResourcePath, out lInstance))
                    {
                        // Assigning through the property copies the stored priority onto the new
                        // request.
                        WrappedRequest = lParent.m_ProjectResourcesAdapter.LoadAsync(lFile.m_ResourcePath, typeof (GameObject));
                        while (!m_WrappedRequest.IsDone())
                        {
                            yield return null;
                        }

                        if (lParent.m_PrefabInstances.TryGetValue(lFile.m_ResourcePath, out lInstance))
                        {
                            Asset = lInstance;
                            yield break;
                        }

                        GameObject lPrefab = WrappedRequest.Asset as GameObject;
                        if (lPrefab == null)
                        {
                            throw new Exception(
                                string.Format("[AssetSeparator] Expected file at resource path as it was in database. File: {0} Database: {1}", lFile.m_ResourcePath, lParent.m_AssetBundleFullName));
                        }

                        // Disable to prevent any Awakes in the copies as they're combined with other objects.
                        bool lPrev = lPrefab.gameObject.activeSelf;
                        if (lPrev)
                        {
                            lPrefab.gameObject.SetActive(false);
                        }

                        lInstance = (GameObject) Object.Instantiate(lPrefab);
                        lInstance.name = lPrefab.name;
                        lInstance.transform.parent = lParent.m_PrefabRoot;

                        if (lPrev)
                        {
                            // Both get their original flag back; the instance still stays inactive
                            // in the hierarchy under the inactive root.
                            lInstance.SetActive(true);
                            lPrefab.gameObject.SetActive(true);
                        }

                        // Combined before it is added, so later requests only see the instance
                        // after the combiners have run on it.
                        lParent.Combine(lFile.m_ResourcePath, lInstance);

                        lParent.m_PrefabInstances.Add(lFile.m_ResourcePath, lInstance);
                    }
                    
                    Asset = lInstance;
                }
                else
                {
                    Object lAsset;
                    // A hit in the bundle cache is returned at once without waiting; the combiners
                    // still run on it each time it is handed out.
                    if (lParent.m_LoadedAssets.TryGetValue(lFile.m_ResourcePath, out lAsset))
                    {
                        lParent.Combine(lFile.m_ResourcePath, lAsset);
                        Asset = lAsset;
                    }
                    else
                    {
                        WrappedRequest = lParent.m_ProjectResourcesAdapter.LoadAsync(lFile.m_ResourcePath, lType);
                        while (!WrappedRequest.IsDone())
                        {
                            yield return null;
                        }
                        // A null result is returned as is but skips the combiners.
                        if (WrappedRequest.Asset != null)
                        {
                            lParent.Combine(lFile.m_ResourcePath, WrappedRequest.Asset);
                        }
                        
                        Asset = WrappedRequest.Asset;
                    }
                }

            }

            public Object Asset { get; private set; }
            public bool AllowSceneActivation { get; set; }

            /// <summary>
            /// Each call advances the load by one step; once finished, the iterator is dropped and
            /// every later call returns true at once.
            /// </summary>
            public bool IsDone()
            {
                if (m_LoadJob == null)
                {
                    return true;
                }

                if (!m_LoadJob.MoveNext())
                {
                    m_LoadJob = null;
                    return true;
                }

                return false;
            }

            /// <summary>
            /// Setting the priority forwards it to the wrapped request if one exists.
            /// </summary>
            public int Priority
            {
                get { return m_Priority; }
                set
                {
                    m_Priority = value;
                    if (m_WrappedRequest != null)
                    {
                        m_WrappedRequest.Priority = m_Priority;
                    }
                }
            }

            private IResourceAdapterRequest WrappedRequest
            {
                get { return m_WrappedRequest; }
                set
                {
                    m_WrappedRequest = value;
                    m_WrappedRequest.Priority = m_Priority;
                }
            }
            
            /// <summary>
            /// Before a wrapped request exists, this reports 0 or 1 and, through IsDone, also
            /// advances the load one step.
            /// </summary>
            public float Progress()
            {
                if (WrappedRequest != null)
                {
                    return WrappedRequest.Progress();
                }
                return IsDone() ? 1f : 0f;
            }
        }
        
        /// <summary>
        /// Synchronous counterpart of LoadAsync with the same lookup order and caches, but prefab
        /// and fallback loads block until done.
        /// </summary>
        public Object Load(string lResourcePath, Type lType)
        {
            ResourceFile lResourceFile;
            if (!m_ResourceFileDict.TryGetValue(lResourcePath, out lResourceFile))
            {
                // Players of this asset bundle will want to load other resources from the full bundle which haven't been
                // extracted by AssetSeparator, so use their project resource adapter as a fall-back.
                if (m_DebugLogging)
                {
                    Debug.LogWarning(
                        string.Format(
                            "[AssetSeparator] Expected all files loaded to be known by the AssetSeparator database. Database: {0} File: '{1}' \n" +
                            " Do the asset bundles need rebuilding since adding files? Is the path correct? The database expects all resource paths to be strictly formatted so that there is minimal processing at run time. No leading '/' or backslashes, paths are case sensitive and shouldn't include extensions."
                            , m_AssetBundleFullName, lResourcePath));
                }
                return m_ProjectResourcesAdapter.Load(lResourcePath, lType);
            }

            if (lResourceFile.HasFlags(ResourceFile.eFlags.IsGameObject))
            {
                GameObject lInstance;
                if (!m_PrefabInstances.TryGetValue(lResourcePath, out lInstance))
                {
                    GameObject lPrefab = (GameObject) m_ProjectResourcesAdapter.Load(lResourcePath, typeof (GameObject));
                    if (lPrefab == null)
                    {
                        throw new Exception(
                            string.Format("[AssetSeparator] Expected file at resource path as it was in database. File: {0} Database: {1}", lResourcePath, m_AssetBundleFullName));
                    }
                    
                    // Disable to prevent any Awakes in the copies as they're combined with other objects.
                    bool lPrev = lPrefab.gameObject.activeSelf;
                    if (lPrev)
                    {
                        lPrefab.gameObject.SetActive(false);
                    }

                    lInstance = (GameObject) Object.Instantiate(lPrefab);
                    lInstance.name = lPrefab.name;
                    lInstance.transform.parent = m_PrefabRoot;

                    if (lPrev)
                    {
                        lInstance.SetActive(true);
                        lPrefab.gameObject.SetActive(true);
                    }

                    Combine(lResourcePath, lInstance);
                    
                    m_PrefabInstances.Add(lResourcePath, lInstance);
                }

                return lInstance;
            }

            {
                Object lAsset;
                // The bundle cache wins over the project adapter; the combiners run on every
                // hand-out, not just the first.
                if (m_LoadedAssets.TryGetValue(lResourcePath, out lAsset))
                {
                    Combine(lResourcePath, lAsset);
                    return lAsset;
                }

                Object lLoadedAsset = m_ProjectResourcesAdapter.Load(lResourcePath, lType);
                if (lLoadedAsset != null)
                {
                    Combine(lResourcePath, lLoadedAsset);
                }
                return lLoadedAsset;
            }
        }

        /// <summary>
        /// Each combiner receives the whole bundle cache alongside the object; a non-null error
        /// message is logged and the remaining combiners still run.
        /// </summary>
        private void Combine(string lResourcePath, Object lObject)
        {
            for (int i = 0; i < m_Combiners.Length; i++)
            {
                string lErrorMessage;
                m_Combiners[i].OnProjectPrefabLoaded(lResourcePath, lObject, m_LoadedAssets, out lErrorMessage);
                if (lErrorMessage != null)
                {
                    Debug.LogError(lErrorMessage);
                }
            }
        }

        /// <summary>
        /// Consider how best to release a bundle of assets perhaps using this list.
        /// </summary>
        public List<string> ListAllResourceFiles()
        {
            // Paths come in database order and include duplicates, even those dropped from the
            // lookup dictionary.
            List<string> lFilesExtracted = new List<string>(m_Database.m_ResourceFiles.Count);
            for (int q = 0; q < m_Database.m_ResourceFiles.Count; q++)
            {
                lFilesExtracted.Add(m_Database.m_ResourceFiles[q].m_ResourcePath);
            }
            return lFilesExtracted;
        }
    }

    /// <summary>
    /// Component whose only member is a public reference to a database asset.
    /// </summary>
    public class DatabaseTempoaryHandle : MonoBehaviour
    {
        public AssetSeparatorDatabase Database;
    }
}
