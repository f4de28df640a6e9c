/*
 * Polls the particle system every half second after enable. Once the system and its children are
 * no longer alive, it deactivates m_Parent, which defaults to this object when unset.
 */
using UnityEngine;
using System.Collections;


[RequireComponent(typeof(ParticleSystem))]
public class ParticleAutoDestruct : MonoBehaviour
{
	public GameObject	m_Parent;
	
	private void OnEnable()
	{
		StartCoroutine("CheckIfAlive");
		
        if( m_Parent == null )
        {
            m_Parent = this.gameObject;
        }
	}
	
	private IEnumerator CheckIfAlive ()
	{
	    ParticleSystem ps = GetComponent<ParticleSystem>();
		
	    while( ps != null )
	    {
	        
	        if( ps.IsAlive(true) == false ) 
	        {
	        	m_Parent.SetActive(false);
				break;
			}
	        
	        yield return new WaitForSeconds(0.5f);
	    }
	}
}
