using UnityEngine;

/// <summary>
/// Sounds shared by every level objective: a reveal, a completion and a rising set of progress
/// steps.
/// </summary>
[CreateAssetMenu(menuName = "Objectives/Global Objective Audio Data")]
public class GlobalObjectiveAudioData : ScriptableObject
{
	[SerializeField]
	private FFPooledAudio.FFSoundMarker m_SfxRevealed;

	[SerializeField]
	private FFPooledAudio.FFSoundMarker m_SfxCompleted;

	[SerializeField]
	private FFPooledAudio.FFSoundMarker[] m_SfxProgress;

	public FFPooledAudio.FFSoundMarker SfxRevealed
	{
		get { return m_SfxRevealed; }
	}

	public FFPooledAudio.FFSoundMarker SfxCompleted
	{
		get { return m_SfxCompleted; }
	}

	/// <summary>
	/// Steps past the last sound keep playing the last one; with no progress sounds nothing plays.
	/// </summary>
	public void PlayObjectiveProgressSfx(int step)
	{
		if (m_SfxProgress == null || m_SfxProgress.Length == 0)
		{
			return;
		}
		m_SfxProgress[Mathf.Clamp(step, 0, m_SfxProgress.Length - 1)].Play();
	}
}
