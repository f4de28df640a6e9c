/*
 * Collects data checks that report problems by throwing ValidationException with a message and a
 * source object. RunValidationCatchMultiple runs each IValidatable in turn and gathers those
 * exceptions, so one failure does not hide the rest, then logs them all together. The static
 * checks walk a GameObject hierarchy looking for mesh filters or skinned renderers with no mesh or
 * no vertices, and for null component entries. Each check builds a full list first and then throws
 * once with a combined message. IsTransformDescendant is a separate recursive search of a
 * transform's children.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Text;

public class ValidationUtility
{
	/// <summary>
	/// Implementers report failure by throwing ValidationException from RunValidation; returning
	/// normally means the object passed.
	/// </summary>
	public interface IValidatable
	{
		void RunValidation();
	}

	/// <summary>
	/// Runs all and reports errors at once
	/// </summary>
	/// <returns><c>true</c>, if no errors, <c>false</c> otherwise.</returns>
	public static bool RunValidationCatchMultiple(params IValidatable[] validatables)
	{
		List<ValidationException> errors = new List<ValidationException> ();
		for (int i = 0; i < validatables.Length; i++)
		{
			// Only ValidationException is caught, so any other exception type escapes and stops
			// the remaining validatables from running.
			try{
				validatables[i].RunValidation();
			}catch(ValidationException e){
				errors.Add (e);
			}
		}

		for (
			int i = 0;
			i < errors.Count;
			i++)
		{
			// Passing sourceObject as the log context lets Unity highlight that object when the
			// entry is selected; a null source is printed as "null".
			Debug.LogError ("VALIDATION ERROR: " + errors [i].Message + " \nSource:" + (errors[i].sourceObject != null ? errors[i].sourceObject.name : "null"),errors[i].sourceObject);
		}
		return errors.Count == 0;
	}

	/// <summary>
	/// This check is to pick up any bad meshes caused by 3DS Max export problems
	/// </summary>
	public static void CheckMissingMeshes(GameObject target){
		int missingMeshes = 0;
		StringBuilder msg = new StringBuilder ();
		// Passing true includes inactive children, so disabled parts of the hierarchy are checked
		// too.
		MeshFilter[] meshFilters = target.GetComponentsInChildren<MeshFilter> (true);
		for (int j = 0; j < meshFilters.Length; j++)
		{
			// A mesh that exists but has zero vertices is counted the same as a missing one.
			if (meshFilters [j].sharedMesh == null || meshFilters [j].sharedMesh.vertexCount == 0)
			{
				// Every name gets a trailing comma, e.g. "Body,Hat,".
				msg.Append (meshFilters [j].name+",");
				missingMeshes++;
			}
		}

		SkinnedMeshRenderer[] skinnedMeshRenderers = target.GetComponentsInChildren<SkinnedMeshRenderer> (true);
		for (int j = 0; j < skinnedMeshRenderers.Length; j++)
		{
			if (skinnedMeshRenderers [j].sharedMesh == null || skinnedMeshRenderers [j].sharedMesh.vertexCount == 0)
			{
				msg.Append (skinnedMeshRenderers [j].name+",");
				missingMeshes++;
			}
		}

		if (missingMeshes > 0)
		{
			UnityEngine.Object source = null;
			string gameObjectName = null;
			if(source == null){
				source = target;
			}
			if(string.IsNullOrEmpty(gameObjectName)){
				gameObjectName = target.name;
			}

			throw new ValidationException(string.Format("Question for code team: has mesh been forgotten on export?\nFound\n{0} mesh(es) failed validation on {1}.\nMeshes:\n{2}",
				missingMeshes,
				gameObjectName,
				msg),
				source);
		}
	}

	/// <summary>
	/// Depth-first: each direct child is compared, then searched recursively. Returns false when
	/// parent itself is target, since only children are compared.
	/// </summary>
	public static bool IsTransformDescendant(Transform parent,Transform target){
		for (int i = 0; i < parent.childCount; i++) {
			if(parent.GetChild(i) == target){
				return true;
			}

			if(IsTransformDescendant(parent.GetChild(i),target)){
				return true;
			}
		}

		return false;
	}

	public static void CheckMissingMonobehvaiours(GameObject target){
		List<string> missingBehaviourList = new List<string> ();
		// The whole hierarchy is scanned before deciding to throw, so one exception names every
		// offending object.
		CalculateMissingMonobehvaiours (target, ref missingBehaviourList);

		if (missingBehaviourList.Count > 0) {

			StringBuilder findings = new StringBuilder ();
			for (int i = 0; i < missingBehaviourList.Count; i++) {
				// Entries are numbered from zero with two digits, e.g. "#00", "#01".
				findings.Append ("\n#"+i.ToString("00")+" Target Game Object is '"+missingBehaviourList[i]+"'");
			}

			throw new ValidationException(string.Format("Found {0} missing MonoBehavaiour(s) while scanning {1} ! \nDetails: {2}",
				missingBehaviourList.Count,
				target.name,findings),target);
		}
	}

	public static void CalculateMissingMonobehvaiours(GameObject target,ref List<string> missingBehaviourList){
		Component[] comps = target.GetComponents<Component> ();
		int missingComponents = 0;
		foreach(Component comp in comps)
		{
			// Null entries in the component array are counted; the GameObject's name is added once
			// however many there are.
			if(comp == null)
				missingComponents++;
		}

		if (missingComponents > 0) {
			missingBehaviourList.Add (target.name);
		}

		Transform t = target.transform;
		for (int i = 0; i < t.childCount; i++) {
			// Recurses through every descendant, inactive ones included, appending names in
			// depth-first order.
			CalculateMissingMonobehvaiours(t.GetChild(i).gameObject,ref missingBehaviourList);
		}
	}
}
