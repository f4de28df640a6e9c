using System;
using UnityEngine;

/// <summary>
/// The star of a star chase objective. While activated it waits on the track ahead of the player;
/// if the player runs past it, it moves on ahead again, and when the player runs into it, it is
/// collected. It needs a trigger collider on its own object.
/// </summary>
public class StarChaseController : SingletonMonoBehaviour<StarChaseController>
{
	[Tooltip("How far ahead of the player the star is put.")]
	[SerializeField] float m_LeadDistance = 80f;
	[Tooltip("How far the player can get past the star before it moves on ahead.")]
	[SerializeField] float m_PassDistance = 5f;
	[Tooltip("Height of the star above the player.")]
	[SerializeField] float m_Height = 1.5f;

	public event Action OnStarMoved;
	public event Action OnStarCollected;

	bool m_Activated;
	Collider m_Trigger;
	Renderer[] m_Renderers;

	/// <summary>
	/// Shows the star ahead of the player, or hides it.
	/// </summary>
	public bool Activated
	{
		get { return m_Activated; }
		set
		{
			m_Activated = value;
			ShowStar(value);
			if (value)
			{
				PlaceStarAhead();
			}
		}
	}

	public override void Awake()
	{
		base.Awake();
		m_Trigger = GetComponent<Collider>();
		m_Renderers = GetComponentsInChildren<Renderer>(true);
		ShowStar(m_Activated);
	}

	void Update()
	{
		if (!m_Activated)
		{
			return;
		}

		// The track runs along z, forwards or backwards with the player's direction.
		if (Vector3.Dot(m_Transform.position - PlayerPosition(), RunDirection()) < -m_PassDistance)
		{
			PlaceStarAhead();
			if (OnStarMoved != null)
			{
				OnStarMoved();
			}
		}
	}

	void OnTriggerEnter(Collider other)
	{
		if (m_Activated && other.transform.root == SingletonMonoBehaviour<PlayerController>.Instance.transform)
		{
			m_Activated = false;
			ShowStar(false);
			if (OnStarCollected != null)
			{
				OnStarCollected();
			}
		}
	}

	void PlaceStarAhead()
	{
		m_Transform.position = PlayerPosition() + RunDirection() * m_LeadDistance + Vector3.up * m_Height;
	}

	void ShowStar(bool show)
	{
		if (m_Trigger != null)
		{
			m_Trigger.enabled = show;
		}
		if (m_Renderers != null)
		{
			for (int i = 0; i < m_Renderers.Length; i++)
			{
				m_Renderers[i].enabled = show;
			}
		}
	}

	static Vector3 PlayerPosition()
	{
		return SingletonMonoBehaviour<PlayerController>.Instance.m_MiderelTransform.position;
	}

	static Vector3 RunDirection()
	{
		return SingletonMonoBehaviour<GameController>.Instance.ForwardsMode ? Vector3.forward : Vector3.back;
	}
}
