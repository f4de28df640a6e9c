/*
 * Animates a score label counting up to a target, showing copies of the label as blur during the
 * count and playing a start sound followed by a loop. CountUp starts two coroutines.
 * OnCountFinished runs either at the end of _Counting or through CompleteCountInstant; it stops
 * both coroutines, shows the exact final value and invokes the callback.
 */
using UnityEngine;
using System.Collections;

public class BlurCounter : MonoBehaviour
{
	[Header("-= Score Labels =-")]
	[SerializeField]
	private UILabel m_PrimaryLabel;
	[SerializeField]
	private UILabel[] m_BlurLabels;
	
	[Header("-= Alpha Controls =-")]
	[SerializeField, Range(0.0f, 1.0f)]
	private float m_AlphaNormal;
	[SerializeField, Range(0.0f, 1.0f)]
	private float m_AlphaCounting;
	
	[Header("-= Audio =-")]
	[SerializeField]
	private AudioSource m_ScoreCountStart;
	[SerializeField]
	private AudioSource m_ScoreCountLoop;
	
	private System.Action m_CompletionCallback;
	private int m_BaseValue;
	private int m_CounterTarget;
	private float m_TotalCountTime;
	private int m_NumberOfIncrements;
	private bool m_IsCounting = false;
	
	public void ShowValue(int value)
	{		
		m_PrimaryLabel.alpha = m_AlphaNormal;
		m_PrimaryLabel.text = value.ToString();
		
		for (int i = 0; i < m_BlurLabels.Length; ++i)
		{
			m_BlurLabels[i].gameObject.SetActive(false);
		}
	}
	
	public void CountUp(int startValue, int endValue, float countTime, System.Action onComplete, int numberChangesOnCount = 50)
	{
		if (m_PrimaryLabel == null)
		{
			Debug.LogError("No primary blur label");
			return;
		}
		
		m_CompletionCallback = onComplete;
		m_BaseValue = startValue;
		m_CounterTarget = endValue;
		m_TotalCountTime = countTime;
		m_NumberOfIncrements = numberChangesOnCount;
		m_IsCounting = true;
		
		if (countTime > 0.0f)
		{
			// Both coroutines are started by name; StopAllCoroutines in OnCountFinished ends them.
			StartCoroutine("_Counting");
			StartCoroutine("_CountAudio");
		}
		else
		{
			// A zero or negative time finishes at once and still invokes the callback.
			CompleteCountInstant(true);
		}
	}
	
	private IEnumerator _Counting()
	{
		m_PrimaryLabel.alpha = m_AlphaCounting;
		
		for (int i = 0; i < m_BlurLabels.Length; ++i)
		{
			m_BlurLabels[i].gameObject.SetActive(true);
		}
		
		// At most 50 steps. Example: a target of 1000 gives 50 passes of 20 each, every step
		// waiting countTime / 50.
		int numPasses = Mathf.Min(m_CounterTarget, 50);
		int passValue = Mathf.CeilToInt(Mathf.Max((float)m_CounterTarget / (float)numPasses, 1.0f));
		
		int total = m_BaseValue;
		float timePerStep = m_TotalCountTime / numPasses;
		while (total < m_CounterTarget)
		{
			// The Min keeps the last step from overshooting the target.
			total = Mathf.Min(total + passValue, m_CounterTarget);
			
			// Shortens numbers longer than 5 digits; the final label in OnCountFinished shows the
			// full number.
			m_PrimaryLabel.text = BigNumberUtils.Truncate(total, 9, 5);
			
			for (int i = 0; i < m_BlurLabels.Length; ++i)
			{
				m_BlurLabels[i].text = m_PrimaryLabel.text;
			}
			
			yield return new WaitForSeconds(timePerStep);
		}
		
		OnCountFinished();
	}
	
	private IEnumerator _CountAudio()
	{
		m_ScoreCountStart.gameObject.SetActive(true);
		
		float timeCounting = 0.0f;
		
		while (m_IsCounting)
		{
			timeCounting += Time.deltaTime;
			
			// Once the start clip's length has elapsed, switches to the looping source; this check
			// runs every frame until counting stops.
			if (timeCounting >= m_ScoreCountStart.clip.length)
			{
				m_ScoreCountStart.gameObject.SetActive(false);
				m_ScoreCountLoop.gameObject.SetActive(true);
			}
			
			yield return null;
		}
	}
	
	public void CompleteCountInstant(bool didComplete)
	{
		if (!didComplete)
		{
			// Clearing the callback first means skipping with didComplete false sends no
			// completion notice.
			m_CompletionCallback = null;
		}

		OnCountFinished();
	}
	
	private void OnCountFinished()
	{
		StopAllCoroutines();
		
		m_ScoreCountStart.gameObject.SetActive(false);
		m_ScoreCountLoop.gameObject.SetActive(false);

		m_PrimaryLabel.text = m_CounterTarget.ToString();
		
		m_PrimaryLabel.alpha = m_AlphaNormal;
		
		for (int i = 0; i < m_BlurLabels.Length; ++i)
		{
			m_BlurLabels[i].gameObject.SetActive(false);
		}
		
		m_IsCounting = false;
		
		if (m_CompletionCallback != null)
		{
			m_CompletionCallback();
		}
	}
}
