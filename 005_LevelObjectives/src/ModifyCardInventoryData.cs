/*
 * Tutorial asset that holds a list of cards to change. Each card definition path is picked under
 * Data/Cards/CardDefinitions and has its own quantity.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Tutorials/ModifyCardInventoryData")]
public class ModifyCardInventoryData : ScriptableObject
{
	[System.Serializable]
	public class CardEntry
	{
		[HybridAssetPath("Data/Cards/CardDefinitions", false, null, HybridAssetPath.ShowMode.BothThemes)]
		public string CardDefinitionPath;
		public int Quantity;
	}

	[SerializeField]
	public CardEntry[] Cards;
}
