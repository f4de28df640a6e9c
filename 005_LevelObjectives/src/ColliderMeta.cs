/*
 * Tags a collider hierarchy with a metric name for deaths, found by walking up from a hit
 * collider.
 */
using UnityEngine;

public class ColliderMeta : MonoBehaviour, ValidationUtility.IValidatable
{
    public string metricDeathName;

	public static bool FindFirstColliderMetaData(Collider c, out ColliderMeta deathMetaData) 
	{
		var t = c.transform;
		// Checks the collider's own object first, then each parent: with root/body/mesh where only
		// body has one, body's component is returned; none anywhere returns false with a null
		// result.
		while (true)
		{
			deathMetaData = t.GetComponent<ColliderMeta>();
			if (deathMetaData != null)
				return true;

			t = t.parent;
			if (t == null)
				break;

		}
		return false;
	}
    public void RunValidation()
    {
        // Both null and empty names fail validation.
        if(string.IsNullOrEmpty(metricDeathName))
        {
            throw new ValidationException("Metric name cannot be null", gameObject);
        }
    }

    public void OnDrawGizmos()
    {
        DrawGlyphs(false);
    }
    public void OnDrawGizmosSelected()
    {
        DrawGlyphs(true);
    }
    void DrawGlyphs(bool isSelected)
    {

    }

}
