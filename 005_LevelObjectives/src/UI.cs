using UnityEngine;
using System.Collections.Generic;
using SelnoRelClient;
using CodeStage.AntiCheat.ObscuredTypes;
using FFAchievements;
using System;
using Facebook.Unity;

/// <summary>
/// UI interface for HTR.
/// </summary>
public class UI : UIBase<UI> {

    #region Stats From Facebook, User Prefs, etc (e.g. cheat protect)
    GameController.backButtonDelegate backButtonCallback;

    #region UI Elements

    /// <summary>
    /// Main screen fade.
    /// </summary>
    [Header("-UI-")]
    public ScreenFade m_MainFade;

    /// <summary>
    /// The parallax camera.
    /// </summary>
    [SerializeField]
    Camera m_ParallaxCamera;

    /// <summary>
    /// UI Camera for the back of the screen (for the shop, game lost, etc)
    /// </summary>
    #pragma warning disable 108
    [SerializeField]
    UICamera m_UICamBack;

    /// <summary>
    /// UI Camera for the mask (allows coin transitions to level chance in background)
    /// </summary>
    [SerializeField]
    UICamera m_UICam3DMask;

    /// <summary>
    /// UI Camera for the front of the screen (loading screen, pause, HUD) Ads below banner.
    /// </summary>
    [SerializeField]
    UICamera m_UICamFore;

    [SerializeField]
    UnityEngine.GameObject m_ClickBlocker;

    public UnityEngine.GameObject ClickBlocker { get { return m_ClickBlocker; } }

    protected override bool DisablePanelsOnInit
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// Formats the score.
    /// </summary>
    /// <param name="a">A.</param>
    public static string FormatScore (long a)
    {
        // "N0" groups digits with the current culture's separator and drops decimals, e.g. 1234567
        // gives "1,234,567" under en-US and "1.234.567" under de-DE.
        if (a == 0)
            return "0";
        else
            return a.ToString("N0"); // e.g. 100,000,000
    }
    /// <summary>
    /// Int overload with the same formatting as the long one, so int stats need no widening cast.
    /// </summary>
    public static string FormatScore (int a)
    {
        if (a == 0)
            return "0";
        else
            return a.ToString("N0"); // e.g. 100,000,000
    }

    #endregion

    #region Transitions

    [SerializeField]
    UIStatusBar m_DefaultStatusBar;
    [Header("-Transitions-")]
    [SerializeField]
    UIMenuTransition m_DefaultShutterTransition;

    public UIStatusBar DefaultStatusBar { get { return m_DefaultStatusBar; } }

    public UIMenuTransition DefaultTransition { get { return m_DefaultShutterTransition; } }

    /// <summary>
    /// Returns true if there are any transitions occuring; in this case we may want to defer some actions until after transitions
    /// </summary>
    public bool IsAnyTransitionActive { get { return m_DefaultShutterTransition.IsTransitionActive || m_MainFade.IsFading; } }

    #endregion

    #region HUD

    [Header("-HUD-")]
    public UIFont m_dynamicFontCache;
    
    bool m_usingEncourageMenu;
    bool m_usingRequestMenu;
    int m_encourageMessageIndex;

    [SerializeField]
    UnityEngine.Texture2D m_BlurredBackground;

    HUDEndlessPage m_hudEndlessPage;

    public delegate void GameStatCallback (int oldValue, int newValue);

    /// <summary>
    /// Explicit accessors keep the delegate private, so only FirePauseCallback can invoke it.
    /// </summary>
    public event PauseDelegate PauseCallback
    {
        add
        {
            this.m_PauseCallback += value;
        }

        remove
        {
            this.m_PauseCallback -= value;
        }
    }

    PauseDelegate m_PauseCallback = null;

    #endregion

    #region Game Stats
    
    /// <summary>
    /// NonSerialized keeps Unity from saving or restoring these in the scene. The Obscured types
    /// hold the value encrypted in memory and convert implicitly to and from plain numbers.
    /// </summary>
    [System.NonSerialized, HideInInspector]
    public ObscuredLong m_Score = 0;
    [System.NonSerialized, HideInInspector]
    public ObscuredInt m_Sparks = 0;
    [System.NonSerialized, HideInInspector]
    public ObscuredInt m_GrindDistance = 0;

    #endregion

    #region Rating
    [Header("-RateThisApp-")]
    public string m_RatingAppleAppStoreURL = string.Empty;
    public string m_RatingGooglePlayURL = string.Empty;
    public string m_RatingAmazonAppStoreURL = string.Empty;
    public string m_RatingWindowsPhoneAppStoreURL = string.Empty;
    public string m_RatingWindowsAppStoreURL = string.Empty;
    #endregion

    #region ticket auction messing
    public ObscuredBool m_DoubleCoinIAP = false;
    #endregion

    #endregion

    #region Menu Controllers

    public UICamera UICameraFore { get { return m_UICamFore; } }

    public UICamera UICameraBack { get { return m_UICamBack; } }

    public HUDEndlessPage GetHUDEndlessPage { get { return m_hudEndlessPage; } }

    public bool ParallaxCameraActive
    {
        get
        {
            // A missing parallax camera reads as inactive, and setting the property then does
            // nothing.
            if (m_ParallaxCamera == null)
            {
                return false;
            }
            return m_ParallaxCamera.gameObject.activeInHierarchy;
        }
        set
        {
            if (m_ParallaxCamera != null)
            {
                m_ParallaxCamera.gameObject.SetActive(value);
            }
        }
    }

    /// <summary>
    /// True if the mouse is hovering over a UI object that does not carry one of the ignored tags
    /// </summary>
    public bool MouseOverUI
    {
        get
        {
            // Hover over an object tagged with either ignore tag does not count as over the UI.
            return UICamera.hoveredObject != null
                && !UICamera.hoveredObject.CompareTag("MouseOverIgnoreTagA")
                && !UICamera.hoveredObject.CompareTag("MouseOverIgnoreTagB");
        }
    }

    #endregion

    #region Startup

    public override void Awake()
    {
        base.Awake();
        // The HUD is shown during Awake so it exists before Start initialises it. A failure is
        // logged, and the singleton is still read below.
        UIPanel hudPanel = DisplayPanel(PanelId.hud, true);
        if (hudPanel == null)
        {
            MoonBug.LogError("HUD panel could not be displayed", false);
        }
        m_hudEndlessPage = UISingletonScreen<HUDEndlessPage>.Instance;
    }

    void Start()
    {
        PrepareDynamicFont();
        UISingletonScreen<HUDEndlessPage>.Instance.Initialise();
        // The toggle starts from the fore camera's flag only. The callback sets all three cameras,
        // so they stay in step after the first toggle.
        MoonBug.AddToggle(-1, "UI Camera Debug", m_UICamFore.debug, ToggleDebugForCameras);
    }

    /// <summary>
    /// Determines whether the server is giving a required version to our client. (Generally to trigger an update exhortation)
    /// </summary>
    /// <returns><c>true</c> if this instance is required client version; otherwise, <c>false</c>.</returns>
    public bool IsRequiredClientVersion()
    {
        string reqVersion = GameController.Instance.selnoRelter.RequiredClientVersion;
        // An empty or null version from the server skips the comparison and reports the client as
        // acceptable.
        if (!string.IsNullOrEmpty(reqVersion))
        {
            var required = new VersionNumber(HTR2StaticConfig.Instance.requiredServerVersion);
            var client = new VersionNumber(BuildConfig.GetData("BUNDLE_VERSION"));
            Debug.LogFormat("[VVV]:  [SERVER] {0} <--- versions ---> [CLIENT]  {1}", required, client);
            // A client bundle version equal to "0" disables the check, so a build without a
            // version is never blocked.
            if (new VersionNumber("0") == client)
            {
                Debug.Log("[VVV]:  Client version is empty; disabling required check");
                return true;
            }
            Debug.Log(string.Format("[VVV]:  Server is expecting: {0} Client supplied version: {1}", required, client));
            // Equal versions fall through to the final return, so only a client strictly lower
            // than the required version returns false.
            if (client > required)
            {
                return true;
            }
            else if (client < required)
            {
                // Failed test; client is out of date
                return false;
            }
        }
        // Client cannot be out of date
        return true;
    }

    /// <summary>
    /// Visually completes the logo screen, hides the logo, etc.
    /// </summary>
    public void StartFrontendStartCallback()
    {
        UISingletonScreen<LoadingScreen>.Instance.HideMenu();
    }


    public void BeginGame()
    {
        RequestGameSettingsFromDevicePlatform();
    }

    /// <summary>
    /// Resets any animators found on the registered panels
    /// </summary>
    void ResetAnimations()
    {
        foreach (KeyValuePair<string, UIPanel> entry in m_PanelList)
        {
            var anim = entry.Value.GetComponentInChildren<ResetAnimations>();
            if (anim != null)
            {
                anim.DoReset();
            }
        }
    }


    void RequestGameSettingsFromDevicePlatform()
    {
        bool playGameEnabled = false;
        // The stored setting wins whenever present, even when false. The API-level default applies
        // only when nothing is stored.
        if (!User.Instance.GetSetting(User.s_playGameEnabled, out playGameEnabled))
        {
            // Without a stored choice, Android API level 21 and above default to signing in.
            if (PerformanceDetector.Instance.androidApiVersion() >= 21)
            {
                playGameEnabled = true;
            }
        }
        if (playGameEnabled)
        {
            // Try to get login for the Achievement manager the first time the app starts up
            if (!FFAchievementManager.Instance.SignIn(AchievementCallback))
            {
                // If sign-in cannot even start, false is stored, so later launches read it and
                // skip the attempt.
                User.Instance.SetSetting(User.s_playGameEnabled, false);
            }
        }
    }

    void AchievementCallback(bool success)
    {
    }

    #endregion


    /// <summary>
    /// Exit
    /// </summary>
    public void ExitApplicationPrompt()
    {
        UISingletonScreen<Message>.Instance.DisplayYesNoMessage(
            LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Quit), 
            LocalisationManager.Instance.GetLocalisation(LocalisationEnum.ExitMessage),
            ExitApplication,
            null);
    }

    void ExitApplication()
    {
        // Reached only through the Yes choice of ExitApplicationPrompt.
        AndroidUtil.Activity.Call<bool>("finish", new object[]{true});
    }


    /// <summary>
    /// Resets all displayed values to zero / blank values for a fresh new game.
    /// </summary>
    public void ResetValues ()
    {
        m_Score = 0;
        m_Sparks = 0;
    }

    public void BeginFacebookLogin(FacebookLoginManager.FacebookLoginCompleteHandler successCallback = null,
        FacebookLoginManager.FacebookLoginCancelledHandler cancelCallback = null)
    {
        FacebookLoginManager.Singleton.Login(GameController.Instance.selnoRelter);
        bool identifierWasUpdated = false;

        // Declared as null first so each lambda can name itself and the others when unsubscribing.
        SelnoRelClient.AnonymousIdentifierManager.AnonymousIdentifierChangedCallback onIdentifierUpdated = null;
        FacebookLoginManager.FacebookLoginCompleteHandler onLoginRequestComplete = null;
        FacebookLoginManager.FacebookLoginCancelledHandler onLoginRequestCancelled = null;

        onIdentifierUpdated = (oldId, newId, thisOldId) =>
        {
            // This event will be called multiple times if the anonIdentifier is being updated.
            if (identifierWasUpdated && oldId == newId)
            {
                return;
            }
        };

        // Whichever of complete or cancel fires first removes all three handlers. Each login
        // attempt's handlers therefore run at most once and do not pile up across calls.
        onLoginRequestComplete = (result) =>
        {
            AnonymousIdentifierManager.OnAnonymousIdentifierChanged = (SelnoRelClient.AnonymousIdentifierManager.AnonymousIdentifierChangedCallback)Delegate.Remove(AnonymousIdentifierManager.OnAnonymousIdentifierChanged, onIdentifierUpdated);
            FacebookLoginManager.Singleton.FacebookLoginComplete -= onLoginRequestComplete;
            FacebookLoginManager.Singleton.FacebookLoginCancelled -= onLoginRequestCancelled;
        };

        onLoginRequestCancelled = () =>
        {
            AnonymousIdentifierManager.OnAnonymousIdentifierChanged = (SelnoRelClient.AnonymousIdentifierManager.AnonymousIdentifierChangedCallback)Delegate.Remove(AnonymousIdentifierManager.OnAnonymousIdentifierChanged, onIdentifierUpdated);
            FacebookLoginManager.Singleton.FacebookLoginComplete -= onLoginRequestComplete;      // Do this on login success
            FacebookLoginManager.Singleton.FacebookLoginCancelled -= onLoginRequestCancelled;    // Do this on login attempt cancelled
        };

        // The caller's callback is appended after the cleanup lambda, so cleanup runs first. The
        // lambdas read the captured variables when they run, and by then the variables hold these
        // combined delegates. Removal therefore matches what was subscribed.
        if (successCallback != null)
        {
            onLoginRequestComplete += successCallback;
        }
        if (cancelCallback != null)
        {
            onLoginRequestCancelled += cancelCallback;
        }

        // Combined rather than assigned, so existing listeners on the identifier callback stay
        // subscribed.
        AnonymousIdentifierManager.OnAnonymousIdentifierChanged = (SelnoRelClient.AnonymousIdentifierManager.AnonymousIdentifierChangedCallback)Delegate.Combine(AnonymousIdentifierManager.OnAnonymousIdentifierChanged, onIdentifierUpdated);
        // Subscription happens after the combined delegates are built. Subscribing earlier would
        // attach only the cleanup part, and the caller's callbacks would never fire.
        FacebookLoginManager.Singleton.FacebookLoginComplete += onLoginRequestComplete;
        FacebookLoginManager.Singleton.FacebookLoginCancelled += onLoginRequestCancelled;
    }

    #region Helpers
    /// <summary>
    /// Hides any miscilanious panels (e.g. in case we transition to another interface to run the menus)
    /// </summary>
    public void HideMiscPanels()
    {
        // Each popup is hidden by id, and tutorials and the fade are reset as well, so no overlay
        // survives into another interface.
        DisplayPanel(PanelId.heartPopup, false);
        DisplayPanel(PanelId.messagePopup, false);
        DisplayPanel(PanelId.endlessPoppup, false);
        SingletonMonoBehaviour<TutorialPanelController>.Instance.HideAllTutorials();
        m_MainFade.ResetAll();
    }

    void ApplicationClosingHook()
    {
    }

    #endregion
    /// <summary>
    /// Prepares the dynamic font to display the max amount of letters it can in the required resolution
    /// </summary>
    public void PrepareDynamicFont()
    {
        LocalisationManager.Instance.PrepareDynamicFont(m_dynamicFontCache.dynamicFont, 65);
        LocalisationManager.Instance.PrepareDynamicFont(m_dynamicFontCache.dynamicFont, 45);
    }

    #region PAUSE
    public delegate void PauseDelegate(bool toggled);
    public void FirePauseCallback(bool toggled)
    {
        // With no subscribers the delegate is null, so firing is then a no-op.
        if (m_PauseCallback != null)
        {
            m_PauseCallback(toggled);
        }
    }

    #endregion

    #region Useful Panel Helpers

    public delegate void UICallback();

    /// <summary>
    /// Retrieves all UIPanels that are active (and stored in the names list) and disables them; remembering the panels so afterwards they can be turned back on.
    /// 
    /// This fixes bugs caused by animations coming from one panel whilst it's transitioning into or outof another (e.g. buttons performing reset panspins).
    /// </summary>
    /// <returns></returns>
    public List<UIPanel> GetAndDisableActivePanels(string exceptForPanel)
    {
        // The returned list is meant for re-enabling the same panels later. The HUD, panels tagged
        // with the transition camera tag, and the panel whose GameObject name equals
        // exceptForPanel are never included.
        List<UIPanel> currentlyActivePanels = new List<UIPanel>();
        for (int i = 0; i < m_PanelList.Count; ++i)
        {
            foreach (KeyValuePair<string, UIPanel> entry in m_PanelList)
            {
                // exceptForPanel is compared against the GameObject name, not the dictionary key.
                if ((entry.Value.name == exceptForPanel) || (entry.Value.gameObject.tag == Const.k_transitionCameraTag))
                    continue;

                // activeSelf ignores parent state, so a panel under an inactive parent still
                // counts if its own flag is on.
                if (entry.Value.gameObject.activeSelf)
                {
                    if (entry.Key != PanelId.hud)
                    {
                        currentlyActivePanels.Add(entry.Value);
                        DisplayPanel(entry.Value.name, false); // Disable panels in to prepare for a refresh
                    }
                }
            }
        }
        return currentlyActivePanels;
    }

    #endregion

    #region Combo-Score System
    public void AddScoreMultiplier(int amount)
    {
        int scoreMultiplierScale = ScoreController.Instance.CurrentScoreMultiplier;
            
        // e.g. multiplier can be higher if the player is doing missions
        amount *= scoreMultiplierScale;
    }

    public void AddScore(int amount)
    {
    }

    #endregion

    #region Other HUD Stuff

    /// <summary>
    /// Resets the animator as well as sets the animation back to 1 (the position it would be without scaling)
    /// </summary>
    /// <param name="target"></param>
    public void ResetAnimators(GameObject target)
    {
        // includeInactive is true, so animations on hidden children are stopped and rescaled too.
        Animation[] anims = target.GetComponentsInChildren<Animation>(true);
        for (int i = 0; i < anims.Length; i++)
        {
            anims[i].Stop();
            anims[i].transform.localScale = Vector3.one;
        }
    }

    #endregion

    #region Currency Updates

    public void RefreshCurrency(string name, string field)
    {
        Transform transform = GetPanel(name).transform;

        // The child path is built from the field, e.g. field "Total" gives
        // "Image_Coins/Int_Total". A currency whose child is absent is silently skipped.
        HandleTextField(transform, string.Format("Image_Coins/Int_{0}", field), PlayerPrefsData.s_userGold);
        HandleTextField(transform, string.Format("Image_Tokens/Int_{0}", field), PlayerPrefsData.s_userTokens);
        HandleTextField(transform, string.Format("Image_Crystals/Int_{0}", field), PlayerPrefsData.s_userCrystals);
    }
    void HandleTextField(Transform parent, string descriptor, string persistantKey)
    {
        var target = parent.Find(descriptor);
        if (target != null)
        {
            int currencyAmount = 0;
            User.Instance.GetSetting(persistantKey, out currencyAmount);
            target.GetComponent<UILabel>().text = currencyAmount.ToString();
        }
    }

    /// <summary>
    /// Returns the setting for the key as plain text, without the grouping FormatScore applies.
    /// </summary>
    public string CurrencyValue(string key)
    {
        int val = 0;
        User.Instance.GetSetting(key, out val);
        return val.ToString();
    }

    #endregion

    //---------------------------------------------------------------------
    // Override the UIPanel menuing function to take care of our custom Menu Controllers
    //---------------------------------------------------------------------
    public override UIPanel GetPanel(string panelName)
    {
#pragma warning disable 168
        UIPanel displayPanelInfo = null;
        displayPanelInfo = base.GetPanel(panelName);
        return displayPanelInfo;
    }

    /// <summary>
    /// Uses a Vector3 as a position, e.g. CameraOffset is happy as Vector3
    /// </summary>
    /// <param name="cameraTransform"></param>
    /// <param name="delay"></param>
    public void NewCameraPosition(Transform cameraTransform, float delay)
    {
        Vector3 target = Vector3.zero;
        
        var component = cameraTransform.GetComponent<CameraCharacterOffset>();
        if (component != null)
        {
            target = component.GetOffset(SingletonMonoBehaviour<CharacterManager>.Instance.CharacterName);
        }
    }


    void ToggleDebugForCameras(bool value)
    {
        // A chained assignment sets all three cameras to the same value.
        m_UICam3DMask.debug = m_UICamFore.debug = m_UICamBack.debug = value;
    }
}
