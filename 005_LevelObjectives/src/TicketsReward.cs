using SelnoRelClient.Store.Core;

/// <summary>
/// A player reward that grants the player tickets.
/// </summary>
public class TicketsReward : SingleCardRewardPackageBase
{
	// -------------------------------------------------------------------------------
	// MEMBER VARIABLES
	// -------------------------------------------------------------------------------

	/// <summary>number of tickets to grant.</summary>
	[UnityEngine.SerializeField]
	public int Quantity;

	// -------------------------------------------------------------------------------

	/// <summary>Encryption key for Quantity.</summary>
	private int mQEnrcyptionKey;

	// -------------------------------------------------------------------------------
	// PlayerReward IMPLEMENTATION
	// -------------------------------------------------------------------------------

	/// <summary>
	/// Generates the encryption key for Quantity.
	/// </summary>
	public override void Encrypt()
	{
		int quantity = DecryptedQuantity;
		mQEnrcyptionKey = StoreDataEncrypter.RandomKey_Int();
		Quantity = StoreDataEncrypter.Encrypt(quantity, mQEnrcyptionKey);
	}

	// -------------------------------------------------------------------------------
	// PROPERTIES
	// -------------------------------------------------------------------------------

	/// <summary>Gets the unencrpyted quantity.</summary>
	/// <remarks>
	/// This must not be saved back to Quantity.
	/// </remarks>
	public int DecryptedQuantity
	{
		// This is worked out on every read and never stored, so Quantity keeps its encoded form.
		get { return StoreDataEncrypter.Decrypt(Quantity, mQEnrcyptionKey); }
	}
}
