/*
 * Mirrors an animated pose while an Animation plays: Update records whether it is playing, and
 * LateUpdate, which runs after the animation has posed the bones, snapshots every listed rotation
 * and writes mirrored values back. Paired bones swap their mirrored rotations; a bone without a
 * pair mirrors its own rotation and local position. The pairs come from the Auto-Find context
 * menu, which walks the hierarchy and pairs bones whose full paths differ by "prefix" versus
 * "suffix".
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class FFMirrorAnimation : MonoBehaviour 
{
	[SerializeField]
	private						MirrorMode m_MirrorMode;

	[SerializeField]
	private						MirrorDefinition[] m_MirrorDefs;
	
	[SerializeField]
	private						Animation m_AnimationController;

	private						bool isAnimating = false;
	
	void                        Update()
	{
		isAnimating = false;

		if (m_AnimationController)
		{
			isAnimating = m_AnimationController.isPlaying;
		}
	}

	void                        LateUpdate() 
	{
		if (!isAnimating)
		{
			return;
		}

		int i;
		// All rotations are cached before any are written, so each swap reads the animated pose,
		// not a value mirrored moments earlier; indexing the struct array updates the stored
		// element, not a copy.
		for(i = 0; i < m_MirrorDefs.Length; i++)
		{
			m_MirrorDefs[i].CacheInitRotations();
		}
		
		for(i = 0; i < m_MirrorDefs.Length; i++)
		{
			// The chosen axis component and w are negated: mode x turns (0.1, 0.2, 0.3, 0.9) into
			// (-0.1, 0.2, 0.3, -0.9), the same rotation as (0.1, -0.2, -0.3, 0.9), which is the
			// original reflected across the plane normal to X.
			var mirrorVector = new Vector3(
				m_MirrorMode != MirrorMode.x ? 1.0f : -1.0f,
				m_MirrorMode != MirrorMode.y ? 1.0f : -1.0f,
				m_MirrorMode != MirrorMode.z ? 1.0f : -1.0f);

			if (m_MirrorDefs[i].BoneB == null)
			{
				var rot = m_MirrorDefs[i].CachedRotationA;
				m_MirrorDefs[i].BoneA.localRotation = new Quaternion(rot.x * mirrorVector.x, rot.y * mirrorVector.y, rot.z * mirrorVector.z, rot.w * -1);

				var position = m_MirrorDefs[i].BoneA.localPosition;
				// Scale negates the chosen axis, e.g. mode x turns (1, 2, 3) into (-1, 2, 3);
				// paired bones keep their animated positions.
				position.Scale(mirrorVector);
				m_MirrorDefs[i].BoneA.localPosition = position;
			}
			else
			{
				var rotA = m_MirrorDefs[i].CachedRotationB;
				m_MirrorDefs[i].BoneA.localRotation = new Quaternion(rotA.x * mirrorVector.x, rotA.y * mirrorVector.y, rotA.z * mirrorVector.z, rotA.w * -1);

				var rotB = m_MirrorDefs[i].CachedRotationA;
				m_MirrorDefs[i].BoneB.localRotation = new Quaternion(rotB.x * mirrorVector.x, rotB.y * mirrorVector.y, rotB.z * mirrorVector.z, rotB.w * -1);
			}
		}
	}

	/// <summary>
	/// Auto-populate the definition fields.
	/// </summary>
	[ContextMenu("Auto-Find")]
	void AutoFind()
	{
		List<MirrorDefinition> list = new List<MirrorDefinition>(64);
		List<Transform> ignoreList = new List<Transform>(64);

		// ignoreList is shared by the whole walk, so a bone already taken as a counterpart is
		// skipped, subtree included, when reached.
		FindDefinitions(transform, ref list, ref ignoreList);
		m_MirrorDefs = list.ToArray();
	}
	
	void FindDefinitions(Transform bone, ref List<MirrorDefinition> output, ref List<Transform> ignoreList)
	{
		for (int i = 0; i < bone.childCount; i++)
		{
			Transform child = bone.GetChild(i);

			if (ignoreList.Contains(child))
			{
				continue;
			}

			Transform boneCounterpart = FindCounterpart(child);

			ignoreList.Add(child);
			if (boneCounterpart != null)
			{
				ignoreList.Add(boneCounterpart);
			}

			output.Add(new MirrorDefinition(child.name, child, boneCounterpart));
			FindDefinitions(child, ref output, ref ignoreList);
		}
	}
	
	Transform FindCounterpart(Transform original)
	{
		string currentPath = GetFullGameObjectPath(original);
		string pathCounterpart = currentPath;
		// Every "prefix" in the path is replaced, and GameObject.Find returns only active objects,
		// so an inactive counterpart counts as missing.
		if (currentPath.Contains("prefix"))
		{
			pathCounterpart = currentPath.Replace("prefix", "suffix");

			GameObject find = GameObject.Find(pathCounterpart);
			if (find != null)
			{
				return find.transform;
			}
		}

		return null;
	}

	/// <summary>
	/// Example: "Hand" under "Arm" under root "Rig" gives "/Rig/Arm/Hand".
	/// </summary>
	public static string GetFullGameObjectPath(Transform t)
	{
		string path = "/" + t.name;
		
		while(t.parent != null)
		{
			t = t.transform.parent;
			path = "/" + t.name + path;
		}

		return path;
	}

	/// <summary>
	/// Mirroring mode.
	/// </summary>
	public enum MirrorMode
	{
		x, y, z
	}

	[Serializable]
	public struct MirrorDefinition
	{
		[SerializeField]
		private string m_Name;

		[SerializeField]
		private Transform m_BoneA;

		[SerializeField]
		private Transform m_BoneB;

		private Quaternion m_RotationA;

		private Quaternion m_RotationB;

		public MirrorDefinition(string boneName, Transform boneA, Transform boneB)
		{
			if (boneA == null)
			{
				throw new ArgumentNullException("Bone A cannot be null!");
			}

			m_Name = boneName;
			m_BoneA = boneA;
			m_BoneB = boneB;
			m_RotationA = Quaternion.identity;
			m_RotationB = Quaternion.identity;
		}

		public string Name
		{
			get
			{
				return m_Name;
			}
		}

		public Transform BoneA
		{
			get
			{
				return m_BoneA;
			}
		}

		public Transform BoneB
		{
			get
			{
				return m_BoneB;
			}
		}

		public Quaternion CachedRotationA
		{
			get
			{
				return m_RotationA;
			}
		}

		public Quaternion CachedRotationB
		{
			get
			{
				return m_RotationB;
			}
		}

		public void CacheInitRotations()
		{
			if (m_BoneA != null)
			{
				m_RotationA = m_BoneA.localRotation;
			}

			if (m_BoneB != null)
			{
				m_RotationB = m_BoneB.localRotation;
			}
		}
	}
}
