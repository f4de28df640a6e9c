/*
 * Scrolls the material's texture offset vertically, moving by m_Offset units per second of game
 * time.
 */
using UnityEngine;

public class Lightning : MonoBehaviour
{
    [Header(("ShockWave"))]
	public Material m_Lightning_T;
    public float m_Offset;

	private void Update()
	{
        m_Lightning_T.SetTextureOffset(ScrambledStrings.S_375764803, new Vector2(0, m_Offset * Time.time));
	}
}
