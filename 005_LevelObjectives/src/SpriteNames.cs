/// <summary>
/// Names of shop icon sprites in the atlas.
/// </summary>
public static class SpriteNames
{
	/// <summary>
	/// Each value equals its constant's name. Const strings are copied into calling code at compile
	/// time, so a changed value reaches callers only after they are rebuilt. Renaming a constant
	/// leaves the string that callers get unchanged.
	/// </summary>
	public const string ShopIcon_CowAutosalve = "ShopIcon_CowAutosalve";
	public const string ShopIcon_CowBlueBlands = "ShopIcon_CowBlueBlands";
	public const string ShopIcon_CowBlueFlashing = "ShopIcon_CowBlueFlashing";
	public const string ShopIcon_CowBlueGoldfish = "ShopIcon_CowBlueGoldfish";
	public const string ShopIcon_CowBlueIce = "ShopIcon_CowBlueIce";
	public const string ShopIcon_CowBluePersistent = "ShopIcon_CowBluePersistent";
	public const string ShopIcon_CowBlueProximity = "ShopIcon_CowBlueProximity";
	public const string ShopIcon_CowBlueUnfreeze = "ShopIcon_CowBlueUnfreeze";
	public const string ShopIcon_UpgradeSpray = "ShopIcon_UpgradeSpray";
	public const string ShopIcon_UpgradeDamage = "ShopIcon_UpgradeDamage";
	public const string ShopIcon_CowGreenPay = "ShopIcon_CowGreenPay";
	public const string ShopIcon_CowRedExplosion = "ShopIcon_CowRedExplosion";
	public const string ShopIcon_UpgradeRate = "ShopIcon_UpgradeRate";
	public const string ShopIcon_CowRedFlame = "ShopIcon_CowRedFlame";
	public const string ShopIcon_CowRedFlamethrower = "ShopIcon_CowRedFlamethrower";
	public const string ShopIcon_CowRedMagnet = "ShopIcon_CowRedMagnet";
	public const string ShopIcon_UpgradeMagnet = "ShopIcon_UpgradeMagnet";
	public const string ShopIcon_UpgradeMax = "ShopIcon_UpgradeMax";
	public const string ShopIcon_CowRedBigMagnet = "ShopIcon_CowRedBigMagnet";
	public const string ShopIcon_CowRedPower_Lie_Detector = "ShopIcon_CowRedPower_Lie_Detector";
	public const string ShopIcon_CowRedPower_Piercing = "ShopIcon_CowRedPower_Piercing";
}
