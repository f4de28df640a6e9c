using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BrivaRo.TalnoDex;

/// <summary>
/// Keeps one table per track layer, each keyed by theme name, so several themes can be loaded side
/// by side and an entry is shared by every context that resolves to that theme.
/// </summary>
public class ThemedLayerMatrices : MonoBehaviour
{
#region Nested Classes
	/// <summary>
	/// The integer values double as indices into the matrices array and into layerResourceNames, so
	/// their order must match the order of names passed to Initialise.
	/// </summary>
	public enum MatrixLayer : int
	{
		  Laneitems           = 0 
		, Boost			      = 1
		, BaseMeshes		      = 2
		, Decorations             = 3
	};

	[SerializeField]
	public class Entry
	{
		public MatrixLayer       matrixLayer              = default(MatrixLayer);
		public string            theme                    = null;
		public TrackLayerMatrix  matrix                   = null;
		public List<ResourceMan.Context>  themeContextReferences   = new List<ResourceMan.Context>();

		/// <summary>
		/// Runs the matrix's theme validation once for each context that still holds a reference to
		/// this entry.
		/// </summary>
		public void ValidateForActiveThemeContexts() {
			for(int i = 0; i < themeContextReferences.Count; i++) {
				matrix.ValidateForTheme(themeContextReferences[i]);
			}
		}
	}
#endregion
#region Constants
	/// <summary>
	/// Must stay equal to the number of MatrixLayer values.
	/// </summary>
	public const int  kMatrixLayerNum = 4;
#endregion

	// This is a reference to a table of all track meshes for every theme
	// Indexing rules are 
	//	[TrackLayer][ThemeName]
	Dictionary<string, Entry>[] matrices;
	DecorationLevel level     = default(DecorationLevel);
	string[] layerResourceNames;

	/// <summary>
	/// Must be called before LoadLayerMatricesForThemes, which sizes the per-layer tables from the
	/// names stored here.
	/// </summary>
	public void Initialise(DecorationLevel decorationLevel
		, string laneitemsMatrixName
		, string boostMatrixName
		, string basemeshMatrixName
		, string decorationMatrixName) {
		level = decorationLevel;
		layerResourceNames = new string[] {
			  laneitemsMatrixName
			, boostMatrixName
			, basemeshMatrixName
			, decorationMatrixName
		};
	}

// ====================================================================================
// Uses
//	Loader Functions
// ====================================================================================
	/// <summary>
	/// Move through each theme defined in the active contexts, if one is found with the specified layer
	/// return the matrix object
	/// </summary>
	/// <param name="context">Context.</param>
	/// <param name="layer">Layer.</param>
	public TrackLayerMatrix GetMatrixWithContext(ResourceMan.Context context, MatrixLayer layer) {
		// Throws if no load has run yet, because matrices stays null until
		// LoadLayerMatricesForThemes creates it.
		return TryThemedGet(context, ref matrices[(int)layer]);
	}

	public List<TrackLayerMatrix> GetAllMatricesWithContext(ResourceMan.Context context) {
		var matrices = new List<TrackLayerMatrix>();
		for(int i = 0; i < this.matrices.Length; i++)
		{
			var matrix = GetMatrixWithContext(context, (MatrixLayer)i);
			if(matrix != null) {
				matrices.Add(matrix);
			}
		}

		return matrices;
	}

	/// <summary>
	/// Checks to see if a layer has a matrix loaded for all active contexts, ignores enabled state of layer
	/// </summary>
	/// <returns><c>true</c> if this instance are matrices loaded for context the specified context; otherwise, <c>false</c>.</returns>
	/// <param name="context">Context.</param>
	public bool AreMatricesLoadedForContext(ResourceMan.Context context) {
		// Then this layer has been loaded with the current set of contexts for one of the provided actives
		for(int d = 0; d < matrices.Length; d++)
		{
			// Returns true on the first layer found, and false when nothing is loaded.
			TrackLayerMatrix matrixToAddTo = GetMatrixWithContext(context, (MatrixLayer)d);

			if(matrixToAddTo != null)
			{
				return true;
			}
		}
		return false;
	}

	public void RunValidation() {
		for(int m = 0; m < matrices.Length; m++) {
			var entries = matrices[m].GetEnumerator();
			while(entries.MoveNext()) {
				entries.Current.Value.ValidateForActiveThemeContexts();
			}
		}
	}

	//============================
	//= HELPERS
	//============================
	private bool TryThemedGet(string theme, MatrixLayer layer, out Entry entry) {
		return matrices[(int)layer].TryGetValue(theme, out entry);
	}
	/// <summary>
	/// A context is searched from its last theme to its first. With themes [base, event] the event
	/// theme wins whenever both have the layer.
	/// </summary>
	private TrackLayerMatrix TryThemedGet(ResourceMan.Context context, ref Dictionary<string, Entry> dict) {
		// Go through the context backwards, get the theme of highest priority first
		var index = context.count;
		while(--index >= 0 ) {
			Entry entry;
			if(dict.TryGetValue(context[index], out entry)) {
				return entry.matrix;
			}
		}

		return null;
	}
	//============================
	//= /HELPERS
	//============================

// ====================================================================================
// /Uses
//	Loader Functions
// ====================================================================================

	/// <summary>
	/// Returns a list of all of the matrices, Important(!) Only to build regions near runtime
	/// Used for: asset validation use
	/// </summary>
	/// <returns>The all layer matrices.</returns>
	public List<TrackLayerMatrix> GetAllLayerMatrices() {
		var matrices = new List<TrackLayerMatrix>();
		for(int i = 0; i < this.matrices.Length; i++) {
			var entries = this.matrices[i].GetEnumerator();
			while(entries.MoveNext()) {
				matrices.Add(entries.Current.Value.matrix);
			}
		}
		return matrices;
	}

	public List<Entry> GetAllEntries() {
		List<Entry> entries = new List<Entry>();
		if(matrices != null) {
			for(int i = 0; i < matrices.Length; i++) {
				var matrixEntries = this.matrices[i].GetEnumerator();
				while(matrixEntries.MoveNext()) {
					entries.Add(matrixEntries.Current.Value);
				}
			}
		}
		return entries;
	}

	/// <summary>
	/// Each load or build step gives back the frame through the yield timer, so one large asset
	/// never runs past the frame budget. The entry's matrix is only set at the end, so until then
	/// it stays null while the entry is already in the table.
	/// </summary>
	private IEnumerator LoadAndBuildMatrix(Entry entry, System.String layerResourceName, IList<ResourceMan.Context> contexts, ResourceMan.Context context, Dictionary<System.String, TrackNodePool> pools, YieldTimer yieldTimer) {

		BrivaRo.TalnoDex.IResourceAdapterRequest loadingOp = ResourceMan.ResMan.Instance.LoadObjectWithThemeAsync(entry.theme, layerResourceName, typeof(TrackLayerMatrixData));
		
		while(!loadingOp.IsDone()) {
			yield return null;
			yieldTimer.ForceYield();
			yield return null;
			yieldTimer.ResumedFromYield();
		}

		var layerMatrixData = (TrackLayerMatrixData)loadingOp.Asset;

		layerMatrixData.RunValidation(); // Assert on matrix

		var newMatrix = new GameObject(ResourceMan.ResMan.PrettyAssetName(layerResourceName)).AddComponent<TrackLayerMatrix>();
		// Groups each built matrix under a child transform named after its theme.
		newMatrix.transform.parent = Transform_FindOrCreateChildTransform.FindOrCreateChildTransform(this.transform, entry.theme);
		var buildEnumerator = newMatrix.SetData(context, contexts, layerMatrixData, pools, level, yieldTimer);
		
		while(buildEnumerator.MoveNext()) {
			yield return null;
			yieldTimer.ForceYield();
			yield return null;
			yieldTimer.ResumedFromYield();
		}

		entry.matrix = newMatrix;
	}

    /// <summary>
    /// Given a list of theme-based track resource managers, loads the meshes (if required) for them.
    /// </summary>
    public IEnumerator LoadLayerMatricesForThemes(IList<ResourceMan.Context> contexts, Dictionary<string, TrackNodePool> pools, YieldTimer yieldTimer, System.Action<float> onProgress = null)
    {
		// Matrices are three dimentional because we may have multiple themes managed at the same time
		if(matrices == null) {
			// The tables are created lazily on the first load and kept across later loads and
			// unloads.
			matrices = new Dictionary<string, Entry>[layerResourceNames.Length];
			for(int m = 0; m < matrices.Length; m++) {
				matrices[m] = new Dictionary<string, Entry>();
			}
		}

		var loaders = new List<IEnumerator>();
		for(int l = 0; l < layerResourceNames.Length; l++) {
			var layerResourceName = layerResourceNames[l];
			var layerIndex = (MatrixLayer)l;
			// for every context, make sure the entry relevant to its active theme has a layer loaded
			for(int c = 0; c < contexts.Count; c++) {
				var theme = FindLayerTheme(contexts[c], layerResourceName);
				if(theme == null) {
					Debug.LogError(string.Format("Could not find {0} in any theme for context {1}", layerResourceName, contexts[c]), this.gameObject);
					continue;
				}
				
				Entry entry;
				// Only the first context that resolves a layer to a theme starts a loader. Later
				// contexts just add a reference, so each theme loads only once per layer.
				if(TryThemedGet(theme, layerIndex, out entry) == false) {
					entry = new Entry() {
						matrixLayer = layerIndex,
						theme = theme,
						matrix = null,
						themeContextReferences = new List<ResourceMan.Context>() {
							contexts[c]
						}
					};
					
					// The entry is added before its loader runs, so a later context in the same
					// pass finds it and does not queue a second load.
					matrices[(int)layerIndex].Add(theme, entry); // Initially set up the DS so future calls know this asset is going to be loaded
					loaders.Add(LoadAndBuildMatrix(entry, layerResourceName, contexts, contexts[c], pools, yieldTimer));
				}
				//Increment reference
				else {
					entry.themeContextReferences.Add(contexts[c]);
				}
			}
		}
        
		var totalLoaders = loaders.Count;
        while (loaders.Count > 0)
        {
			// Realtime timers advance up to 20 loaders per frame and the others advance 1. The
			// loop walks backwards so RemoveAt does not skip an entry.
			var amountPerFrame = yieldTimer.IsRealtime ? 20 : 1;
            for (var i = loaders.Count; --i >= 0 && --amountPerFrame >= 0; )
            {
                if (!loaders[i].MoveNext())
                {
                    loaders.RemoveAt(i);
                }
            }

            if (onProgress != null)
            {
                // Gives the share of loaders finished. With 8 loaders and 6 left, p = 0.25.
                var p = (float)(totalLoaders - loaders.Count) / totalLoaders;
                onProgress(p);
            }
            if(yieldTimer.ShouldYield()) {
				yield return new WaitForSeconds(0F);
				yieldTimer.ResumedFromYield();
			}
			else {
				yield return null;
			}
        }
    }

    /// <summary>
    /// Given a list of theme-based track resource managers, unloads their meshes
    /// </summary>
    public IEnumerator UnloadLayerMatricesForThemes(IList<ResourceMan.Context> contexts, YieldTimer yieldTimer, System.Action<float> onProgress = null)
	{
		// Make a list of keys we'll remove from the matrices
		var keysToRemove = new List<Entry>();

		var entries = GetAllEntries();
		for(int e = 0; e < entries.Count; e++) {
			var entry = entries[e];
			for(int c = 0; c < contexts.Count; c++) {
				var context = contexts[c];
				// Removes one reference per context, so a context added twice needs two unloads
				// before the entry is freed.
				var contextReferenceAt = entry.themeContextReferences.LastIndexOf(context);
				if(contextReferenceAt != -1) {
					entry.themeContextReferences.RemoveAt(contextReferenceAt);
					if(entry.themeContextReferences.Count == 0) {
						keysToRemove.Add(entry);
						// The entry leaves the table as soon as its last reference goes, but its
						// GameObject is destroyed in the next loop, one per frame.
						matrices[(int)entry.matrixLayer].Remove(entry.theme);
					}
				}
			}
		}

		// Remove those keys + deallocate anything in the matrix under those keys
		for(int k = 0; k < keysToRemove.Count; k++) {
			DestroyImmediate(keysToRemove[k].matrix.gameObject);
			yieldTimer.ForceYield();
			yield return null;
			yieldTimer.ResumedFromYield();
		}
	}

	public IEnumerator BuildPoolRequirements(float levelBubbleRadius, float levelTrackBubbleOffsetZ, float poolUnitDistance, YieldTimer yieldTimer, System.Action<float> onProgress = null) {
		var allmatrices = new List<TrackLayerMatrix>();
		for(int i = 0; i < matrices.Length; i++) {
			var entries = this.matrices[i].GetEnumerator();
			while(entries.MoveNext()) {
				var entry = entries.Current;
				var matrix = entry.Value.matrix;
				// Only matrices whose asset requirements are not built yet are queued. This needs
				// every entry's matrix to be set, so loading must have finished first.
				if(!matrix.AreAssetRequirementsBuilt()) {
					allmatrices.Add(matrix);
				}
			}
		}
		
		for(var i = 0; i < allmatrices.Count; i++) {
			var builder = allmatrices[i].BuildPoolRequirements(level, levelBubbleRadius, levelTrackBubbleOffsetZ, poolUnitDistance, yieldTimer, (percent) => {
				if(onProgress != null) {
					onProgress((i + percent) / allmatrices.Count);
				}
			});
			// Steps of the builder run back to back inside one frame until the yield timer asks
			// for a yield.
			while(builder.MoveNext()) {
				if(yieldTimer.ShouldYield()) {
					yield return builder.Current;
					yieldTimer.ResumedFromYield();
				}
			}
		}
	}

	/// <summary>
	/// Picks the highest-priority theme in the context that contains a file for this layer, or null
	/// if none has it.
	/// </summary>
	private string FindLayerTheme(ResourceMan.Context context, string layerName) {
		var index = context.count;
		while(--index >= 0 ) {
			if(ResourceMan.ResMan.Instance.HasFile(context[index], layerName)) {
				return context[index];
			}
		}
		return null;
	}
}
