/*
 * Loads one level's objective set and turns each descriptor into a live objective instance, using
 * definitions and rewards loaded through HybridAssetMgr. Save data is a dictionary keyed by
 * definition asset name: CreateObjectivesFromJsonObj reads it and SaveObjectivesToJsonObj writes
 * it in the same shape. The expected order of calls is LoadObjectivesFromJsonObj, then
 * ActivateObjectives, then per-frame Update ticks, then DeactivateObjectives or UnloadObjectives.
 * Loading again without unloading throws. Every instance gets this manager as its delegate, so its
 * completion, reveal and progress callbacks come back through the IDelegate methods and are raised
 * again as the public events.
 */
using Objectives;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

namespace LevelObjectives
{
    public class LevelObjectiveMgr : ObjectiveMgrBase, LevelObjectiveInstance.IDelegate
    {
        /// <summary>
        /// Identifies one objective set as a level plus an index into that level's ObjectiveSets.
        /// It is used as the manager's loaded-set key and to build the user save key.
        /// </summary>
        public struct ObjectiveSetDescriptor
        {
            public TrackLevelData Level;

            public int SetIndex;

            /// <summary>
            /// An empty descriptor has a null Level and SetIndex -1. IsEmpty checks only Level, so
            /// default(ObjectiveSetDescriptor), which has SetIndex 0, also counts as empty.
            /// </summary>
            public static LevelObjectiveMgr.ObjectiveSetDescriptor CreateEmpty()
            {
                LevelObjectiveMgr.ObjectiveSetDescriptor result = default(LevelObjectiveMgr.ObjectiveSetDescriptor);
                result.Level = null;
                result.SetIndex = -1;
                return result;
            }
            
            public bool IsEmpty()
            {
                return this.Level == null;
            }
            
            /// <summary>
            /// Returns null for SetIndex -1 or an index past the end, for example SetIndex 3 on a
            /// level with two sets. Any other SetIndex needs a non-null Level, because
            /// Level.ObjectiveSets is read.
            /// </summary>
            public LevelObjectiveSetData GetObjectiveSetData()
            {
                LevelObjectiveSetData result;
                if (this.SetIndex != -1 && this.SetIndex < this.Level.ObjectiveSets.Length)
                {
                    result = this.Level.ObjectiveSets[this.SetIndex];
                }
                else
                {
                    result = null;
                }
                return result;
            }

            /// <summary>
            /// Builds "levelName:index", for example "Park:2". DeleteCurrentObjectiveProgress
            /// passes this string to User.DeleteKey. An empty descriptor yields null.
            /// </summary>
            public string GetSaveKey()
            {
                string result;
                if (this.Level == null)
                {
                    result = null;
                }
                else
                {
                    result = string.Format("{0}:{1}", this.Level.name, this.SetIndex);
                }
                return result;
            }

            /// <summary>
            /// Two descriptors are equal when SetIndex matches and Level compares equal with ==.
            /// The == and != operators route here, so boxing happens on every comparison.
            /// </summary>
            public override bool Equals(object obj)
            {
                bool result;
                if (obj is LevelObjectiveMgr.ObjectiveSetDescriptor)
                {
                    LevelObjectiveMgr.ObjectiveSetDescriptor objectiveSetDescriptor = (LevelObjectiveMgr.ObjectiveSetDescriptor)obj;
                    result = (objectiveSetDescriptor.SetIndex == this.SetIndex && objectiveSetDescriptor.Level == this.Level);
                }
                else
                {
                    result = false;
                }
                return result;
            }

            /// <summary>
            /// Multiply-and-xor combine of SetIndex and then Level. A null Level is skipped rather
            /// than hashed. It uses the same fields as Equals, so equal descriptors hash the same.
            /// Overflow wraps in the default unchecked context.
            /// </summary>
            public override int GetHashCode()
            {
                int num = -2128831035;
                num = (num * 16777619 ^ this.SetIndex.GetHashCode());
                if (this.Level != null)
                {
                    num = (num * 16777619 ^ this.Level.GetHashCode());
                }
                return num;
            }

            public static bool operator ==(LevelObjectiveMgr.ObjectiveSetDescriptor a, LevelObjectiveMgr.ObjectiveSetDescriptor b)
            {
                return a.Equals(b);
            }

            public static bool operator !=(LevelObjectiveMgr.ObjectiveSetDescriptor a, LevelObjectiveMgr.ObjectiveSetDescriptor b)
            {
                return !a.Equals(b);
            }
        }

        /// <summary>
        /// loadedFromUser is passed through unchanged from the instance's IDelegate callback. The
        /// manager's own debug helpers always pass false.
        /// </summary>
        public delegate void ObjectiveCompleted(LevelObjectiveInstance objInst, bool loadedFromUser);

        public delegate void ObjectiveProgressChanged(LevelObjectiveInstance objInst, bool loadedFromUser);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private LevelObjectiveMgr.ObjectiveCompleted m_OnObjectiveCompleted;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Action<LevelObjectiveInstance> m_OnObjectiveRevealed;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private LevelObjectiveMgr.ObjectiveProgressChanged m_OnObjectiveProgressChanged;

        /// <summary>
        /// Assigned in the Unity inspector and exposed read-only through GlobalData.
        /// </summary>
        [SerializeField]
        private GlobalObjectiveData m_GlobalData;
        
        /// <summary>
        /// Created in Awake and replaced wholesale by LoadObjectivesFromJsonObj and
        /// UnloadObjectives. GetLoadedObjectives hands out this live list, so callers holding an
        /// old reference keep the previous set.
        /// </summary>
        private List<LevelObjectiveInstance> m_LoadedObjectives;
        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public LevelObjectiveSetData LoadedObjectiveSetData { get; private set; }

        /// <summary>
        /// Null until a set is loaded and null again after UnloadObjectives. It holds a value,
        /// possibly an empty descriptor, while a set is loaded.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public LevelObjectiveMgr.ObjectiveSetDescriptor? LoadedObjectiveDescriptor { get; private set; }

        public GlobalObjectiveData GlobalData
        {
            get
            {
                return this.m_GlobalData;
            }
        }

        /// <summary>
        /// True after any load, including an empty descriptor, because the load path then stores a
        /// new empty LevelObjectiveSetData rather than null.
        /// </summary>
        public bool HasLoadedObjectives
        {
            get
            {
                return this.LoadedObjectiveSetData != null;
            }
        }

        /// <summary>
        /// Add and remove use a compare-exchange loop. Each pass reads the current delegate, builds
        /// the combined or removed delegate, and swaps it in only if the field is unchanged,
        /// retrying otherwise, so concurrent subscribers are not lost.
        /// </summary>
        public event LevelObjectiveMgr.ObjectiveCompleted OnObjectiveCompleted
        {
            add
            {
                LevelObjectiveMgr.ObjectiveCompleted objectiveCompleted = this.m_OnObjectiveCompleted;
                LevelObjectiveMgr.ObjectiveCompleted objectiveCompleted2;
                do
                {
                    objectiveCompleted2 = objectiveCompleted;
                    objectiveCompleted = System.Threading.Interlocked.CompareExchange<LevelObjectiveMgr.ObjectiveCompleted>(ref this.m_OnObjectiveCompleted, (LevelObjectiveMgr.ObjectiveCompleted)System.Delegate.Combine(objectiveCompleted2, value), objectiveCompleted);
                }
                while (objectiveCompleted != objectiveCompleted2);
            }
            remove
            {
                LevelObjectiveMgr.ObjectiveCompleted objectiveCompleted = this.m_OnObjectiveCompleted;
                LevelObjectiveMgr.ObjectiveCompleted objectiveCompleted2;
                do
                {
                    objectiveCompleted2 = objectiveCompleted;
                    objectiveCompleted = System.Threading.Interlocked.CompareExchange<LevelObjectiveMgr.ObjectiveCompleted>(ref this.m_OnObjectiveCompleted, (LevelObjectiveMgr.ObjectiveCompleted)System.Delegate.Remove(objectiveCompleted2, value), objectiveCompleted);
                }
                while (objectiveCompleted != objectiveCompleted2);
            }
        }

        public event Action<LevelObjectiveInstance> OnObjectiveRevealed
        {
            add
            {
                Action<LevelObjectiveInstance> action = this.m_OnObjectiveRevealed;
                Action<LevelObjectiveInstance> action2;
                do
                {
                    action2 = action;
                    action = System.Threading.Interlocked.CompareExchange<Action<LevelObjectiveInstance>>(ref this.m_OnObjectiveRevealed, (Action<LevelObjectiveInstance>)System.Delegate.Combine(action2, value), action);
                }
                while (action != action2);
            }
            remove
            {
                Action<LevelObjectiveInstance> action = this.m_OnObjectiveRevealed;
                Action<LevelObjectiveInstance> action2;
                do
                {
                    action2 = action;
                    action = System.Threading.Interlocked.CompareExchange<Action<LevelObjectiveInstance>>(ref this.m_OnObjectiveRevealed, (Action<LevelObjectiveInstance>)System.Delegate.Remove(action2, value), action);
                }
                while (action != action2);
            }
        }

        public event LevelObjectiveMgr.ObjectiveProgressChanged OnObjectiveProgressChanged
        {
            add
            {
                LevelObjectiveMgr.ObjectiveProgressChanged objectiveProgressChanged = this.m_OnObjectiveProgressChanged;
                LevelObjectiveMgr.ObjectiveProgressChanged objectiveProgressChanged2;
                do
                {
                    objectiveProgressChanged2 = objectiveProgressChanged;
                    objectiveProgressChanged = System.Threading.Interlocked.CompareExchange<LevelObjectiveMgr.ObjectiveProgressChanged>(ref this.m_OnObjectiveProgressChanged, (LevelObjectiveMgr.ObjectiveProgressChanged)System.Delegate.Combine(objectiveProgressChanged2, value), objectiveProgressChanged);
                }
                while (objectiveProgressChanged != objectiveProgressChanged2);
            }
            remove
            {
                LevelObjectiveMgr.ObjectiveProgressChanged objectiveProgressChanged = this.m_OnObjectiveProgressChanged;
                LevelObjectiveMgr.ObjectiveProgressChanged objectiveProgressChanged2;
                do
                {
                    objectiveProgressChanged2 = objectiveProgressChanged;
                    objectiveProgressChanged = System.Threading.Interlocked.CompareExchange<LevelObjectiveMgr.ObjectiveProgressChanged>(ref this.m_OnObjectiveProgressChanged, (LevelObjectiveMgr.ObjectiveProgressChanged)System.Delegate.Remove(objectiveProgressChanged2, value), objectiveProgressChanged);
                }
                while (objectiveProgressChanged != objectiveProgressChanged2);
            }
        }
        
        protected virtual void Awake()
        {
            this.m_LoadedObjectives = new List<LevelObjectiveInstance>();
        }
        
        protected virtual void Start()
        {
        }

        /// <summary>
        /// Ticks each loaded instance once per frame while a set is loaded. Instances such as
        /// ManualDistanceObjInstance rely on this to advance their progress.
        /// </summary>
        private void Update()
        {
            if (this.HasLoadedObjectives)
            {
                for (int i = 0; i < this.m_LoadedObjectives.Count; i++)
                {
                    this.m_LoadedObjectives[i].Update();
                }
            }
        }

        /// <summary>
        /// Throws if the definition asset fails to load or does not create a
        /// LevelObjectiveInstance. A missing reward is only logged and skipped, so RewardList can
        /// be shorter than RewardPaths. Setting Delegate routes the instance's callbacks back to
        /// this manager.
        /// </summary>
        private LevelObjectiveInstance CreateObjectiveFromReward(ObjectiveRewardDescriptor objRwd)
        {
            LevelObjectiveDefinition levelObjectiveDefinition = SingletonMonoBehaviour<HybridAssetMgr>.Instance.LoadAsset<LevelObjectiveDefinition>(objRwd.ObjectivePath);
            if (levelObjectiveDefinition == null)
            {
                throw new Exception("Failed to load the LevelObjectiveDefinition from path: " + objRwd.ObjectivePath);
            }
            LevelObjectiveInstance levelObjectiveInstance = levelObjectiveDefinition.CreateInstance() as LevelObjectiveInstance;
            if (levelObjectiveInstance == null)
            {
                throw new Exception("Failed to create a LevelObjectiveInstance from path: " + objRwd.ObjectivePath);
            }
            List<BaseObjectiveReward> list = new List<BaseObjectiveReward>();
            for (int i = 0; i < objRwd.RewardPaths.Length; i++)
            {
                BaseObjectiveReward baseObjectiveReward = SingletonMonoBehaviour<HybridAssetMgr>.Instance.LoadAsset<BaseObjectiveReward>(objRwd.RewardPaths[i]);
                if (baseObjectiveReward != null)
                {
                    list.Add(baseObjectiveReward);
                }
                else
                {
                    UnityEngine.Debug.LogException(new Exception("Failed to load the reward from path: " + objRwd.ObjectivePath));
                }
            }
            levelObjectiveInstance.RewardList = list.ToArray();
            levelObjectiveInstance.Delegate = this;
            return levelObjectiveInstance;
        }
        
        /// <summary>
        /// Produces the instances and set data without touching manager state, so the caller
        /// decides whether to keep them. An empty descriptor returns an empty set and list and
        /// ignores the save data.
        /// </summary>
        public void CreateObjectivesFromJsonObj(LevelObjectiveMgr.ObjectiveSetDescriptor setDescriptor, object loadedObjectivesJsonObj, out List<LevelObjectiveInstance> outLoadedObjectives, out LevelObjectiveSetData outSetData)
        {
            if (setDescriptor.IsEmpty())
            {
                outSetData = new LevelObjectiveSetData();
                outLoadedObjectives = new List<LevelObjectiveInstance>();
            }
            else
            {
                outSetData = setDescriptor.GetObjectiveSetData();
                // A level without this set still loads, as an empty set, after a warning.
                if (outSetData == null)
                {
                    outSetData = new LevelObjectiveSetData();
                    MoonBugHelper.LogWarning("NO OBJECTIVES FOUND ON LEVEL! - " + setDescriptor.Level.name, setDescriptor.Level, false);
                }
                outLoadedObjectives = new List<LevelObjectiveInstance>();
                for (int i = 0; i < outSetData.ObjectiveDescriptors.Length; i++)
                {
                    // Failures are caught per descriptor, so one bad objective is logged and
                    // skipped while the rest still load. As a result, list positions need not
                    // match descriptor indices.
                    try
                    {
                        LevelObjectiveInstance levelObjectiveInstance = this.CreateObjectiveFromReward(outSetData.ObjectiveDescriptors[i]);
                        if (levelObjectiveInstance != null)
                        {
                            outLoadedObjectives.Add(levelObjectiveInstance);
                        }
                        else
                        {
                            UnityEngine.Debug.LogError("Failed to load the objective from path: " + outSetData.ObjectiveDescriptors[i].ObjectivePath);
                        }
                    }
                    catch (Exception ex)
                    {
                        UnityEngine.Debug.LogError(string.Format("Failed to load the objective at index {0}.  Exception: {1}", i, ex.Message));
                    }
                }
                // Save data is matched by definition asset name. An instance whose name is missing
                // from the dictionary is only logged, and LoadFromJsonObj is not called for it.
                Dictionary<string, object> dictionary = loadedObjectivesJsonObj as Dictionary<string, object>;
                if (dictionary != null)
                {
                    for (int j = 0; j < outLoadedObjectives.Count; j++)
                    {
                        LevelObjectiveDefinition definition = outLoadedObjectives[j].Definition;
                        object jsonObj = null;
                        if (!dictionary.TryGetValue(definition.name, out jsonObj))
                        {
                            LevelObjectiveMgr.Log("LoadObjectivesFromJsonObj: No save data for objective of type " + definition.name, definition);
                        }
                        else
                        {
                            outLoadedObjectives[j].LoadFromJsonObj(jsonObj);
                        }
                    }
                }
                else
                {
                    // Save data that is null or not a Dictionary<string, object> makes every
                    // instance load from null instead.
                    for (int k = 0; k < outLoadedObjectives.Count; k++)
                    {
                        outLoadedObjectives[k].LoadFromJsonObj(null);
                    }
                }
            }
        }
        
        /// <summary>
        /// The guard checks only the instance count, so a previously loaded set that produced no
        /// objectives does not block a new load. State is assigned only after creation finishes, so
        /// an exception partway through leaves the manager unchanged.
        /// </summary>
        public void LoadObjectivesFromJsonObj(LevelObjectiveMgr.ObjectiveSetDescriptor setDescriptor, object loadedObjectivesJsonObj = null)
        {
            if (this.m_LoadedObjectives.Count > 0)
            {
                throw new Exception("Objective(s) are already loaded.  Please UnloadObjectives() first.");
            }
            List<LevelObjectiveInstance> outLoadedObjectives;
            LevelObjectiveSetData outSetData;
            this.CreateObjectivesFromJsonObj(setDescriptor, loadedObjectivesJsonObj, out outLoadedObjectives, out outSetData);
            this.m_LoadedObjectives = outLoadedObjectives;
            this.LoadedObjectiveSetData = outSetData;
            this.LoadedObjectiveDescriptor = new LevelObjectiveMgr.ObjectiveSetDescriptor?(setDescriptor);
        }
        
        /// <summary>
        /// Must follow a load: reading Value of an unset nullable throws InvalidOperationException.
        /// Returns null for an empty descriptor. Otherwise it returns name-to-data entries that
        /// mirror what CreateObjectivesFromJsonObj reads back.
        /// </summary>
        public object SaveObjectivesToJsonObj()
        {
            LevelObjectiveMgr.ObjectiveSetDescriptor? loadedObjectiveDescriptor = this.LoadedObjectiveDescriptor;
            if (loadedObjectiveDescriptor.Value.IsEmpty())
            {
                return null;
            }
            Dictionary<string, object> dictionary = new Dictionary<string, object>();
            for (int i = 0; i < this.m_LoadedObjectives.Count; i++)
            {
                object value = this.m_LoadedObjectives[i].SaveToJsonObj();
                string name = this.m_LoadedObjectives[i].Definition.name;
                // Names must be unique within a set. On the first duplicate this logs and stops,
                // returning only the entries gathered so far.
                if (dictionary.ContainsKey(name))
                {
                    UnityEngine.Debug.LogError("Failed to SaveObjectivesToJsonObj() because there is a duplicate key named: " + this.m_LoadedObjectives[i].Definition.name, this.LoadedObjectiveDescriptor.Value.Level);
                    break;
                }
                dictionary.Add(name, value);
            }
            return dictionary;
        }
        
        /// <summary>
        /// Throws when nothing is loaded, does nothing for an empty descriptor, and otherwise
        /// removes the user value stored under GetSaveKey.
        /// </summary>
        public void DeleteCurrentObjectiveProgress()
        {
            LevelObjectiveMgr.ObjectiveSetDescriptor? loadedObjectiveDescriptor = this.LoadedObjectiveDescriptor;
            if (!loadedObjectiveDescriptor.HasValue)
            {
                throw new Exception("Cannot DeleteCurrentObjectiveProgress(); no objective(s) loaded");
            }
            loadedObjectiveDescriptor = this.LoadedObjectiveDescriptor;
            if (loadedObjectiveDescriptor.Value.IsEmpty())
            {
                return;
            }
            SingletonMonoBehaviour<User>.Instance.DeleteKey(this.LoadedObjectiveDescriptor.Value.GetSaveKey());
        }
        
        /// <summary>
        /// Deactivation runs first, while the list still holds the instances. Replacing the list
        /// before that would leave active instances that nothing deactivates.
        /// </summary>
        public void UnloadObjectives()
        {
            this.DeactivateObjectives();
            this.m_LoadedObjectives = new List<LevelObjectiveInstance>();
            this.LoadedObjectiveDescriptor = null;
            this.LoadedObjectiveSetData = null;
        }
        
        /// <summary>
        /// Already complete objectives are skipped, so restored progress does not reactivate
        /// finished ones.
        /// </summary>
        public void ActivateObjectives()
        {
            for (int i = 0; i < this.m_LoadedObjectives.Count; i++)
            {
                LevelObjectiveInstance levelObjectiveInstance = this.m_LoadedObjectives[i];
                if (!levelObjectiveInstance.IsComplete)
                {
                    levelObjectiveInstance.ActivateObjective();
                }
            }
        }
        
        public void DeactivateObjectives()
        {
            for (int i = 0; i < this.m_LoadedObjectives.Count; i++)
            {
                if (this.m_LoadedObjectives[i].State == LevelObjectiveInstance.eState.Active)
                {
                    this.m_LoadedObjectives[i].DeactivateObjective();
                }
            }
        }
        
        /// <summary>
        /// Only objectives currently Active are completed, and bonus objectives are skipped unless
        /// includeBonusObjectives is true. The progress event fires before CompleteObjective, so
        /// listeners see the progress change ahead of any completion callback.
        /// </summary>
        public void CompleteAllObjectives(bool includeBonusObjectives)
        {
            for (int i = 0; i < this.m_LoadedObjectives.Count; i++)
            {
                if (includeBonusObjectives || !this.m_LoadedObjectives[i].Definition.IsBonusObjective)
                {
                    if (this.m_LoadedObjectives[i].State == LevelObjectiveInstance.eState.Active)
                    {
                        if (this.m_OnObjectiveProgressChanged != null)
                        {
                            this.m_OnObjectiveProgressChanged(this.m_LoadedObjectives[i], false);
                        }
                        this.m_LoadedObjectives[i].CompleteObjective(false);
                    }
                }
            }
        }
        
        /// <summary>
        /// Completes the first Active objective in list order and stops.
        /// </summary>
        public void CompleteNextObjective()
        {
            for (int i = 0; i < this.m_LoadedObjectives.Count; i++)
            {
                if (this.m_LoadedObjectives[i].State == LevelObjectiveInstance.eState.Active)
                {
                    if (this.m_OnObjectiveProgressChanged != null)
                    {
                        this.m_OnObjectiveProgressChanged(this.m_LoadedObjectives[i], false);
                    }
                    this.m_LoadedObjectives[i].CompleteObjective(false);
                    break;
                }
            }
        }
        
        /// <summary>
        /// Reveals the first hidden objective in list order, then raises the progress event for it.
        /// </summary>
        public void RevealNextObjective()
        {
            for (int i = 0; i < this.m_LoadedObjectives.Count; i++)
            {
                if (this.m_LoadedObjectives[i].IsHidden)
                {
                    this.m_LoadedObjectives[i].RevealBonusObjective();
                    if (this.m_OnObjectiveProgressChanged != null)
                    {
                        this.m_OnObjectiveProgressChanged(this.m_LoadedObjectives[i], false);
                    }
                    break;
                }
            }
        }
        
        /// <summary>
        /// Raises the progress event for the first incomplete objective without changing any
        /// objective state.
        /// </summary>
        public void ReportProgressNextObjective()
        {
            for (int i = 0; i < this.m_LoadedObjectives.Count; i++)
            {
                if (!this.m_LoadedObjectives[i].IsComplete)
                {
                    if (this.m_OnObjectiveProgressChanged != null)
                    {
                        this.m_OnObjectiveProgressChanged(this.m_LoadedObjectives[i], false);
                    }
                    break;
                }
            }
        }
        
        public IList<LevelObjectiveInstance> GetLoadedObjectives()
        {
            return this.m_LoadedObjectives;
        }
        
        public bool HasActiveObjectiveInstance<T>() where T : LevelObjectiveInstance
        {
            return this.HasActiveObjectiveInstance(typeof(T));
        }

        public bool HasActiveObjectiveDefinition<T>() where T : LevelObjectiveDefinition
        {
            return this.HasActiveObjectiveDefinition(typeof(T));
        }

        /// <summary>
        /// IsAssignableFrom also matches subclasses of instanceType, so querying a base type finds
        /// any derived instance. Only objectives in the Active state count.
        /// </summary>
        private bool HasActiveObjectiveInstance(Type instanceType)
        {
            bool result;
            for (int i = 0; i < this.m_LoadedObjectives.Count; i++)
            {
                if (instanceType.IsAssignableFrom(this.m_LoadedObjectives[i].GetType()) && this.m_LoadedObjectives[i].State == LevelObjectiveInstance.eState.Active)
                {
                    result = true;
                    return result;
                }
            }
            result = false;
            return result;
        }

        /// <summary>
        /// Same rule as the instance check, applied to the definition's runtime type.
        /// </summary>
        private bool HasActiveObjectiveDefinition(Type defintionType)
        {
            bool result;
            for (int i = 0; i < this.m_LoadedObjectives.Count; i++)
            {
                if (defintionType.IsAssignableFrom(this.m_LoadedObjectives[i].Definition.GetType()) && this.m_LoadedObjectives[i].State == LevelObjectiveInstance.eState.Active)
                {
                    result = true;
                    return result;
                }
            }
            result = false;
            return result;
        }
        
        /// <summary>
        /// Example: three objectives, with one normal objective complete and one bonus objective
        /// complete, give 1 by default and 2 with includeBonus.
        /// </summary>
        public int GetCompletedObjectiveCount(bool includeBonus = false)
        {
            int num = 0;
            for (int i = 0; i < this.m_LoadedObjectives.Count; i++)
            {
                if (includeBonus || !this.m_LoadedObjectives[i].Definition.IsBonusObjective)
                {
                    if (this.m_LoadedObjectives[i].IsComplete)
                    {
                        num++;
                    }
                }
            }
            return num;
        }
        
        public int GetLoadedObjectiveCount(bool includeBonus)
        {
            int num = 0;
            for (int i = 0; i < this.m_LoadedObjectives.Count; i++)
            {
                if (includeBonus || !this.m_LoadedObjectives[i].Definition.IsBonusObjective)
                {
                    num++;
                }
            }
            return num;
        }
        
        public int GetLoadedObjectiveCount()
        {
            return this.m_LoadedObjectives.Count;
        }
        
        /// <summary>
        /// Matches by == against the stored definition and returns the first match, or null if none
        /// matches.
        /// </summary>
        public LevelObjectiveInstance FindLoadedObjectiveInstance(LevelObjectiveDefinition definition)
        {
            for (int i = 0; i < this.m_LoadedObjectives.Count; i++)
            {
                if (this.m_LoadedObjectives[i].Definition == definition)
                {
                    return this.m_LoadedObjectives[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Called by an instance whose Delegate is this manager. It logs and then forwards to
        /// OnObjectiveCompleted subscribers.
        /// </summary>
        void LevelObjectiveInstance.IDelegate.OnComplete(LevelObjectiveInstance objInst, bool loadedFromUser)
        {
            LevelObjectiveMgr.Log("On Completed " + objInst.Definition.name, null);
            if (this.m_OnObjectiveCompleted != null)
            {
                this.m_OnObjectiveCompleted(objInst, loadedFromUser);
            }
        }

        void LevelObjectiveInstance.IDelegate.OnReveal(LevelObjectiveInstance objInst)
        {
            LevelObjectiveMgr.Log("On Revealed " + objInst.Definition.name, null);
            if (this.m_OnObjectiveRevealed != null)
            {
                this.m_OnObjectiveRevealed(objInst);
            }
        }

        /// <summary>
        /// Logs only when the change came from loaded user data, but forwards every change to
        /// subscribers.
        /// </summary>
        void LevelObjectiveInstance.IDelegate.OnProgressChanged(LevelObjectiveInstance objInst, bool loadedFromUser)
        {
            if (loadedFromUser)
            {
                LevelObjectiveMgr.Log("On Progress changed " + objInst.Definition.name, null);
            }
            if (this.m_OnObjectiveProgressChanged != null)
            {
                this.m_OnObjectiveProgressChanged(objInst, loadedFromUser);
            }
        }

        /// <summary>
        /// Prefixes each message with "LevelObjectiveMgr: " before passing it to MoonBug.
        /// </summary>
        public static void Log(string msg, UnityEngine.Object context = null)
        {
            MoonBug.Log("LevelObjectiveMgr: " + msg, false);
        }

        public static void LogWarning(string msg, UnityEngine.Object context = null)
        {
            MoonBug.LogWarning("LevelObjectiveMgr: " + msg, false);
        }

        public static void LogError(string msg, UnityEngine.Object context = null)
        {
            MoonBug.LogError("LevelObjectiveMgr: " + msg, false);
        }
    }
}
