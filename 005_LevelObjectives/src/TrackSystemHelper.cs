/*
 * Static helpers for track asset names and for validating track prefabs. The name helpers work on
 * '/'-separated paths: TryMirrorAssetPath swaps left/right markers from kMirrorMap in the file
 * name, and the variation helpers read, replace or remove a single-digit '.N.' marker that
 * GetAssetPathVariationPos locates. Both validators collect exceptions from IValidatable
 * components into two parallel lists, unload unused assets, then log each error and a summary
 * line.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

using static ValidationUtility;

using ResourceMan;

using Object = UnityEngine.Object;

/// <summary>
/// TrackSystemHelper
/// class
/// Contains static helper functions and utilities for track asset paths and validation
/// </summary>
public class TrackSystemHelper {
	
	
	// only for debugging
	static bool hideTrackGizmosInternal;
	/// <summary>
	/// True only while in play mode; outside play mode the getter gives false whatever was set.
	/// </summary>
	public static bool hideTrackGizmos {
		get {
			return (Application.isPlaying && hideTrackGizmosInternal);
		}
		set {
			hideTrackGizmosInternal = value;
		}
	}
	
	public const float kTypicalLaneWidth = 3.0f;
	public const int kMaxLanes = 5;
	/// <summary>
	/// 3 × 5 = 15.
	/// </summary>
	public const float kTypicalTrackWidth = kTypicalLaneWidth*kMaxLanes;
	
	public const int kMaxModelVariations = 10;
	
	#region Editor 
	
	
	/// <summary>
	/// Entries are read as pairs: each even index swaps with the next odd one. Entries are tried in
	/// order and the first match wins, so "Open_L"/"Open_R" must come before "_L"/"_R".
	/// </summary>
	static public string[] kMirrorMap = new string[] {
		"Open_L","Open_R",
		
		"_L", "_R",
		"_l", "_r",
	};
	
				
	#region File paths and names
	/// <summary>
	/// Strips ".asstbndl", then a trailing ".N" digit suffix.
	/// Throws on names shorter than the checked offsets.
	/// </summary>
	public static String ConvertModelToCollisionName(String modelName)
	{
		if(modelName == null)
		{
			return null;
		}
		
		int originalFileLength = modelName.Length;
		
		int charRemoveCount;
		if(modelName.EndsWith(".asstbndl"))
			charRemoveCount = 9;
		else
			charRemoveCount = 0;
			
		//vacuumShader asset have .001 or .002 in them so don't just remove them
		if (Char.IsNumber(modelName[originalFileLength - charRemoveCount - 1])
			&& modelName[originalFileLength - charRemoveCount - 2] == '.')
		{
			// Example: "Rail.2.asstbndl" first loses nine characters to become "Rail.2", then
			// loses the dot and single digit, so "Rail" is returned.
			charRemoveCount += 2;
		}
			
		return modelName.Substring(0, originalFileLength - charRemoveCount);
	}
	
	/// <summary>
	/// Example: "Rail/Models/model.asstbndl" becomes "Rail/Models/Collision.obj"; without that
	/// ending, "Rail.3" becomes "Rail/Collision.obj". Names shorter than two characters index out
	/// of range.
	/// </summary>
	public static String ConvertModelToCollisionPath(String modelName)
	{
		if(modelName == null)
		{
			return null;
		}
		
		int originalFileLength = modelName.Length;
		
		int charRemoveCount;
		// Fifteen characters leaves "/Models" in place before "/Collision.obj" is appended.
		if(modelName.EndsWith("/Models/model.asstbndl"))
			charRemoveCount = 15;
		else
			charRemoveCount = 0;
			
		//vacuumShader asset have .001 or .002 in them so don't just remove them
		if (Char.IsNumber(modelName[originalFileLength - charRemoveCount - 1])
			&& modelName[originalFileLength - charRemoveCount - 2] == '.')
		{
			charRemoveCount += 2;
		}
			
		return modelName.Substring(0, originalFileLength - charRemoveCount) + "/Collision.obj";
	}
	
	
	public static void DrawHandle(Matrix4x4 orientation, bool result, Vector3 position, string label)
	{
	}
	
	/// <summary>
	/// The slash stays with dir: "a/b/c.x" gives "a/b/" and "c.x"; with no slash, dir is empty. A
	/// null path throws.
	/// </summary>
	public static void SplitFileDirectory(string path, out string dir, out string file)
	{
		int location = path.LastIndexOf ('/');
		if(location != -1)
		{
			dir = path.Substring(0, location+1);
			file = path.Substring(location+1);
		}
		else
		{
			dir = string.Empty;
			file = path;
		}
	}
	
	/// <summary>
	/// Checks that each pair's first entry is no longer than the previous pair's first entry; the
	/// current lengths 6, 2, 2 pass.
	/// </summary>
	static bool IsNameMapOrdered()
	{
		for(int i = 2; i < kMirrorMap.Length; i+=2)
		{
			if(kMirrorMap[i].Length > kMirrorMap[i-2].Length)
				return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// Returns false only for a null or empty path; otherwise true, even if nothing changed. The
	/// directory part is kept as is.
	/// </summary>
	public static bool TryMirrorAssetPath(string path, out string result)
	{
		// sanity
		if(string.IsNullOrEmpty(path))
		{
			result = path;
			return false;
		}
		
		// break up path
		string dir;
		string file;
		
		SplitFileDirectory(path, out dir, out file);
		
		// parse name, searching for replacement targets
		StringBuilder build = new StringBuilder();
		int read = 0;
		while(read < file.Length)
		{
			int found = -1;
			for(int i = 0; i < kMirrorMap.Length; i++)
			{
				int subread = 0;
				for(int j = 0; j < kMirrorMap[i].Length && read+subread < file.Length; j++)
				{
					if(file[read+subread] == kMirrorMap[i][subread])
					{
						subread++;
					}
					else
					{
						break;
					}
				}
				
				if(subread == kMirrorMap[i].Length)
				{
					// A match with a letter on either side is skipped, so "Rail_L" stays unchanged
					// while "Ramp2_L.asstbndl" becomes "Ramp2_R.asstbndl". Matching is
					// case-sensitive.
					if((read-1 >= 0) && char.IsLetter(file[read - 1]))
					{
						continue;
					}
					
					if((read + subread < file.Length) && char.IsLetter(file[read + subread]))
					{
						continue;
					}
					
					found = i;
					break;
				}
			}
			
			if(found != -1)
			{
				// add found
				int use; 
				if(found % 2 == 0)
					use = found+1;
				else
					use = found-1;
				
				build.Append(kMirrorMap[use]);
				
				// advance past
				read += kMirrorMap[found].Length;
			}
			else
			{
				// copy character
				build.Append(file[read]);
				read++;
			}
		}
		
		result = dir + build.ToString();
		return true;
	}
	#endregion
	#region Model to Track, Resource numbering stuff
	/// <summary>
	/// Only the eighth character from the end is read; it counts if it is a digit after a dot, e.g.
	/// "Rail.4" followed by seven more characters gives 4. Otherwise, or for null, the result is
	/// -1.
	/// </summary>
	public static int GetModelPathVariation(string path)
	{
		// sanity
		if(path == null)
			return -1;
		
		// get what it should be
		int loc = path.Length - 7 - 1;
		// Only a digit preceded by a dot at this position counts as a variation; otherwise -1 is
		// returned.
		if((loc-1 >= 0) && (path[loc-1] == '.'))
		{
			int num = (short)path[loc];
			
			num = num - 48;
			
			if(num < 0)
				return -1;
			
			if(num > 9)
				return -1;
			
			return num;
		}
		
		return -1;
	}
	
	public static int GetAssetPathVariation(string path)
	{
		int pos = GetAssetPathVariationPos(path);
		
		if(pos == -1)
			return -1;
		
		return (int)path[pos] - 48;
	}
	
	/// <summary>
	/// Scans backwards for a dot, a digit and a dot, and returns the digit's index, so the
	/// rightmost marker wins: "Rail.2.asstbndl" gives 5. Null or no marker gives -1.
	/// </summary>
	public static int GetAssetPathVariationPos(string path)
	{
		// sanity
		if(path == null)
			return -1;
		
		// get what it should be
		int read = path.Length;
		while(--read >= 3)
		{
			if(path[read] != '.')
				continue;
			
			if(!char.IsNumber(path[read-1]))
				continue;
			
			if(path[read-2] != '.')
				continue;
			
			// found
			return read-1;
		}
		
		return -1;
	}
	
	/// <summary>
	/// With a marker, its digit becomes var: var 3 turns "Rail.2.asstbndl" into "Rail.3.asstbndl".
	/// Otherwise var goes before the file name's first dot, giving "Dir/Rail.3.asstbndl"; with no
	/// dot, the method returns false and leaves the path unchanged.
	/// </summary>
	public static bool SetAssetPathVariation(string path, int var, out string result)
	{
		// get the location of the '.000'
		int loc = GetAssetPathVariationPos(path);
		if(loc != -1)
		{
			result = string.Format("{0}{1:000}{2}", path.Substring(0, loc), var.ToString(), path.Substring(loc+1));
			return true;
		}
		
		// get the location of the '.abc', 
		loc = path.IndexOf('.', path.LastIndexOf('/') + 1);
		if(loc != -1)
		{
			result = string.Format("{0}.{1:000}{2}", path.Substring(0, loc), var.ToString(), path.Substring(loc));
			return true;
		}
		
		// can't match
		result = path;
		return false;
	}
	
	/// <summary>
	/// Drops the digit and the dot after it: "Rail.2.asstbndl" becomes "Rail.asstbndl". With no
	/// marker, it returns false and leaves the path unchanged.
	/// </summary>
	public static bool RemoveAssetPathVariation(string path, out string result)
	{
		// get the location of the '.000'
		int loc = GetAssetPathVariationPos(path);
		if(loc == -1)
		{
			result = path;
			return false;
		}
		
		int end = path.IndexOf('.', loc+1);
		
		result = path.Substring(0, loc) + path.Substring(end + 1);
		return true;
	}
	#endregion
	#region Validation
	/// <summary>
	/// Covers every loaded theme, or only theme when given, and the files containing ".asstbndl"
	/// that start with match when given. Only GameObjects with an IValidatable below them are
	/// counted.
	/// </summary>
	public static void ValidateResManResources(string match = null, string theme = null)
	{
		float time = Time.realtimeSinceStartup;
		
		ResourceMan.ResMan man = ResourceMan.ResMan.Instance;
		string[] themes = man.GetListOfLoadedThemes();
		int count = 0;
		
		List<System.Exception> errors = new List<System.Exception>();
		List<Object> errorCovering = new List<Object>();

		List<string> validatedThemes = new List<string>();
		
		for(int i = 0; i < themes.Length; i++)
		{
			// only validate one theme?
			if(theme != null && theme != themes[i])
					continue;
		
			string[] assetNames;
			if(!man.TryGetLoadedThemeFiles(themes[i], out assetNames))
				continue;
			
			for(int j = 0; j < assetNames.Length; j++)
			{
				if(!assetNames[j].Contains(".asstbndl"))
					continue;
			
				// only validate one asset?
				if(match != null && !assetNames[j].StartsWith(match))
					continue;
				
				Object o = man.LoadObjectWithTheme<Object>(themes[i], assetNames[j]);
				GameObject obj = o as GameObject;
					
				if((obj != null) && (GameObject_GetInterfacesInChildren.GetInterfacesInChildren<ValidationUtility.IValidatable>(obj, true).Count > 0))
				{
					GameObject temp;
					
					try
					{
						// Checks run on a copy. A ValidationException during instantiation is
						// recorded against the asset, which is then skipped.
						temp = GameObject.Instantiate(obj) as GameObject;
					}
					catch(ValidationException e)
					{
						errors.Add(e);
						errorCovering.Add(obj);
						continue;
					}
					
					List<ValidationUtility.IValidatable> find = 
					GameObject_GetInterfacesInChildren.GetInterfacesInChildren<ValidationUtility.IValidatable>(temp, true);
					for(int k = 0; k < find.Count; k++)
					{
						try
						{
							find[k].RunValidation();
						}
						catch(System.Exception e)
						{
							errors.Add(e);
							errorCovering.Add(o);
						}
					}
					
					// Destroy is deferred and not allowed outside play mode, so edit-mode runs
					// destroy the copy at once.
					if(Application.isEditor && !Application.isPlaying)
						GameObject.DestroyImmediate(temp);
					else
						GameObject.Destroy(temp);
					
					count++;
					
					if(!validatedThemes.Contains(themes[i]))
						validatedThemes.Add(themes[i]);
				}
			}
		}
		
		// Unload (restore memory)
		Resources.UnloadUnusedAssets();
		
		float totalTime = Time.realtimeSinceStartup - time;
		
		// Print Each Error
		for(int i = 0; i < errors.Count; i++)
		{
			// errors and errorCovering grow together, so index i pairs an exception with the asset
			// to highlight.
			Debug.LogError("Track System Validation Exception : " + errors[i].Message, errorCovering[i]);
		}
		
		string themeList = string.Empty;
		for(int i = 0; i < validatedThemes.Count; i++)
		{
			themeList += validatedThemes[i] + ", ";
		}
		
		string result = string.Format("Finished {0} in {1} seconds\n {2} Errors\n {3} Validated Models\nValidated Themes:[{4}]",
			(errors.Count > 0 ? "with Errors" : "Successfully"),
			totalTime.ToString("#.00000"), errors.Count, count, validatedThemes.Count, themeList);
		
		if(!string.IsNullOrEmpty(match))
			result += ", With Match: " + match;
		
		if(errors.Count == 0)
			Debug.Log(result);
		else
			Debug.LogError(result);
	}
	
	/// <summary>
	/// Runs the same checks over a given list. With instantiate false, validators run on the passed
	/// objects themselves and nothing is destroyed.
	/// </summary>
	public static void ValidateObjects<T>(IList<T> resources, bool instantiate, bool quiet) where T : Object
	{
		float time = Time.realtimeSinceStartup;
		
		List<System.Exception> errors = new List<System.Exception>();
		List<Object> errorCovering = new List<Object>();
		
		int count = 0;
		for(int i = 0; i < resources.Count; i++)
		{
			Object o = resources[i];
			GameObject obj = o as GameObject;
				
			if((obj != null) && (GameObject_GetInterfacesInChildren.GetInterfacesInChildren<ValidationUtility.IValidatable>(obj, true).Count > 0))
			{
				GameObject test;
				if(instantiate )
					test = GameObject.Instantiate(obj) as GameObject;
				else
					test = obj;
				
				List<ValidationUtility.IValidatable> find = 
				GameObject_GetInterfacesInChildren.GetInterfacesInChildren<ValidationUtility.IValidatable>(test, true);
				for(int k = 0; k < find.Count; k++)
				{
					try
					{
						find[k].RunValidation();
					}
					catch(System.Exception e)
					{
						errors.Add(e);
						errorCovering.Add(o);
					}
				}
				
				if(instantiate)
				{
					if(Application.isEditor && !Application.isPlaying)
						GameObject.DestroyImmediate(test);
					else
						GameObject.Destroy(test);
				}
				
				count++;
			}
		}
		
		// Unload (restore memory)
		Resources.UnloadUnusedAssets();
		
		float totalTime = Time.realtimeSinceStartup - time;
		
		// Print Each Error
		for(int i = 0; i < errors.Count; i++)
		{
			Debug.LogError("Track System Validation Exception : " + errors[i].Message, errorCovering[i]);
		}
		
		// quiet hides only the summary of a clean run; a run with errors always logs it.
		if(!quiet || errors.Count > 0)
		{
			
			string result = string.Format("Finished {2} models in {0}s with {1} errors",
				totalTime.ToString("#.00000"),
				errors.Count,
				count);
			
			if(errors.Count == 0)
				Debug.Log(result);
			else
				Debug.LogError(result);
		}
	}
	#endregion
	
	#region moved from FFBundleManager
	
	public static UnityEngine.Object TryGetPrefab(UnityEngine.Object asset)
	{
		return asset;
	}

	public static string TryGetPrefabPath(UnityEngine.Object asset)
	{
		if(asset == null) {
			return null;
		}
		return asset.name;
	}
	#endregion
	#endregion
}
