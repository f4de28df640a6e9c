/*
 * Inspector attribute that stores the lower and upper limits for a min/max range field.
 */
using UnityEngine;

public class MinMaxRangeAttribute : PropertyAttribute {
	public float minLimit = 0;
	public float maxLimit = 0;
	public MinMaxRangeAttribute(float minLimit, float maxLimit) {
		this.minLimit = minLimit;
		this.maxLimit = maxLimit;
	}
}
