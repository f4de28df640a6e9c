// Stand-in for NGUI's UISlider: a progress bar the player can drag; here its value is set by code.
public class UISlider : UIProgressBar
{
}
