/*
 * Builds and drives the settings menu from the inspector-configured AllSettings list. ShowMenu
 * counts the settings visible in the current game state and picks the small or large layout. On
 * the following frame, UpdateSettingsPanels instantiates one panel per setting under that layout's
 * table and colours each panel from the setting's bound value. Button callbacks toggle audio,
 * sign-in, restore purchases and similar options, then set m_refreshPanels. Update turns that flag
 * into an in-place refresh of the existing panels. HideMenu destroys the panels, so each opening
 * rebuilds them.
 */
using System.Collections.Generic;
using UnityEngine;
using FFAchievements;
using BrivaRo.Store;
using SelnoRelClient;
using Facebook.Unity;

public class SettingsScreen : UISingletonScreen<SettingsScreen>
{
    /// <summary>
    /// Background colour for panels whose bound value reads true; it is also used for the button
    /// background of one-shot settings and settings without a valid value.
    /// </summary>
    public Color m_enabledColour;
    public Color m_disabledColour;
    /// <summary>
    /// Main background for one-shot settings and settings without a valid bound value, overriding
    /// the enabled/disabled colour.
    /// </summary>
    public Color m_toggleColour;

    /// <summary>
    /// The order matters: on a non-forced refresh, setting i is paired with child i of the current
    /// table.
    /// </summary>
    public SettingInfo[] AllSettings;

    // Internal
    private List<UIPanel> m_cachedPanels;
    /// <summary>
    /// Set by click and sign-in callbacks and consumed by Update, so several changes in one frame
    /// cause a single in-place refresh.
    /// </summary>
    bool m_refreshPanels = false;

    /// <summary>
    /// Bits combined in SettingInfo.m_Platforms. IsSettingValid treats every platform other than
    /// iPhone, the editor included, as Android.
    /// </summary>
    [System.Flags]
    public enum ePlatformFlag
    {
        Android = 1 << 0,
        iOS = 1 << 1,
    }

    [System.Serializable]
    public class Layout
    {
        public GameObject Root;
        public UIScrollView ScrollView;
        public UIGrid Table;
        public UILabel VersionLabel;
    }

    /// <summary>
    /// Used when more than four settings are visible; m_LayoutSmall covers four or fewer.
    /// </summary>
    [UnityEngine.Serialization.FormerlySerializedAs("m_LayoutFrontEnd")]
    [SerializeField]
    private Layout m_LayoutLarge;
    [UnityEngine.Serialization.FormerlySerializedAs("m_LayoutPause")]
    [SerializeField]
    private Layout m_LayoutSmall;

    /// <summary>
    /// Null until the first ShowLayout; ResetScroll checks for that, but the refresh and hide paths
    /// assume ShowMenu has run first.
    /// </summary>
    private Layout m_Current;

    // Data
    [System.Serializable]
    public class SettingInfo
    {
        public string debugName;
        public string iconName;

        [UILocalisation]
        public string settingName;
        [UILocalisation]
        public string buttonNameEnabled;
        [UILocalisation]
        public string buttonNameDisabled;
        /// <summary>
        /// One-shot settings use button mode and are greyed out with a tick once oneShotActivated
        /// is set.
        /// </summary>
        public bool oneShot;
        public EventDelegate onClick;
        /// <summary>
        /// Read as a bool to choose the enabled or disabled colour and the slider position.
        /// </summary>
        public PropertyReference currentValue;
        public bool availableInPause;

        public bool m_Disabled = false;

        // Internal
        [HideInInspector]
        public bool oneShotActivated;
        /// <summary>
        /// Instantiated once per setting on every full refresh; it must carry a SettingsPanel
        /// component.
        /// </summary>
        public SettingsPanel prefab;

        [EnumFlags(typeof(ePlatformFlag))]
        public ePlatformFlag m_Platforms = ePlatformFlag.Android | ePlatformFlag.iOS;
    }

    // Properties

    protected override string m_ScreenName
    {
        get { return "SettingsScreen"; }
    }

    public bool IsSocialSignedIn
    {
        get { return SingletonMonoBehaviour<FFAchievements.FFAchievementManager>.Instance.LoggedIn; }
    }

    // Methods
    private void ShowLayout(Layout layout)
    {
        // Only the chosen layout's root stays active; any other Layout argument deactivates both
        // roots.
        m_LayoutSmall.Root.SetActive(m_LayoutSmall == layout);
        m_LayoutLarge.Root.SetActive(m_LayoutLarge == layout);
        m_Current = layout;
    }

    public override void ShowMenu()
    {
        // Example: with six settings, of which two are hidden by pause, the count is four and the
        // small layout is used.
        int activeSettings = 0;
        for (int i = 0; i < AllSettings.Length; ++i)
        {
            SettingsScreen.SettingInfo setting = AllSettings[i];
            if (IsSettingValid(setting))
            {
                ++activeSettings;
            }
        }

        if (activeSettings <= 4)
        {
            ShowLayout(m_LayoutSmall);
        }
        else
        {
            ShowLayout(m_LayoutLarge);
        }

        // Resets one-shot state so a setting used during an earlier visit is clickable again.
        for (int i = 0; i < AllSettings.Length; ++i)
        {
            SettingsScreen.SettingInfo setting = AllSettings[i];
            setting.oneShotActivated = false;
        }

        base.ShowMenu();
    }

    public override void ShowMenu_InvokeNextFrame()
    {
        base.ShowMenu_InvokeNextFrame();
        // Forces a full rebuild into the layout that ShowMenu selected.
        UpdateSettingsPanels(true);
        // The grid is repositioned now and again one frame later through InvokeFrameFF.
        m_Current.Table.Reposition();
        this.InvokeFrameFF(() => m_Current.Table.Reposition(), 1);
    }

    public void ResetScroll()
    {
        if (m_Current != null)
        {
            m_Current.ScrollView.ResetPosition();
        }
    }

    public override void HideMenu()
    {
        base.HideMenu();
        // Destroying the panels makes the next UpdateSettingsPanels see a child-count mismatch and
        // rebuild them.
        Generic.DestroyChildren(m_Current.Table.gameObject);
    }

    /// <summary>
    /// A setting is hidden when disabled, when the game is paused and it is not marked for pause,
    /// or when its flag for the running platform is clear.
    /// </summary>
    private bool IsSettingValid(SettingInfo setting)
    {
        bool availableOnPlatform = !setting.m_Disabled;

        if (SingletonMonoBehaviour<GameController>.Instance.IsGameStateActive<GameStates.PauseState>() &&
            !setting.availableInPause)
        {
            availableOnPlatform = false;
        }

        // Choosing the flag for the running platform lets the bitwise test accept any setting
        // whose mask includes it.
        ePlatformFlag currentPlatform = Application.platform == RuntimePlatform.IPhonePlayer ? ePlatformFlag.iOS : ePlatformFlag.Android;
        if ((setting.m_Platforms & currentPlatform) == 0)
        {
            availableOnPlatform = false;
        }

        return availableOnPlatform;
    }

    /// <summary>
    /// Full refresh destroys and re-instantiates every panel, while a partial refresh reuses child
    /// i for setting i. Both paths then set visibility, label, icon, click handlers and colours.
    /// </summary>
    public void UpdateSettingsPanels(bool forceFullRefresh)
    {
        // For example, after HideMenu the table has zero children, so a requested partial refresh
        // becomes a full one.
        if (m_Current.Table.transform.childCount != AllSettings.Length)
        {
            forceFullRefresh = true;
        }

        if (forceFullRefresh)
        {
            Generic.DestroyChildren(m_Current.Table.gameObject);
        }

        for (int i = 0; i < AllSettings.Length; ++i)
        {
            SettingInfo setting = AllSettings[i];
            GameObject panelObject;
            if (forceFullRefresh)
            {
                panelObject = GameObject.Instantiate(setting.prefab.gameObject);
                Generic.ObjectAttach(panelObject.transform, m_Current.Table.transform);
            }
            else
            {
                panelObject = m_Current.Table.transform.GetChild(i).gameObject;
            }

            // Hidden settings still keep a panel, only deactivated, so child indices stay aligned
            // with AllSettings.
            bool availableOnPlatform = IsSettingValid(setting);

            // Handle FB/Google+ switch
            if (setting.iconName == "Button_SignInWithFacebook" || setting.iconName == "Button_signInWithPlayGames" ||
                setting.iconName == "Button_SignInWithGameService")
            {
                // All three sign-in icon names are normalised to one icon, and the label follows
                // the achievement manager's login state. This rewrites the SettingInfo itself, so
                // the change persists.
                setting.iconName = "Button_signInWithPlayGames";
                if (SingletonMonoBehaviour<FFAchievementManager>.Instance.LoggedIn)
                {
                    setting.settingName = "MENUSETTINGS_GAMESERVICE_LOGOUT";
                }
                else
                {
                    setting.settingName = "MENUSETTINGS_GAMESERVICE_LOGIN";
                }
            }

            panelObject.SetActive(availableOnPlatform);
            SettingsPanel panel = panelObject.GetComponent<SettingsPanel>();
            panel.mainName.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(setting.settingName);
            // Set frame visuals
            SingletonMonoBehaviour<UI>.Instance.SetSprite(panel.mainIcon, setting.iconName);

            // Bound by method name with the setting as its argument; added after setting.onClick,
            // so a refresh is queued once the setting's own action has run.
            EventDelegate setAlphaEventDelegate = new EventDelegate(this, "FadeSettingToAlpha");
            setAlphaEventDelegate.parameters[0].value = setting;

            // Cleared first because partial refreshes reuse panels; otherwise handlers would
            // accumulate on every refresh.
            panel.toggleButton.onClick.Clear();
            panel.buttonMain.onClick.Clear();
            // A setting whose enabled and disabled labels differ is shown as a toggle; otherwise
            // it is a plain button.
            if (setting.buttonNameDisabled != setting.buttonNameEnabled)
            {
                if (setting.currentValue == null)
                {
                    Debug.LogError("Setting does not have a valid currentValue: " + setting.settingName);
                }
                // Toggle mode
                panel.buttonMain.gameObject.SetActive(false);
                panel.toggleContainer.gameObject.SetActive(true);
                panel.toggleButton.onClick.Add(setting.onClick);
                panel.toggleButton.onClick.Add(setAlphaEventDelegate);
            }
            else
            {
                // Button mode
                panel.buttonMain.gameObject.SetActive(true);
                panel.toggleContainer.gameObject.SetActive(false);
                panel.buttonMain.onClick.Add(setting.onClick);
                panel.buttonMain.onClick.Add(setAlphaEventDelegate);
                // An activated one-shot button stops accepting clicks until the menu is reopened.
                panel.buttonMain.enabled = !setting.oneShotActivated;
            }

            // Current Value
            panel.buttonAlpha.alpha = !setting.oneShotActivated ? 1.0f : 0.5f;
            panel.buttonTick.SetActive(setting.oneShotActivated);

            if (setting.currentValue.isValid && (bool)setting.currentValue.Get())
            {
                Color panelCol = m_enabledColour;
                panel.mainBackground.color = panelCol;
                panel.buttonBackground.color = panelCol;

                // A freshly built panel has its slider value assigned directly; a reused panel
                // goes through SetValue.
                if (forceFullRefresh)
                {
                    panel.toggleSlider.value = 1.0f;
                }
                else
                {
                    panel.toggleSlider.SetValue(1.0f);
                }
            }
            else
            {
                Color panelCol = m_disabledColour;
                panel.mainBackground.color = panelCol;
                panel.buttonBackground.color = panelCol;

                if (forceFullRefresh)
                {
                    panel.toggleSlider.value = 0.0f;
                }
                else
                {
                    panel.toggleSlider.SetValue(0.0f);
                }
            }


            // One-shot settings and settings without a valid value get fixed colours regardless of
            // the bound value.
            if (setting.oneShot || !setting.currentValue.isValid)
            {
                panel.mainBackground.color = m_toggleColour;
                panel.buttonBackground.color = m_enabledColour;
            }
        }

        // Hook version number in, building dynamically.
        if (m_Current.VersionLabel != null)
        {
            // For example, VERSION "1.4" and BUILD_NUMBER "212" produce "V1.4.212". If either is
            // missing or empty, the label is hidden.
            string appVersion = BuildConfig.GetData("VERSION");
            string buildNumber = BuildConfig.GetData("BUILD_NUMBER");

            if (string.IsNullOrEmpty(appVersion) || string.IsNullOrEmpty(buildNumber))
            {
                m_Current.VersionLabel.gameObject.SetActive(false);
            }
            else
            {
                m_Current.VersionLabel.gameObject.SetActive(true);
                m_Current.VersionLabel.text = string.Format("V{0}.{1}", appVersion, buildNumber);
            }
        }
    }

    /// <summary>
    /// Queues an in-place refresh for the next Update so panel colours and sliders follow the new
    /// value.
    /// </summary>
    private void FadeSettingToAlpha(SettingInfo setting)
    {
        m_refreshPanels = true;
    }

    public bool SignedInToFacebook
    {
        // Reports false when offline, even if a login session exists.
        get { return ConnectivityMonitor.Primary.CurrentlyOnline && FacebookLoginManager.Singleton.IsLoggedIn(); }
    }

    public void SettingsFacebookCallback()
    {
        // Toggles: starts a login when logged out, otherwise disconnects and reports the result in
        // DisconnectedFromFB.
        if (!FacebookLoginManager.Singleton.IsLoggedIn())
        {
            UiInstance.BeginFacebookLogin(HandleFacebookLogin, null);
        }
        else
        {
            FacebookLoginManager.Singleton.DisconnectFacebook(SingletonMonoBehaviour<GameController>.Instance.selnoRelter, DisconnectedFromFB);
        }
    }

    public void SettingsSoundCallback()
    {
        // The panel reflects the new value only after the queued refresh reads currentValue again.
        SingletonMonoBehaviour<AudioController>.Instance.sfxEnabled = !SingletonMonoBehaviour<AudioController>.Instance.sfxEnabled;
    }

    public void SettingsMusicCallback()
    {
        SingletonMonoBehaviour<AudioController>.Instance.musicEnabled = !SingletonMonoBehaviour<AudioController>.Instance.musicEnabled;
    }

    public bool SettingsSoundEnabled
    {
        get { return SingletonMonoBehaviour<AudioController>.Instance.sfxEnabled; }
    }

    public bool SettingsMusicEnabled
    {
        get { return SingletonMonoBehaviour<AudioController>.Instance.musicEnabled; }
    }
    public void SettingsRestoreCallback()
    {
        // Shows a cancellable wait screen before starting the restore; OnRestoredPurchases hides
        // it and removes the cancel handler.
        WaitScreen.Instance.SetCancelButtonsActive(true);
        WaitScreen.Instance.ShowMenu();
        WaitScreen.Instance.OnCancelButtonPressed += OnRestoreTransactionsCancelButtonPressed;

        IAPManager.Instance.Provider.RestorePurchases(OnRestoredPurchases);
    }

    private void OnRestoredPurchases(bool success)
    {
        WaitScreen.Instance.HideMenu();
        WaitScreen.Instance.OnCancelButtonPressed -= OnRestoreTransactionsCancelButtonPressed;

        // The result message is shown only if this screen is still on top when the restore
        // finishes.
        if (UIScreenBase.TopScreen == this)
        {
            if (success)
            {
                Message.Instance.DisplaySimpleMessage(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.RestorePurchases),
                SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Restore_Successful), null);
            }
            else
            {
                Message.Instance.DisplaySimpleMessage(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.RestorePurchases),
                SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Restore_Failed), null);
            }
        }
    }

    private void OnRestoreTransactionsCancelButtonPressed()
    {
        // Removes itself so repeated restores do not stack cancel handlers.
        WaitScreen.Instance.OnCancelButtonPressed -= OnRestoreTransactionsCancelButtonPressed;
    }

    // Update is called once per frame
    void Update()
    {
        // While the screen is inactive, the flag stays set; ShowMenu performs a full rebuild on
        // the next opening in any case.
        if (!IsScreenActive)
        {
            return;
        }

        if (m_refreshPanels)
        {
            UpdateSettingsPanels(false);
            m_refreshPanels = false;
        }
    }

    public void SettingsSocialCallback()
    {
        // Toggles sign-in; only the sign-in path passes a callback that queues a refresh.
        if (!FFAchievementManager.Instance.LoggedIn)
        {
            FFAchievementManager.Instance.SignIn(FFAchievementManagerCallback);
        }
        else
        {
            FFAchievementManager.Instance.SignOut();
        }
    }

    public void FFAchievementManagerCallback(bool success)
    {
        // The refresh is queued whatever the outcome, so the label follows the manager's actual
        // login state.
        Debug.Log("Achievements setting callback success = " + success);
        m_refreshPanels = true;
    }

    public void SettingsLanguageCallback()
    {
        LanguagePopup.Instance.ShowMenu();
    }

    public void SettingsDebugCallback()
    {
        MoonBug.Show();
    }

    public void ChangeCountryCallback()
    {
    }

    private void HandleFacebookLogin(SelnoRelClient.Facebook.SignIn.ConnectFacebook facebookRequest)
    {
        // A successful login refreshes the panels at once instead of waiting for Update.
        if (facebookRequest.selnorelError == null)
        {
            UpdateSettingsPanels(false);
        }
    }

    private void DisconnectedFromFB(bool success)
    {
        if (success)
        {
            // Queues a refresh before showing the logged-out message.
            m_refreshPanels = true;
            Message.Instance.DisplaySimpleMessage(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Facebook),
                SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.LoggedOut), null);
        }
        else
        {
            Message.Instance.DisplaySimpleMessage(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Error_Title), SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Error_Facebook), null);
        }
    }
}
