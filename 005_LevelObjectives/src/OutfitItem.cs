/*
 * Exposes an outfit's serialized ball bones; when one is unassigned it logs to both the Unity
 * console and MoonBug but still returns null.
 */
using UnityEngine;

public class OutfitItem :MonoBehaviour 
{
	public string[] bones;

	[SerializeField] Transform p_BallBone;
	[SerializeField] Transform p_BallBoneFlying;

	public Transform ballBone 
	{
		get 
		{
			if (p_BallBone == null)  
			{
				Debug.LogError("Null ball bone detected");
				MoonBug.LogError("Null ball bone detected",false);
			}
		
			return p_BallBone;
		}
	}

	public Transform ballBoneFlying 
	{
		get 
		{
			if (p_BallBoneFlying == null)  
			{
				Debug.LogError("Null ball flying bone detected");
				MoonBug.LogError("Null ball flying bone detected",false);
			}
		
			return p_BallBoneFlying;
		}
	}
}
