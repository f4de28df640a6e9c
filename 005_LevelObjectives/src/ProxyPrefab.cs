/*
 * Component that stores one prefab reference and is marked to run in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ProxyPrefab : MonoBehaviour 
{
	public GameObject prefab;
}
