/// <summary>
/// Receives the focus and targeting changes of the swipe menu panel it sits on.
/// </summary>
public interface ISwipeMenuPanel
{
	void GainedFocus();
	void LostFocus();
	void GainedTargeting();
	void LostTargeting();
}
