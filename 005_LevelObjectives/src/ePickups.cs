/// <summary>
/// Each pickup by the name of its definition asset, less "_PickupDef" (Magnet_PickupDef is
/// Magnet).
/// </summary>
public enum ePickups
{
	Magnet,
	DoubleJump,
	ScoreMultiplier,
	CoinMultiplier,
	Rocket,
	Skateboard,
	Sparks,
	LetterPickup,
	BoostStart,
	CoinRing,
	CoinBag,
	TimeExtend
}
