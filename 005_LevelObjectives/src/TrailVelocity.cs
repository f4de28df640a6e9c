/*
 * Each LateUpdate, optionally moves this particle object to the player's skateboard position and
 * sets the particle start speed to the player's current velocity plus m_Offset; rotation is reset
 * once in Awake.
 */
using UnityEngine;

public class TrailVelocity : MonoBehaviour 
{
	public bool m_Parient;	
	public bool m_UpdateVelocity;
	public float m_Offset;
	ParticleSystem mPS;
	
	Transform mTransform;
	
	void Awake()
	{
		mTransform = GetComponent<Transform>();
		mTransform.rotation = Quaternion.identity;
		mPS = GetComponent<ParticleSystem>();
	}
	
	void LateUpdate()
	{
		if(m_Parient)
		{
			mTransform.position = PlayerController.Instance.SkateboardTransform.position;
		}
		
		if(m_UpdateVelocity)
		{
			mPS.startSpeed = PlayerController.Instance.CurrentVelocity + m_Offset;
		}
	}
}
