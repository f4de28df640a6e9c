/*
 * Moves this object each frame to the leading edge of a progress bar's fill, plus `m_Offset`.
 * `Start` caches the bar's `UIWidget` for its size. `Update` scales that width or height by the
 * bar's value, then adds it to, or subtracts it from, a world corner of the foreground widget
 * chosen by fill direction.
 */
using UnityEngine;

public class UIFollowFill : MonoBehaviour 
{
	[SerializeField] private UIProgressBar m_ProgressBar;
	[SerializeField] private Vector3 m_Offset;

	private UIWidget mFillWidget;
	private Vector3 mProgressValue;

	private void Start()
	{
		// Must run before `Update` reads `mFillWidget`.
		mFillWidget = m_ProgressBar.GetComponent<UIWidget>();
	}

	private void Update()
	{
		switch(m_ProgressBar.fillDirection)
		{
			case UIProgressBar.FillDirection.LeftToRight:
				// For example, a width of 200 and a value of 0.25 give an x of 50 added to corner
				// 0 (bottom-left). The fill widget's world centre y is added as well.
				mProgressValue = new Vector3(mFillWidget.width * m_ProgressBar.value, mFillWidget.worldCenter.y, 0);
				transform.position = m_ProgressBar.foregroundWidget.worldCorners[0] + mProgressValue + m_Offset;
				break;

			case UIProgressBar.FillDirection.RightToLeft:
				mProgressValue = new Vector3(mFillWidget.width * m_ProgressBar.value, mFillWidget.worldCenter.y, 0);
				// Corner 2 is the top-right, so right-to-left fill measures back from the right
				// edge.
				transform.position = m_ProgressBar.foregroundWidget.worldCorners[2] - mProgressValue + m_Offset;
				break;

			case UIProgressBar.FillDirection.BottomToTop:
				mProgressValue = new Vector3(mFillWidget.worldCenter.x, mFillWidget.height * m_ProgressBar.value, 0);
				transform.position = m_ProgressBar.foregroundWidget.worldCorners[0] + mProgressValue + m_Offset;
				break;

			case UIProgressBar.FillDirection.TopToBottom:
				mProgressValue = new Vector3(mFillWidget.worldCenter.x, mFillWidget.height * m_ProgressBar.value, 0);
				// Corner 1 is the top-left, so the height share is subtracted downward from the
				// top.
				transform.position = m_ProgressBar.foregroundWidget.worldCorners[1] - mProgressValue + m_Offset;
				break;	
		}
	}
}
