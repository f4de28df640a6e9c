/*
 * Holds a size value and a UITexture reference set in the inspector; enabling or disabling the
 * component runs no code.
 */
using UnityEngine;

public class BlurredUITextureController : MonoBehaviour
{
    [SerializeField]
    private int m_Size;

    [SerializeField]
    private UITexture m_BlurredBackground;
	
	private void OnEnable()
	{
	}
	
	private void OnDisable()
	{
	}
}
