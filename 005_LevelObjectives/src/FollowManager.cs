using UnityEngine;
using System.Collections.Generic;

public class FollowManager : SingletonMonoBehaviour<FollowManager>
{
	
	public class ScyllaFollow
	{
		public Vector3 m_Rotation;
		public Vector3 m_Position;
		public float m_Distance; // Segment distance
		
		public ScyllaFollow (Vector3 position, Vector3 rotation)
		{
			m_Position = position;
			m_Rotation = rotation;
		}
	}
	
	/// <summary>
	/// The trail of player positions with the newest first. Each entry's m_Distance is the gap to
	/// the entry after it.
	/// </summary>
	private List<ScyllaFollow> m_FollowPositions = new List<ScyllaFollow>(128);
	
	
	// Use this for initialization
	void Start ()
	{
		ResetMovement();
	}

	// Update is called once per frame
	void LateUpdate ()
	{
		
		if(PlayerController.Instance.GameRunning)
		{
			UpdatePositions();
		}
	}
	
	/// <summary>
	/// Shoves a new follow position into the list of movements calculated from miderel
	/// </summary>
	void UpdatePositions()
	{
		// A sample is recorded only after the player moves more than 1 unit, which keeps the
		// spacing roughly even. The list is capped at 17 entries.
		if(Vector3.Distance(PlayerController.Instance.m_MiderelTransform.position, m_FollowPositions[0].m_Position) > 1)
		{
			if(m_FollowPositions.Count > 16)
				m_FollowPositions.RemoveAt(m_FollowPositions.Count-1);
			
			m_FollowPositions.Insert(0, new ScyllaFollow(PlayerController.Instance.m_MiderelTransform.position, PlayerController.Instance.m_MiderelTransform.rotation.eulerAngles));
			m_FollowPositions[0].m_Distance = Vector3.Distance(m_FollowPositions[0].m_Position, m_FollowPositions[1].m_Position);
		}
	}
	
	/// <summary>
	/// Clears the movement and inserts a position behind the player
	/// its very important that anything that resets the game and member positions reset this movement
	/// otherwise errors will occur
	/// </summary>
	public void ResetMovement()
	{
		// Clear any past positions
		m_FollowPositions.Clear();
		
		// Initialise a first and second position behind the player
		m_FollowPositions.Add(new ScyllaFollow(PlayerController.Instance.m_MiderelTransform.position + new Vector3(0, 0, -20), PlayerController.Instance.m_MiderelTransform.rotation.eulerAngles));
		m_FollowPositions.Insert(0, new ScyllaFollow(PlayerController.Instance.m_MiderelTransform.position, PlayerController.Instance.m_MiderelTransform.rotation.eulerAngles));
		m_FollowPositions[0].m_Distance = Vector3.Distance(m_FollowPositions[0].m_Position, m_FollowPositions[1].m_Position);
	}
	
	/// <summary>
	/// Updates the distance of a single particle based on a positive distance
	/// Will be used to follow the player at the segment distance allowing followers to move along the movement lerp
	/// </summary>
	/// <param name="distance"></param>
	/// <param name="t"></param>
	public void UpdateDistance(float distance, Transform t)
	{
		// The total distance from the player position drops down as we traverse the follow seg path
		float totalDist 	= Vector3.Distance(PlayerController.Instance.m_MiderelTransform.position, m_FollowPositions[0].m_Position);
		
		// The lerp time between the matching positions
		float time 			= 0;
		
		// Traverse our positions, first comparing to the miderel postions since any dist under the first positions is 
		// just lerped between the position and miderel's position
		for(int i = 0; i < m_FollowPositions.Count; i++)
		{
			totalDist += m_FollowPositions[i].m_Distance;
			
			if(totalDist > distance)
			{
				// If this is the last one then we can't lerp anymore
				if(i >= m_FollowPositions.Count-1)
				{
                    // A distance beyond the end of the trail leaves the transform where it is.
                    return;
				}
				
				totalDist -= m_FollowPositions[i].m_Distance;
				// This is the fraction along segment i. For example, a 4-unit segment with 1 unit
				// remaining gives 0.25. A zero-length segment gives a division by zero.
				time = (1/m_FollowPositions[i].m_Distance) * (distance-totalDist);


                t.localPosition = Vector3.Lerp(m_FollowPositions[i].m_Position, 
			                                            m_FollowPositions[i+1].m_Position, time);


				Quaternion lookRotation = Quaternion.LookRotation (m_FollowPositions[i].m_Position - t.localPosition);
                // Blending 10% per frame smooths the turn, so it depends on the frame rate.
                t.localRotation = Quaternion.Lerp(t.localRotation, lookRotation, 0.1f);
				
				break;
			}
		}
	}
	
	void OnDrawGizmos ()
	{
	
		Gizmos.color = Color.yellow;
		
		
		
		if(m_FollowPositions != null && m_FollowPositions.Count > 1)
		{
		
			for(int i = 0; i < m_FollowPositions.Count; i++)
			{
				Gizmos.DrawSphere(m_FollowPositions[i].m_Position, 0.1f);
			}
		}

	}
}
