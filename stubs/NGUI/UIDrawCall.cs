// Stand-in for NGUI's UIDrawCall: only its clipping modes; nothing is drawn.
using UnityEngine;

public class UIDrawCall : MonoBehaviour
{
	public enum Clipping : int
	{
		None = 0,
		TextureMask = 1,
		SoftClip = 3,
		ConstrainButDontClip = 4,
	}
}
