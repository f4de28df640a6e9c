/*
 * Shows a score label, replays every sling tween, and passes the score to onComplete after the
 * longest tween ends. Kill stops the coroutine that Init started and hides the object, so
 * onComplete is skipped if Kill runs first.
 */
using System.Collections;
using UnityEngine;

public class ScoreSlinger : MonoBehaviour
{
    public bool Active
    {
        get
        {
            return gameObject.activeInHierarchy;
        }
    }

    public void Init(float score, System.Action<float> onComplete)
    {
        gameObject.SetActive(true);
        coroutine = StartCoroutine(Animation(score, onComplete));
    }

    IEnumerator Animation(float score, System.Action<float> onComplete)
    {
        gameObject.SetActive(true);
        // Casting to long drops any fraction before formatting.
        m_label.text = UI.FormatScore((long)score);
        float longestDuration = 0;
        for(int i = 0; i < m_SlingTweens.Length; ++i)
        {
            m_SlingTweens[i].ResetToBeginning();
            m_SlingTweens[i].PlayForward();
            // The wait covers the latest finish: tweens with delay 0.2 and duration 0.5, and delay
            // 0 and duration 0.6, give 0.7 seconds.
            longestDuration = Mathf.Max(longestDuration, m_SlingTweens[i].delay + m_SlingTweens[i].duration);
        }
        yield return new WaitForSeconds(longestDuration);
        coroutine = null;
        if(onComplete != null)
            onComplete(score);
    }

    public void Kill()
    {
        if(coroutine != null)
        {
            StopCoroutine(coroutine);
            coroutine = null;
        }
        gameObject.SetActive(false);
    }

    [SerializeField] private UITweener[] m_SlingTweens;
    [SerializeField] private UILabel m_label;
    private Coroutine coroutine;
}
