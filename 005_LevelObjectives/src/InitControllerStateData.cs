using UnityEngine;
using EndlessTrack.Controller;

/// <summary>
/// Settings asset for the track controller's load state. New instances come from the Endless menu
/// entry.
/// </summary>
[CreateAssetMenu(fileName = "LoadStateData.asset", menuName = "Endless/Track Controller States/LoadStateData")]
public class InitControllerStateData : TrackControllerStateData
{
    //This is the data used to push up the nubmer of sections/length of track & width of track
    public TrackBuilderData builderData;
    public bool DebugAutoGrowAssetPools;
    public ResourceMan.Context TrackPoolThemeContext;
    public ResourceMan.Context[] TrackLayerThemeContexts;
    public DecorationLevel TrackDecorationLevel;

    //If we take longer than this in update then we just yield out and
    //continue execution on the next update
    public float YieldMaxProcessTime = 0.5f;
}
