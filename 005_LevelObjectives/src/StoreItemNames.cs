/// <summary>
/// Names of store items whose icons do not follow the item name.
/// </summary>
public static class StoreItemNames
{
	/// <summary>
	/// Each value equals its constant's name. These are const strings, so callers keep the old text
	/// until they are recompiled. Editing a value, not the constant's name, is what changes the
	/// item name that callers use.
	/// </summary>
	public const string CowAutosave = "CowAutosave";
	public const string CowBlueBlandsRainbowTrail = "CowBlueBlandsRainbowTrail";
	public const string CowBlueFlashingDistance = "CowBlueFlashingDistance";
	public const string CowBlueGoldfish = "CowBlueGoldfish";
	public const string CowBlueIceFreezesEnemy = "CowBlueIceFreezesEnemy";
	public const string CowBluePersistentDamage = "CowBluePersistentDamage";
	public const string CowBlueProximityFetch = "CowBlueProximityFetch";
	public const string CowBlueUnfreezeMilk = "CowBlueUnfreezeMilk";
	public const string CowBulletSpreadUpgrade = "CowBulletSpreadUpgrade";
	public const string CowDamageUpgrade = "CowDamageUpgrade";
	public const string CowEmeraldDoubleProtein = "CowEmeraldDoubleProtein";
	public const string CowEmeraldPayForMoney = "CowEmeraldPayForMoney";
	public const string CowExplosion = "CowExplosion";
	public const string CowFireRateUpgrade = "CowFireRateUpgrade";
	public const string CowFlameDestroysBarriers = "CowFlameDestroysBarriers";
	public const string CowFlameThrower = "CowFlameThrower";
	public const string CowMagnetActive = "CowMagnetActive";
	public const string CowMagnetUpgrade = "CowMagnetUpgrade";
	public const string CowMaxBulletsUpgrade = "CowMaxBulletsUpgrade";
	public const string CowMegaMagnet = "CowMegaMagnet";
	public const string CowPowerSpinLieDetector = "CowPowerSpinLieDetector";
	public const string CowPowerSpinPiercing = "CowPowerSpinPiercing";
}
