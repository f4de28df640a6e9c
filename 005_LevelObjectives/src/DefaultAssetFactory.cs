/*
 * Creates AssetToken instances from one stored reference object. Create builds a pooled token from
 * that reference and then runs the optional callback given to the constructor.
 */
using System.Diagnostics;

public class DefaultAssetFactory : IAssetFactory
{
	public delegate void AssetCreation(AssetToken iToken);
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private UnityEngine.Object _referenceObject;
	private DefaultAssetFactory.AssetCreation _assetCreation;
	public UnityEngine.Object referenceObject
	{
		get
		{
			return this._referenceObject;
		}
	}
	public DefaultAssetFactory(UnityEngine.Object iReferenceObject, DefaultAssetFactory.AssetCreation iAssetCreation = null)
	{
		this.setReference(iReferenceObject);
		this._assetCreation = iAssetCreation;
	}
	private void setReference(UnityEngine.Object iObject)
	{
		this._referenceObject = iObject;
	}
	/// <summary>
	/// poolSize and handler pass straight to AssetToken.InstantiateFromReference. The callback,
	/// when set, runs once per token after instantiation.
	/// </summary>
	public AssetToken Create(IAssetTokenHandler handler, int poolSize)
	{
		AssetToken assetToken = AssetToken.InstantiateFromReference(handler, this.referenceObject, poolSize);
		if (this._assetCreation != null)
		{
			this._assetCreation(assetToken);
		}
		return assetToken;
	}
}
