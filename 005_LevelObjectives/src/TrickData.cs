/*
 * Holds the designer-authored settings for one trick as a ScriptableObject asset: its localised
 * name and optional reverse name, its kind, timing window and input, scoring and stamina cost,
 * animation and particle hooks, and IK offsets. Gameplay values are exposed through read-only
 * properties. The numeric economy and difficulty values sit in ObscuredFloat and ObscuredInt
 * fields, which keep them masked in memory, and each getter unmasks them by casting on read.
 */
using UnityEngine;
using UnityEngine.Serialization;
using CodeStage.AntiCheat.ObscuredTypes;

public class TrickData : ScriptableObject, ValidationUtility.IValidatable
{
	/// <summary>
	/// TriggerBase reads this kind and treats Grind and Manual as trick states that a trigger can
	/// require.
	/// </summary>
	public enum TrickType
	{
		Grind,
		Air,
		Manual,
		WallGrind
	}
	
	[UILocalisation] [SerializeField] string m_TrickName;
    /// <summary>
    /// This field is public as well as exposed through ReverseAlternative, so other code can also
    /// assign it directly.
    /// </summary>
    [UILocalisation] [SerializeField] public string m_ReverseAlternative;
	[SerializeField] bool m_UseReverseAlternative;
    [SerializeField] TrickData.TrickType m_TrickType;

    [HeaderAttribute("~ Difficulty ~")]
	[SerializeField] ObscuredFloat m_NormalizedTimeBlock;
	/// <summary>
	/// FormerlySerializedAs lets assets saved under the old field name m_InputTrigger still load
	/// into this field.
	/// </summary>
	[SerializeField] [FormerlySerializedAs("m_InputTrigger")] InputController.State m_DefaultInputTrigger;

    [SerializeField]
	[HeaderAttribute("~ Economy ~")]
	ObscuredFloat m_ImmediatePoints;
	[SerializeField] ObscuredFloat m_PointsPerMeter;
    [SerializeField] ObscuredInt m_StaminaCostImmediate;

    [HeaderAttribute("~ Visuals ~")]
	[SerializeField] bool m_OnNose = false;
	[SerializeField] string m_AnimName = null;    
    [SerializeField] string m_GrindParticleAnchor;
    [SerializeField] PlayerController.eAnimationPrefix m_AnimationGroup;

    [SerializeField]
    [HeaderAttribute("~ IK Weighting ~")]
    public Vector3 UphillOffset = Vector3.zero;
    [SerializeField]
    public Vector3 DownhillOffset = Vector3.zero;

    public string TrickName 
	{ 
		get 
		{
			return m_TrickName;
		} 
	}

    public string ReverseAlternative
    {
		get
		{
			return m_ReverseAlternative;
		}
    }

    public bool UseReverseAlternative
    {
		get
		{
			return m_UseReverseAlternative;
		}
    }

    public PlayerController.eAnimationPrefix AnimationGroup
    {
        get
        {
            return m_AnimationGroup;
        }
    }

    public InputController.State DefaultInputTrigger
	{
		get
		{
			return m_DefaultInputTrigger;
		}
	}

	public TrickData.TrickType Type
	{
		get
		{
			return m_TrickType;
		}
	}

	public bool OnNose
	{
		get
		{
			return m_OnNose;
		}
	}

	public string AnimName
	{
		get
		{
			return m_AnimName;
		}
	}

	public float ImmediatePoints
	{
		get
		{
			// The explicit cast unmasks the obscured value, and the other obscured getters below
			// work the same way.
			return ( float )m_ImmediatePoints;
		}
	}

	public float PointsPerMeter
	{
		get
		{
            return (float)m_PointsPerMeter;
        }
	}

	public float NormalizedTimeBlock
	{
		get
		{
            return ( float )m_NormalizedTimeBlock;
        }
	}

    public string GrindParticleAnchor
    {
        get
        {
            return m_GrindParticleAnchor;
        }
    }

    public int StaminaCostImmediate
    {
        get
        {
            return m_StaminaCostImmediate;
        }
    }
	
	public void RunValidation()
	{
	}
}
