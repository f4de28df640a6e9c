/*
 * Marks a field with an optional string, stored in filterStartsWith and null when omitted.
 */
using UnityEngine;

public class UILocalisationAttribute : PropertyAttribute
{
	public string filterStartsWith;

	public UILocalisationAttribute(string filter = null)
	{
		filterStartsWith = filter;
	}
}
