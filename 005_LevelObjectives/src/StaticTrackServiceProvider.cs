/// <summary>
/// Resolves the shared game services once, on the first Get, and reuses them afterwards.
/// </summary>
public class StaticTrackServiceProvider
{
  private static StaticTrackServiceProvider singleton;
  
  // last time at which the static player was updated - need to do this here 
  // as the player update occurs late in the edit cycle
  private double lastStaticPlayerUpdateTime = 0;  

  public static StaticTrackServiceProvider Get()
  {
    // A service missing at this moment stays null for good. Later calls do not search again,
    // because the singleton already exists.
    if (singleton == null) {
      singleton = new StaticTrackServiceProvider();
      singleton.FindAllServices();
    }

    return singleton;
  }

  void FindAllServices()
  {
    gameController = SingletonMonoBehaviour<GameController>.Instance;
    playerController = SingletonMonoBehaviour<PlayerController>.Instance;
    pickupManager = PickupManager.Instance;
    trackParticleMgr = SingletonMonoBehaviour<TrackParticleMgr>.Instance;
    effectsMgr = SingletonMonoBehaviour<EffectsManager>.Instance;

    // Each missing service is logged separately. The provider is still returned with that
    // reference left null.
    if (gameController == null) {
      UnityEngine.Debug.LogError("StaticTrackServiceProvider.FindAllServices() gameController was null");
    }
    if (playerController == null) {
      UnityEngine.Debug.LogError("StaticTrackServiceProvider.FindAllServices() playerController was null");
    }
    if (pickupManager == null) {
      UnityEngine.Debug.LogError("StaticTrackServiceProvider.FindAllServices() pickupManager was null");
    }
    if (trackParticleMgr == null) {
      UnityEngine.Debug.LogError("StaticTrackServiceProvider.FindAllServices() trackParticleMgr was null");
    }
    if (effectsMgr == null) {
      UnityEngine.Debug.LogError("StaticTrackServiceProvider.FindAllServices() effectsMgr was null");
    }
  }

  // Ideal to know these references outside of any Track Editor window code as we can initialize straight away
  // at Track edit time rather than only when the editor window is open. Also allows us to maintain some kind
  // of static player for the Track Editor Menu.
  [System.Diagnostics.DebuggerBrowsableAttribute (System.Diagnostics.DebuggerBrowsableState.Never)]
  private PlayerController __playerController;
  public PlayerController playerController
  {
    get { return this.__playerController; }
    private set { this.__playerController = value; }
  }

  [System.Diagnostics.DebuggerBrowsableAttribute (System.Diagnostics.DebuggerBrowsableState.Never)]
  private GameController __gameController;
  public GameController gameController
  {
    get { return this.__gameController; }
    private set { this.__gameController = value; }
  }

  [System.Diagnostics.DebuggerBrowsableAttribute (System.Diagnostics.DebuggerBrowsableState.Never)]
  private PickupManager __pickupManager;
  public PickupManager pickupManager
  {
    get { return this.__pickupManager; }
    private set { this.__pickupManager = value; }
  }

  [System.Diagnostics.DebuggerBrowsableAttribute (System.Diagnostics.DebuggerBrowsableState.Never)]
  private TrackParticleMgr __trackParticleMgr;
  public TrackParticleMgr trackParticleMgr
  {
    get { return this.__trackParticleMgr; }
    private set { this.__trackParticleMgr = value; }
  }

  [System.Diagnostics.DebuggerBrowsableAttribute (System.Diagnostics.DebuggerBrowsableState.Never)]
  private EffectsManager __effectsMgr;
  public EffectsManager effectsMgr
  {
    get { return this.__effectsMgr; }
    private set { this.__effectsMgr = value; }
  }
}
