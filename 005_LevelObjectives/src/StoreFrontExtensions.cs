/*
 * Tells whether a store front is one of the three clothing fronts, matching its Name exactly.
 */
using SelnoRelClient.Store.Core;

public static class StoreFrontExtensions
{
	public static bool IsClothing(this StoreFront inStore)
	{
		switch (inStore.Name)
		{
			case StoreFrontNames.Clothing:
				return true;
			case StoreFrontNames.ClothingScavenger:
				return true;
			case StoreFrontNames.ClothingRefinery:
				return true;
		}
		
		return false;
	}
}
