public partial class CardLoadoutController
{
    /// <summary>
    /// User setting holding the air and grind loadouts as JSON.
    /// </summary>
    private const string c_CARDLOADOUTS_INFO_KEY = "CardLoadoutController_LoadoutsInfo";
}
