/*
 * Flashes the assigned materials while a chosen pickup runs out. With more than 20% of its
 * duration left they stay opaque white; below that their alpha flips between 1 and 0 every 0.05
 * seconds, so with a 10 second duration flashing starts at 2 seconds left. Once the pickup ends or
 * isn't active, they return to opaque.
 */
using UnityEngine;

public class PickupMaterialFlash : MonoBehaviour {

	// Public
    [SerializeField] private Material[] p_Materials;
	[SerializeField] private ePickups p_PickupType;
	
	// Private
	private float m_FlashTime;
	
	BrivaRo.PickupManager.FFActivePickup m_ActivePickup;
	
	bool attemptingToDisable;
		
	bool isActive = true;

	static readonly Color Active = new Color(1,1,1,1);
	static readonly Color NotActive = new Color(1,1,1,0);
	
	void UpdateMaterials()
	{
		if(p_Materials != null)
		{
			int count = p_Materials.Length;
			
			for(int i = 0; i < count; i++)
			{
				p_Materials[i].color =  isActive ? Active : NotActive;
			}
		}
	}

	// Update is called once per frame
	void Update ()
	{
		m_ActivePickup = PickupManager.Instance.GetActivePickupHandler(p_PickupType);
		
		if(m_ActivePickup != null)
		{			
			if(m_ActivePickup.TimeLeft > 0.0f)
			{
				if(m_ActivePickup.TimeLeft > (m_ActivePickup.Duration * 0.2f))
				{
					isActive = true;
					UpdateMaterials();
				}
				else
				{
					m_FlashTime -= Time.deltaTime;
					
					if(m_FlashTime <= 0.0f)
					{
						isActive = !isActive;
						m_FlashTime = 0.05f;
						UpdateMaterials();
					}
				}
			}
		}
		
		// Restores opacity if flashing left the materials hidden when the pickup ended.
		if((m_ActivePickup == null || m_ActivePickup.TimeLeft <= 0.0f) && !isActive)
		{
			isActive = true;
			UpdateMaterials();
		}
	}
}
