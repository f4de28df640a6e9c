/*
 * Hands out assets loaded directly through ResourceMan, with no pooling. Each take wraps the
 * loaded object in a new AssetToken, and returning a token destroys it.
 */
using UnityEngine;

public class UnpooledAssetProvider : IThemedAssetProvider, IAssetTokenHandler
{
	public bool TryTakeAsset(string resourcePath, ResourceMan.Context context, out AssetToken token)
	{
		UnityEngine.Object @object;
		if (!ResourceMan.ResMan.Instance.TryLoadObjectWithContext<UnityEngine.Object>(context, resourcePath, out @object))
		{
			token = null;
			return false;
		}
		token = AssetToken.InstantiateFromReference(this, @object, -1);
		return true;
	}

	public void TakeAsset(string resourcePath, ResourceMan.Context context, out AssetToken token)
	{
		if (string.IsNullOrEmpty(resourcePath))
		{
			Debug.LogError("UnpooledProvider given null or empty string");
			token = null;
		}
		else if (!TryTakeAsset(resourcePath, context, out token))
		{
			// TryTakeAsset has already set the token to null here, so callers must still check it.
			Debug.LogError("Asset at " + resourcePath + " doesn't exist in context " + context);
		}
	}

	public void Return(AssetToken assetToken)
	{
		assetToken.Destroy();
	}
}
