/*
 * Removes or disables a game object when the detected performance level is below a configured
 * minimum. The mode chooses Awake or Start for the check, and the check waits for
 * OnDetectionComplete when detection is not finished yet.
 */
using UnityEngine;

[System.Serializable]
public class PerformanceThresholdData
{
	public PerformanceDetector.PerformanceLevel minimumLevel;
	[SerializeField]
	public bool iPhone = true;
	[SerializeField]
	public bool android = true;

	public bool CanEvaulateNow( )
	{
		return (SingletonMonoBehaviour<PerformanceDetector>.Instance != null && SingletonMonoBehaviour<PerformanceDetector>.Instance.isComplete);
	}

	public bool IsBelowThreshold( )
	{
		if (!CanEvaulateNow())
		{
			Debug.LogError("Performance Detector needs to be more complete before trying to evaluate results!");
		}
		
		// With android off, the object is removed whatever the level.
		if( !android )
		{
            return true;
		}
		// Levels compare by enum value: a MEDIUM (2) minimum against a detected LOW (1) counts as
		// below.
		if( (int)minimumLevel > (int)SingletonMonoBehaviour<PerformanceDetector>.Instance.performanceLevel )
		{
			return true;
		}
		return false;
	}
}

public class PerformanceThreshold : MonoBehaviour
{
	public enum Mode
	{
		DestroyOnAwake,
		DestroyOnStart,
		DisableOnStart
	}

	public Mode _mode;


	[SerializeField]
	public PerformanceThresholdData data;

	void Awake( )
	{
		if (this._mode == Mode.DestroyOnAwake)
		{
			this.runDetection();	
		}
	}

	void Start( )
	{
		if( _mode == Mode.DestroyOnStart || _mode == Mode.DisableOnStart )
		{
			this.runDetection();	
		}
	}

	private void runDetection()
	{
		if (this.data.CanEvaulateNow())
		{
			detectionComplete();	
		}
		else
		{
			SingletonMonoBehaviour<PerformanceDetector>.Instance.OnDetectionComplete += detectionComplete;
		}
    }

	private void detectionComplete()
	{
		// Unsubscribes first so the handler acts once, whether it is called directly or from the
		// event.
		SingletonMonoBehaviour<PerformanceDetector>.Instance.OnDetectionComplete -= detectionComplete;
		if( this.data.IsBelowThreshold() )
		{
			if( _mode == Mode.DisableOnStart )
			{
				this.gameObject.SetActive( false );
			}
			else
			{
				Destroy( this.gameObject );
			}
		}
	}
}
