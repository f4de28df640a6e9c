/*
 * Before each combo is finalised, plays the score sound as many times as a curve gives for the
 * combo state.
 */
using UnityEngine;

public class ScoreSoundController : SingletonMonoBehaviour<ScoreSoundController>
{
    private void Start()
    {
        ScoreController.Instance.WillFinaliseCombo += (int previousCombo, int comboState) =>
        {
            int playCount = Mathf.RoundToInt(m_ScoreSoundCorrelation.Evaluate(comboState));
            for(int i = 0; i < playCount; ++i)
            {
                // Plays are m_Delay apart from now: a count of 3 with 0.1 sounds at 0, 0.1 and 0.2
                // seconds.
                Invoke("PlayScoreSound", m_Delay * i);
            }
        };
    }

    private void PlayScoreSound()
    {
        m_ScoreSound.Play(null);
    }

    [SerializeField] private AnimationCurve m_ScoreSoundCorrelation;
    [SerializeField] private FFPooledAudio.FFSoundMarker m_ScoreSound;
    [SerializeField] private float m_Delay;
}
