/*
 * Editor tooling for a parent object whose children are track layers. index selects one child,
 * which CycleLayerActive shows while hiding the rest. The Cycle methods step or search through the
 * children with wrap-around and update index, currentName and searchCount. The other public
 * methods are batch edits over every child layer: snapping pickup path offsets, building stepped
 * collision from stepCurve, adding respawn models, cloning tutorial layers and shifting objects
 * between lanes. Awake deactivates the whole object, child layers included.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;

public class LayerDevelopmentHelper : MonoBehaviour
{
	/// <summary>
	/// Position of the selected child under this transform; several methods read GetChild(index),
	/// so it must stay below childCount.
	/// </summary>
	public int index;

	public string currentName;

	public int shadowCount;

	public bool recieveShadowActive;

	public bool castShadowActive;

	public bool layerSpecificOverride;

	public float searchDifficulty;

	public bool nameOverride;

	public bool objOverride;

	public bool categoryOverride;

	private bool foundFirst;

	/// <summary>
	/// Number of matches found by the most recent search call; each search resets it to zero before
	/// counting.
	/// </summary>
	public int searchCount;

	[EnumFlags(typeof(LayerCategory))]
	public LayerCategory searchCategoryInclude;

	public int targetLayer;

	private void Awake()
	{
		base.gameObject.SetActive(false);
	}

	/// <summary>
	/// Exactly one child ends up active, the one at index; an index outside 0..childCount-1 leaves
	/// every child inactive.
	/// </summary>
	private void CycleLayerActive()
	{
		for (int i = 0; i < base.transform.childCount; i++)
		{
			GameObject ob = base.transform.GetChild(i).gameObject;
			ob.SetActive(i == index);
		}
	}

	/// <summary>
	/// Advances with wrap-around: with 3 children, index 2 becomes 0. Needs at least one child,
	/// because currentName reads GetChild(index) afterwards.
	/// </summary>
	public void CycleNext()
	{
		index++;
		if (index >= base.transform.childCount)
		{
			index = 0;
		}
		CycleLayerActive();
		currentName = base.transform.GetChild(index).gameObject.name;
	}

	public void CyclePrevious()
	{
		index--;
		if (index < 0)
		{
			index = base.transform.childCount - 1;
		}
		CycleLayerActive();
		currentName = base.transform.GetChild(index).gameObject.name;
	}

	public string searchName = string.Empty;

	/// <summary>
	/// Walks the children once, starting after the current one and ending on it: with 4 children
	/// and index 2 it checks 3, 0, 1, 2. The first layer whose name contains searchName becomes the
	/// selection, and searchCount totals all matches. An empty searchName matches nothing, and the
	/// test is case-sensitive.
	/// </summary>
	public void CycleNameNext()
	{
		searchCount = 0;
		foundFirst = false;
		int csr3 = index;
		int i = 0;
		while (i++ < base.transform.childCount)
		{
			csr3++;
			if (csr3 >= base.transform.childCount)
			{
				csr3 = 0;
			}
			TrackLayer layer = base.transform.GetChild(csr3).GetComponent<TrackLayer>();
			if (layer != null && layer.name.Contains(searchName) && searchName != string.Empty)
			{
				if (!foundFirst)
				{
					foundFirst = true;
					index = csr3;
					CycleLayerActive();
					currentName = layer.name;
				}
				searchCount++;
			}
		}
	}

	/// <summary>
	/// The loop runs childCount - 1 times, so unlike CycleNameNext it skips the current child: with
	/// 4 children and index 2 it checks 1, 0, 3. searchCount can therefore differ by one between
	/// the two directions.
	/// </summary>
	public void CycleNamePrevious()
	{
		searchCount = 0;
		foundFirst = false;
		int csr3 = index;
		int i = base.transform.childCount - 1;
		while (i-- > 0)
		{
			csr3--;
			if (csr3 < 0)
			{
				csr3 = base.transform.childCount - 1;
			}
			TrackLayer layer = base.transform.GetChild(csr3).GetComponent<TrackLayer>();
			if (layer != null && layer.name.Contains(searchName) && searchName != string.Empty)
			{
				if (!foundFirst)
				{
					foundFirst = true;
					index = csr3;
					CycleLayerActive();
					currentName = layer.name;
				}
				searchCount++;
			}
		}
	}

	public string searchObj = string.Empty;

	/// <summary>
	/// Predicate for the object searches. An empty searchObj is contained in every name, so it
	/// matches any layer.
	/// </summary>
	private bool SearchTransformName(Transform tform)
	{
		return tform.name.Contains(searchObj);
	}

	/// <summary>
	/// A layer matches when its own transform or any descendant, inactive ones included, has a name
	/// containing searchObj. Visiting order and wrap-around follow CycleNameNext.
	/// </summary>
	public void CycleObjNext()
	{
		searchCount = 0;
		foundFirst = false;
		int csr3 = index;
		int i = 0;
		while (i++ < base.transform.childCount)
		{
			csr3++;
			if (csr3 >= base.transform.childCount)
			{
				csr3 = 0;
			}
			TrackLayer layer = base.transform.GetChild(csr3).GetComponent<TrackLayer>();
			if (!(layer == null) && layer.GetComponentsInChildren<Transform>(true).Where(SearchTransformName).Count() > 0)
			{
				if (!foundFirst)
				{
					foundFirst = true;
					index = csr3;
					CycleLayerActive();
					currentName = layer.name;
				}
				searchCount++;
			}
		}
	}

	/// <summary>
	/// Visits every child except the current one, as CycleNamePrevious does.
	/// </summary>
	public void CycleObjPrevious()
	{
		searchCount = 0;
		foundFirst = false;
		int csr3 = index;
		int i = base.transform.childCount - 1;
		while (i-- > 0)
		{
			csr3--;
			if (csr3 < 0)
			{
				csr3 = base.transform.childCount - 1;
			}
			TrackLayer layer = base.transform.GetChild(csr3).GetComponent<TrackLayer>();
			if (!(layer == null) && layer.GetComponentsInChildren<Transform>(true).Where(SearchTransformName).Count() > 0)
			{
				if (!foundFirst)
				{
					foundFirst = true;
					index = csr3;
					CycleLayerActive();
					currentName = layer.name;
				}
				searchCount++;
			}
		}
	}

	/// <summary>
	/// Matching compares the two enum values as strings rather than as bits: a layer matches when
	/// the text of its categoryFlags contains the text of searchCategoryInclude.
	/// </summary>
	public void CycleCategoryNext()
	{
		searchCount = 0;
		foundFirst = false;
		int csr3 = index;
		int i = 0;
		while (i++ < base.transform.childCount)
		{
			csr3++;
			if (csr3 >= base.transform.childCount)
			{
				csr3 = 0;
			}
			TrackLayer layer = base.transform.GetChild(csr3).GetComponent<TrackLayer>();
			if (!(layer == null) && layer.categoryFlags.ToString().Contains(searchCategoryInclude.ToString()))
			{
				if (!foundFirst)
				{
					foundFirst = true;
					index = csr3;
					CycleLayerActive();
					currentName = layer.name;
				}
				searchCount++;
			}
		}
	}

	/// <summary>
	/// Uses the same string test as CycleCategoryNext, over every child except the current one.
	/// </summary>
	public void CycleCategoryPrevious()
	{
		searchCount = 0;
		foundFirst = false;
		int csr3 = index;
		int i = base.transform.childCount - 1;
		while (i-- > 0)
		{
			csr3--;
			if (csr3 < 0)
			{
				csr3 = base.transform.childCount - 1;
			}
			TrackLayer layer = base.transform.GetChild(csr3).GetComponent<TrackLayer>();
			if (!(layer == null) && layer.categoryFlags.ToString().Contains(searchCategoryInclude.ToString()))
			{
				if (!foundFirst)
				{
					foundFirst = true;
					index = csr3;
					CycleLayerActive();
					currentName = layer.name;
				}
				searchCount++;
			}
		}
	}

	/// <summary>
	/// Counts TrackObjectData components under the selected child, inactive ones included, whose
	/// modelPrefabPath contains the spark prefab path. Returns 0 when there are no children.
	/// </summary>
	public int GetLayerSparkCount()
	{
		int sparkCount = 0;
		GameObject obCompare = null;
		if (base.transform.childCount > 0)
		{
			obCompare = base.transform.GetChild(index).gameObject;
			TrackObjectData[] _objects = obCompare.GetComponentsInChildren<TrackObjectData>(true);
			foreach (TrackObjectData obj in _objects)
			{
				if (obj.modelPrefabPath.Contains("Particle/Pickups/Spark_01_D"))
				{
					sparkCount++;
				}
			}
		}
		return sparkCount;
	}

	/// <summary>
	/// Counts every StartObjectData under the selected child, inactive ones included; returns 0
	/// when there are no children.
	/// </summary>
	public int GetLayerStartPointCount()
	{
		int startCount = 0;
		GameObject obCompare = null;
		if (base.transform.childCount > 0)
		{
			obCompare = base.transform.GetChild(index).gameObject;
			StartObjectData[] _objects = obCompare.GetComponentsInChildren<StartObjectData>(true);
			foreach (StartObjectData obj in _objects)
			{
				startCount++;
			}
		}
		return startCount;
	}

	/// <summary>
	/// Returns null when index is at or past childCount, or when the child has no TrackLayer.
	/// </summary>
	public TrackLayer GetCurrent()
	{
		TrackLayer tl = null;
		if (index < base.transform.childCount)
		{
			tl = base.transform.GetChild(index).gameObject.GetComponent<TrackLayer>();
		}
		return tl;
	}

	public void ApplyShadowChanges()
	{
		shadowCount = 0;
		for (int i = 0; i < base.transform.childCount; i++)
		{
			GameObject _object = base.transform.GetChild(i).gameObject;
			throw new System.Exception("layers stripped, this property was deprecated");
		}
		if (shadowCount == 0)
		{
			Debug.Log("No Changes!");
		}
		else
		{
			Debug.Log("Applied Shadow Changes to " + shadowCount + " objects!");
		}
	}

	/// <summary>
	/// Tolerance for CleanCoinPaths: a key snaps to a lane only when it lies strictly closer to it
	/// than this.
	/// </summary>
	public float keyValueRange = 0.2f;

	/// <summary>
	/// Set true by CleanCoinPaths after each layer and by RemovePickPlaceholders when it finishes.
	/// </summary>
	public bool applyVisuals;

	/// <summary>
	/// Snaps each X offset key within keyValueRange of a lane value (0, ±1.5, ±3) onto it; keys
	/// near no lane keep their value.
	/// </summary>
	public void CleanCoinPaths()
	{
		int numCurvesFixed = 0;
		int csr7;
		for (int i = 0; i < base.transform.childCount; i++)
		{
			GameObject currentLayer = base.transform.GetChild(i).gameObject;
			TrackLayer tl = currentLayer.GetComponent<TrackLayer>();
			PickupPathData[] objectDataArray = currentLayer.GetComponentsInChildren<PickupPathData>(true);
			foreach (PickupPathData pickupData in objectDataArray)
			{
				if (pickupData.splineOffsetCurveX != null)
				{
					Keyframe[] frames = new Keyframe[pickupData.splineOffsetCurveX.length];
					// Each key becomes a fresh Keyframe: value snapped or kept, time kept, finite
					// tangents negated and infinite ones kept. Lanes are tried in the order 0,
					// 1.5, 3, -1.5, -3. Example with range 0.2: 1.38 is 0.12 from 1.5 and becomes
					// 1.5, while 2.2 is near no lane and stays.
					for (csr7 = 0; csr7 < pickupData.splineOffsetCurveX.length; csr7++)
					{
						if (Mathf.Abs(pickupData.splineOffsetCurveX.keys[csr7].value) < keyValueRange)
						{
							numCurvesFixed++;
							Debug.Log(pickupData.splineOffsetCurveX.keys[csr7].time + " has a corrected value of " + pickupData.splineOffsetCurveX.keys[csr7].value);
							frames[csr7].value = 0f;
						}
						else if (Mathf.Abs(pickupData.splineOffsetCurveX.keys[csr7].value - 1.5f) < keyValueRange)
						{
							numCurvesFixed++;
							Debug.Log(pickupData.splineOffsetCurveX.keys[csr7].time + " has a corrected value of " + pickupData.splineOffsetCurveX.keys[csr7].value);
							frames[csr7].value = 1.5f;
						}
						else if (Mathf.Abs(pickupData.splineOffsetCurveX.keys[csr7].value - 3f) < keyValueRange)
						{
							numCurvesFixed++;
							Debug.Log(pickupData.splineOffsetCurveX.keys[csr7].time + " has a corrected value of " + pickupData.splineOffsetCurveX.keys[csr7].value);
							frames[csr7].value = 3f;
						}
						else if (Mathf.Abs(pickupData.splineOffsetCurveX.keys[csr7].value - -1.5f) < keyValueRange)
						{
							numCurvesFixed++;
							Debug.Log(pickupData.splineOffsetCurveX.keys[csr7].time + " has a corrected value of " + pickupData.splineOffsetCurveX.keys[csr7].value);
							frames[csr7].value = -1.5f;
						}
						else if (Mathf.Abs(pickupData.splineOffsetCurveX.keys[csr7].value - -3f) < keyValueRange)
						{
							numCurvesFixed++;
							Debug.Log(pickupData.splineOffsetCurveX.keys[csr7].time + " has a corrected value of " + pickupData.splineOffsetCurveX.keys[csr7].value);
							frames[csr7].value = -3f;
						}
						else
						{
							Debug.Log("Ignored Key value @ " + pickupData.splineOffsetCurveX.keys[csr7].time + " has a corrected value of " + pickupData.splineOffsetCurveX.keys[csr7].value);
							frames[csr7].value = pickupData.splineOffsetCurveX.keys[csr7].value;
						}
						frames[csr7].time = pickupData.splineOffsetCurveX.keys[csr7].time;
						if (float.IsInfinity(pickupData.splineOffsetCurveX.keys[csr7].inTangent))
						{
							frames[csr7].inTangent = pickupData.splineOffsetCurveX.keys[csr7].inTangent;
						}
						else
						{
							frames[csr7].inTangent = 0f - pickupData.splineOffsetCurveX.keys[csr7].inTangent;
						}
						if (float.IsInfinity(pickupData.splineOffsetCurveX.keys[csr7].outTangent))
						{
							frames[csr7].outTangent = pickupData.splineOffsetCurveX.keys[csr7].outTangent;
						}
						else
						{
							frames[csr7].outTangent = 0f - pickupData.splineOffsetCurveX.keys[csr7].outTangent;
						}
					}
					// Replaces the whole curve, so any key fields not copied above start from
					// their defaults.
					pickupData.splineOffsetCurveX = new AnimationCurve(frames);
				}
				// These use exact float equality: only a Y of exactly 4.5 or 0.5 is lowered by
				// 0.5.
				if (pickupData.splineOffsetPos.y == 4.5f)
				{
					pickupData.splineOffsetPos = new Vector2(pickupData.splineOffsetPos.x, 4f);
				}
				if (pickupData.splineOffsetPos.y == 0.5f)
				{
					pickupData.splineOffsetPos = new Vector2(pickupData.splineOffsetPos.x, 0f);
				}
			}
			// numCurvesFixed is not reset per layer, so each log shows the running total of
			// snapped keys so far.
			Debug.Log("Fixed # Curves" + numCurvesFixed);
			applyVisuals = true;
		}
	}

	public AnimationCurve stepCurve = new AnimationCurve();

	public float stepLength = 0.5f;

	/// <summary>
	/// Rebuilds a row of step objects. Any STEPS_CONTAINER child is destroyed, and the child named
	/// TEST_PLATFORM serves as the template (the last one if there are several). Copies are placed
	/// every stepLength along Z up to the time of stepCurve's last key. Needs that template and at
	/// least one key.
	/// </summary>
	public void GenerateCurvedCollision()
	{
		int i;
		GameObject stepModel = null;
		for (i = 0; i < base.transform.childCount; i++)
		{
			if (base.transform.GetChild(i).name == "TEST_PLATFORM")
			{
				stepModel = base.transform.GetChild(i).gameObject;
			}
			if (base.transform.GetChild(i).name == "STEPS_CONTAINER")
			{
				Object.DestroyImmediate(base.transform.GetChild(i).gameObject);
			}
		}
		float levelLength = stepCurve[stepCurve.length - 1].time;
		Debug.Log("level length" + levelLength);
		// Example: a last key at time 10 with stepLength 0.5 gives 20 steps, at Z 0, 0.5, ... 9.5.
		int steps = Mathf.RoundToInt(levelLength / stepLength);
		Debug.Log("steps required: " + steps);
		GameObject cont = new GameObject("STEPS_CONTAINER");
		cont.transform.SetParent(base.gameObject.transform);
		for (i = 0; i < steps; i++)
		{
			// Each copy keeps the template's local X, takes its height from stepCurve at its Z,
			// and is placed in world space before being parented.
			GameObject temp = Object.Instantiate(stepModel.gameObject, new Vector3(stepModel.transform.localPosition.x, stepCurve.Evaluate(stepLength * (float)i), stepLength * (float)i), Quaternion.identity);
			Vector2 firstVec = new Vector2(stepLength * (float)(i - 1), stepCurve.Evaluate(stepLength * (float)(i - 1)));
			Debug.Log("first" + firstVec);
			Vector2 secondVec = new Vector2(stepLength * (float)(i + 1), stepCurve.Evaluate(stepLength * (float)(i + 1)));
			Debug.Log("second" + secondVec);
			// The tilt comes from the chord between the curve points one step behind and one step
			// ahead, converted from radians to degrees. Atan2 takes the Z difference as its first
			// argument, so a flat curve gives Atan2(-2 * stepLength, 0) = -90 degrees.
			float angle = 57.29578f * Mathf.Atan2((firstVec - secondVec).x, (firstVec - secondVec).y);
			Debug.Log("angle" + angle);
			temp.transform.Rotate(angle, 0f, 0f);
			temp.transform.SetParent(cont.transform);
			temp.name = "STEP_" + i;
		}
	}

	public void RemovePickPlaceholders()
	{
		int removeCount = 0;
		int i;
		for (i = 0; i < base.transform.childCount; i++)
		{
			GameObject currentLayer = base.transform.GetChild(i).gameObject;
			currentLayer.GetComponent<TrackLayer>();
		}
		Debug.Log("Removed " + removeCount + " Pickup Placeholders!");
		applyVisuals = true;
	}

	public string removePickupPath;

	private bool RemovalPath(string name)
	{
		return name.Contains(removePickupPath);
	}

	public string addPickupPath;

	/// <summary>
	/// For each layer, forces its world position to zero and looks among the children of its first
	/// child for a name containing ObjectUtils_01_A to use as the model. The last match wins, and
	/// an error is logged for every child that does not match. It then clones that model once for
	/// each RespawnTriggerData in the layer.
	/// </summary>
	public void AddRespawnZoneModels()
	{
		int numAdded = 0;
		for (int j = 0; j < base.transform.childCount; j++)
		{
			GameObject currentLayer = base.transform.GetChild(j).gameObject;
			if (currentLayer.transform.position != Vector3.zero)
			{
				DebugUtil.LogError(currentLayer.name + " position is not zero!");
				currentLayer.transform.position = Vector3.zero;
			}
			currentLayer.GetComponent<TrackLayer>();
			GameObject responseModel = null;
			Transform tform = currentLayer.transform.GetChild(0).gameObject.transform;
			for (int k = 0; k < tform.transform.childCount; k++)
			{
				if (tform.GetChild(k).name.Contains("ObjectUtils_01_A"))
				{
					Debug.Log("Found " + "ObjectUtils_01_A");
					responseModel = tform.GetChild(k).gameObject;
					continue;
				}
				Debug.LogError("didn't find ObjectUtils_01_A");
			}
			RespawnTriggerData[] objectDataArray = currentLayer.GetComponentsInChildren<RespawnTriggerData>(true);
			foreach (RespawnTriggerData respawnData in objectDataArray)
			{
				GameObject respawnObject = Object.Instantiate(responseModel, new Vector3(respawnData.splineOffsetPos.x, respawnData.splineOffsetPos.y, respawnData.layerSplineDist), Quaternion.identity);
				respawnObject.transform.SetParent(currentLayer.transform.GetChild(0));
				// The offset shifts 2 to the left and down by half the trigger height: position
				// (0, 3) with size.y 2 gives (-2, 2).
				respawnObject.GetComponent<TrackObjectData>().splineOffsetPos = new Vector2(respawnData.splineOffsetPos.x - 2f, respawnData.splineOffsetPos.y - respawnData.size.y / 2f);
				respawnObject.GetComponent<TrackObjectData>().activeConfigs = respawnData.activeConfigs;
				numAdded++;
			}
		}
	}

	/// <summary>
	/// Acts only when the first child's name contains Tutorial. Each of the eight names then gets a
	/// clone of that child, named for example SegmentList_CityTutorial, which is appended as the
	/// last child and deactivated. Calling it again adds another full set.
	/// </summary>
	public void PrepareTutorialLevels()
	{
		string baseLayerName = "SegmentList_";
		string tutorialNameEnd = "Tutorial";
		string[] tutorialNames = new string[8] { "StreetsA", "Streets", "CityA", "City", "Park", "City_Drift", "Subway", "Subway_Drift" };
		for (int i = 0; i < tutorialNames.Length; i++)
		{
			GameObject layerObject = base.transform.GetChild(0).gameObject;
			if (layerObject.name.Contains("Tutorial"))
			{
				GameObject newObject = Object.Instantiate(layerObject);
				newObject.name = baseLayerName + tutorialNames[i] + tutorialNameEnd;
				newObject.transform.SetParent(base.gameObject.transform);
				TrackLayer layer = newObject.GetComponent<TrackLayer>();
				newObject.SetActive(false);
				// Only configurations whose name equals the tutorial name stay enabled; all others
				// are set to ignore.
				for (int s = 0; s < layer.configurationCount; s++)
				{
					if (layer.GetConfiguration(s).name == tutorialNames[i])
					{
						layer.GetConfiguration(s).ignore = false;
					}
					else
					{
						layer.GetConfiguration(s).ignore = true;
					}
				}
			}
		}
	}

	/// <summary>
	/// Moves objects off the outer lanes. EnemyBunny objects at X 3 go to 2.5, and any object at X
	/// -3, bunnies included, goes to -2.5. Both tests use exact float equality.
	/// </summary>
	public void RunCustomTask()
	{
		int removeCount = 0;
		for (int i = 0; i < base.transform.childCount; i++)
		{
			GameObject currentLayer = base.transform.GetChild(i).gameObject;
			currentLayer.GetComponent<TrackLayer>();
			TrackObjectData[] _objects = currentLayer.GetComponentsInChildren<TrackObjectData>(true);
			foreach (TrackObjectData obj in _objects)
			{
				if (obj.modelPrefabPath.Contains("EnemyBunny"))
				{
					if (obj.splineOffsetPos.x == 3f)
					{
						obj.splineOffsetPos = new Vector2(2.5f, obj.splineOffsetPos.y);
						removeCount++;
					}
					removeCount++;
				}
				if (obj.splineOffsetPos.x == -3f)
				{
					obj.splineOffsetPos = new Vector2(-2.5f, obj.splineOffsetPos.y);
					removeCount++;
				}
			}
		}
	}
}
