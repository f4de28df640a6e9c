#if UNITY_EDITOR
using SelnoRelClient.Store;
#endif
using UnityEngine;

public class CardStoreAttribute : PropertyAttribute
{
	public string storeFront;
}
