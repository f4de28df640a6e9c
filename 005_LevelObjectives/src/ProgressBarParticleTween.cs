/*
 * Moves a particle root along the filled part of a progress bar each frame, between 0 and
 * m_MaxWidth times the bar's value on local x. Forward mode runs from 0 toward the fill end and
 * reverse mode runs the other way. At the far end the root either jumps back to the start or, with
 * ping-pong, turns round by flipping dir.
 */
using UnityEngine;

public class ProgressBarParticleTween : MonoBehaviour
{
	[SerializeField]
	private UIProgressBar m_Progressbar;

	[SerializeField]
	private Transform m_ParticlesRoot;

	[SerializeField]
	private float m_Speed;

	[SerializeField]
	private bool m_Reverse;

	[SerializeField]
	private bool m_PingPong;

	[SerializeField]
	private float m_MaxWidth;

	[SerializeField]
	private bool m_ActiveOnAwake;

	/// <summary>
	/// 1 moves in the mode's main direction; -1 is the return leg of a ping-pong.
	/// </summary>
	private float dir = 1f;

	public ProgressBarParticleTween()
	{
	}

	public bool Active
	{
		get
		{
			return base.gameObject.activeInHierarchy;
		}
		set
		{
			// Only a switch from inactive to active resets the direction and puts the particles at
			// the start end: 0 going forward, the fill end in reverse.
			if (this.Active != value && value)
			{
				this.dir = 1f;
				this.m_ParticlesRoot.transform.localPosition = ((!this.m_Reverse) ? Vector3.zero : (base.transform.right * (this.m_MaxWidth * this.m_Progressbar.value)));
			}
			base.gameObject.SetActive(value);
		}
	}

	private void Awake()
	{
		this.Active = this.m_ActiveOnAwake;
	}

	private void Update()
	{
		Vector3 localPosition = this.m_ParticlesRoot.transform.localPosition;
		if (this.m_Reverse)
		{
			localPosition -= base.transform.right * this.m_Speed * Time.deltaTime * this.dir;
			// With m_MaxWidth 2 and a bar value of 0.5, the range is 0 to 1 on local x.
			if (localPosition.x < 0f)
			{
				if (this.m_PingPong)
				{
					localPosition.x = 0f;
					this.dir = -1f;
				}
				else
				{
					localPosition.x = this.m_MaxWidth * this.m_Progressbar.value;
				}
			}
			else if (localPosition.x > this.m_MaxWidth * this.m_Progressbar.value)
			{
				localPosition.x = this.m_MaxWidth * this.m_Progressbar.value;
				this.dir = 1f;
			}
		}
		else
		{
			localPosition += base.transform.right * this.m_Speed * Time.deltaTime * this.dir;
			if (localPosition.x > this.m_MaxWidth * this.m_Progressbar.value)
			{
				if (this.m_PingPong)
				{
					localPosition.x = this.m_MaxWidth * this.m_Progressbar.value;
					this.dir = -1f;
				}
				else
				{
					localPosition.x = 0f;
				}
			}
			else if (localPosition.x < 0f)
			{
				localPosition.x = 0f;
				this.dir = 1f;
			}
		}
		this.m_ParticlesRoot.transform.localPosition = localPosition;
	}

	private void OnDrawGizmos()
	{
		Color color = Gizmos.color;
		Gizmos.color = Color.red;
		Gizmos.DrawSphere(base.transform.position, 0.015f);
		Gizmos.color = Color.green;
		// The green sphere marks the current fill end and the red one marks the origin.
		Vector3 center = base.transform.TransformPoint(Vector3.right * this.m_MaxWidth * this.m_Progressbar.value);
		Gizmos.DrawSphere(center, 0.015f);
		Gizmos.color = color;
	}
}
