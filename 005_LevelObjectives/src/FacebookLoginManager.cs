using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using SelnoRelClient;
using UnityEngine;


/// <summary>
/// Sign-in manager kept as a single static instance. Login state lives in the auth token, and the
/// linked account id and name are kept in User settings so a later session can be restored.
/// </summary>
public class FacebookLoginManager : MonoBehaviour
{
    public delegate void FacebookLoginCompleteHandler(SelnoRelClient.Facebook.SignIn.ConnectFacebook responseData);
    public delegate void FacebookLoginCancelledHandler();
    public delegate void FacebookLogoutCompleteHandler();

    /// <summary>
    /// The app id is held here for the inspector, but FB.Init in Start never passes it.
    /// </summary>
    public string facebookAppId = string.Empty;

    [NonSerialized]
    public string facebookConnectedUserId = string.Empty;
    [NonSerialized]
    public string facebookConnectedAuthToken = string.Empty;

    public string selnorelFacebookLoginUrl = Consts.DEFAULT_SELNOREL_FACEBOOK_LOGIN_URL;

    private BasicSelnoRelter currentSelnorelter;

    private WaitScreen.WaitBackButtonPressedDelegate waitScreenBackButtonDelegate;

    //Fields used by LoadSocialNetworkProfilePictureAsync (avoid local declaration)
    private Texture2D textureNonReadable;
    private Texture2D textureReadable;

    /// <summary>
    /// Only the first instance to run Awake is stored here. Later instances still run and still
    /// call FB.Init, but Singleton keeps pointing at the first.
    /// </summary>
    static FacebookLoginManager singleton = null;

    #region Properties

    public static FacebookLoginManager Singleton
    {
        get
        {
            return singleton;
        }
    }

    //Returns empty string if username does not exist, or username otherwise
    public string facebookUsername
    {
        get
        {
            string username;
            // M.E wraps every settings key here. It must wrap it the same way as
            // CompleteFacebookLogin, or the stored name will not be found.
            if (SingletonMonoBehaviour<User>.Instance.GetSetting(M.E("FacebookUsername"), out username))
            {
                return username;
            }
            else
            {
                return string.Empty;
            }
        }
    }

    public static bool IsInitialized { get; private set; }
    #endregion

    #region Event handlers

    public event FacebookLoginCompleteHandler FacebookLoginComplete;
    public event FacebookLogoutCompleteHandler FacebookLogoutComplete;
    public event FacebookLoginCancelledHandler FacebookLoginCancelled;

    #endregion

    #region Instance Methods

    private void Awake()
    {
        // IsInitialized is static, so a second instance running Awake resets it to false until its
        // own init callback fires.
        IsInitialized = false;

        // These are set to null rather than empty. IsLoggedIn treats both as logged out.
        facebookConnectedUserId = null;
        facebookConnectedAuthToken = null;

        if (Singleton == null)
        {
            singleton = this;

            //if this is the root object of the hierarchy, ensure that it is not destroyed on scene transitions
            if (transform == transform.root)
            {
                DontDestroyOnLoad(gameObject);
            }
        }
    }

    void Start()
    {
        //Init FB SDK
        if (initDelegate == null)
        {
            initDelegate = new InitDelegate(() =>
            {
                IsInitialized = true;
            });
        }

        FB.Init(initDelegate);
    }

    public bool IsLoggedIn()
    {
        // Logged in here means the backend returned a token in CompleteFacebookLogin. Being logged
        // in to the SDK alone does not count.
        return !string.IsNullOrEmpty(facebookConnectedAuthToken);
    }

    //Returns TRUE if the player has previously connected to facebook and is able to reconnect, otherwise will return FALSE
    public bool HasFacebookAccount()
    {
        string facebookUserId;
        SingletonMonoBehaviour<User>.Instance.GetSetting(M.E("FacebookUserId"), out facebookUserId);
        // A stored default placeholder means no account, the same as a missing or empty id.
        return (!string.IsNullOrEmpty(facebookUserId) && facebookUserId != Consts.USER_SETTING_DEFAULT_VALUE);
    }

    public void Login(BasicSelnoRelter selnorelter)
    {
        UISingletonScreen<WaitScreen>.Instance.SetCancelButtonsActive(true);
        UISingletonScreen<WaitScreen>.Instance.ShowMenu();

        // The delegate is built once and reused, so the -= calls in the success, cancel and error
        // paths remove the same handler that += added.
        if (waitScreenBackButtonDelegate == null)
        {
            waitScreenBackButtonDelegate = new WaitScreen.WaitBackButtonPressedDelegate( WaitScreenBackButtonPressed );
        }

        // Each Login adds the handler again. It is removed when the login succeeds, fails, is
        // cancelled or the back button is pressed.
        UISingletonScreen<WaitScreen>.Instance.OnCancelButtonPressed += waitScreenBackButtonDelegate;

        currentSelnorelter = selnorelter;

        var perms = new string[] { "public_profile", "user_friends", "email" };

        if ( FB.IsLoggedIn )
        {
            MoonBug.Log(M.E("FB.IsLoggedIn=true, call OnFBConnect"), false);
            // With an SDK session already open the dialog is skipped. A null result falls through
            // to the IsLoggedIn check in OnFBConnect.
            OnFBConnect(null);
        }
        else
        {
            MoonBug.Log(M.E("FB.IsLoggedIn=false, call FB.LogInWithReadPermissions"), false);
            FB.LogInWithReadPermissions(perms, OnFBConnect);
        }

    }

    private void OnFBConnect( ILoginResult result )
    {
        MoonBug.Log(M.E("Called OnFBConnect"), false);

        // Result is null when Login skipped the dialog, so only a real result can carry an error.
        if (null != result && result.Error != null)
        {
            Dictionary<string, string> metricParams = new Dictionary<string, string>() { { "Error", result.Error } };
            MetricsManager.LogEventWithParameters("FB_ON_CONNECT_ERROR", metricParams);
            MoonBug.Log(M.E("OnFBConnect has had a login error, logged the event to metrics"), false);

            UISingletonScreen<WaitScreen>.Instance.OnCancelButtonPressed -= waitScreenBackButtonDelegate;
            UISingletonScreen<WaitScreen>.Instance.HideMenu();

            //If we included the Error display logic in the condition below 'Is Game State a PlayState', then you would see two
            //error boxes, would then ask if you want to view the Online Save Game Screen, which would show facebook connect screen,
            //which would then call OnFBConnect again and result in ANOTHER error box and request
            if (!SingletonMonoBehaviour<GameController>.Instance.IsGameStateActive<GameStates.PlayLevelState>())
            {
                UISingletonScreen<Message>.Instance.DisplaySimpleMessage(
                SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Error_Title),
                SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Error_Facebook));
            }
        }
        //user cancelled login
        else if (!FB.IsLoggedIn)
        {
            MetricsManager.LogEvent("FB_ON_CONNECT_CANCEL");
            CancelFacebookLogin(0);
            MoonBug.Log(M.E("OnFBConnect has had cancel login"), false);
        }
        else
        {
            MoonBug.Log(M.E("OnFBConnect got valid login, call LoginToFacebookWithAuthToken"), false);
            LoginToFacebookWithAuthToken(AccessToken.CurrentAccessToken.UserId, AccessToken.CurrentAccessToken.TokenString);
        }
    }

    private void WaitScreenBackButtonPressed()
    {
        Debug.Log(M.E("Wait screen back button pressed, cancelling facebook login"));
        CancelFacebookLogin(0);

        // CancelFacebookLogin already removes the handler and hides the screen, so these two lines
        // repeat that. Removing a handler twice is harmless.
        UISingletonScreen<WaitScreen>.Instance.OnCancelButtonPressed -= waitScreenBackButtonDelegate;
        UISingletonScreen<WaitScreen>.Instance.HideMenu();
    }

    //Expects FB authentication already in place 
    public void RestoreFacebookSession(AuthenticatedSelnoRelter fuznetter, Action<SelnoRelClient.Facebook.SignIn.ConnectFacebook> facebookConnectedCallback)
    {
        currentSelnorelter = fuznetter;

        Debug.Log(M.E("Calling RestoreFacebookSession method"));

        // An SDK that is not yet initialized gets only FB.Init here, with an empty callback. The
        // caller's callback is then never invoked on that path.
        if (FB.IsInitialized)
        {
            restoreSessionCallback = facebookConnectedCallback;
            FacebookLoginComplete -= OnRestoreSessionFacebookLoginComplete;
            FacebookLoginComplete += OnRestoreSessionFacebookLoginComplete;


            string facebookUserId;
            if (! SingletonMonoBehaviour<User>.Instance.GetSetting(M.E("FacebookUserId"), out facebookUserId))
            {
                facebookUserId = Consts.USER_SETTING_DEFAULT_VALUE;
            }

            if (FB.IsLoggedIn)
            {
                //Get new access tokens if we are already logged in
                Debug.Log(M.E("FacebookUserId (local) is currently stored as below, login via LoginToFacebookWithAuthToken() ~ ") + facebookUserId);

                // The callback is called when the login completes.
                LoginToFacebookWithAuthToken(AccessToken.CurrentAccessToken.UserId, AccessToken.CurrentAccessToken.TokenString);
            }
            else
            {
                Debug.Log(M.E("FB.IsLoggedIn = ") + FB.IsLoggedIn + M.E(" trying for facebook 'silent auth with existing user' too, ( got... FB facebookUserId ... is ...") + facebookUserId);

                //result is null, thus complete FB connection as they would not have been able to connect via FB anyway
                facebookConnectedCallback(null);
            }
        }
        else
        {
            Debug.Log(M.E("Calling init"));

            FB.Init(OnRestoreSessionFacebookInitComplete);
        }
    }

    public void DisconnectFacebook(AuthenticatedSelnoRelter selnorelter, Action< bool > facebookDisconnectedCallback)
    {
        //Disconnect Facebook on SelnoRel side
        SelnoRelClient.Facebook.SignIn.DisconnectFacebook request = new SelnoRelClient.Facebook.SignIn.DisconnectFacebook { UserId = facebookConnectedUserId };
        request.selnorelRequestCompleteCallback = response =>
        {
            UISingletonScreen<WaitScreen>.Instance.HideMenu();

            if (request.disconnected)
            {
                facebookConnectedUserId = null;
                facebookConnectedAuthToken = null;
                SingletonMonoBehaviour<User>.Instance.SetSetting(M.E("FacebookUserId"), Consts.USER_SETTING_DEFAULT_VALUE);
            }

            facebookDisconnectedCallback(request.disconnected);
        };

        // The SDK logs out right after the send, without waiting for the backend reply. Local ids
        // and the stored id are cleared once the backend reports the account disconnected.
        selnorelter.Send(request);

        FB.LogOut();
    }

    /// <summary>
    /// This expects "userId:token". Input without a colon throws IndexOutOfRangeException, and any
    /// text after a second colon is dropped.
    /// </summary>
    public void LoginToFacebookWithAuthToken(string facebookAuthToken)
    {
        string[] sections = facebookAuthToken.Split(':');
        string userId = sections[0];
        string token = sections[1];

        LoginToFacebookWithAuthToken(userId, token);
    }

    public void LoginToFacebookWithAuthToken(string userId, string authToken)
    {
        var request = new SelnoRelClient.Facebook.SignIn.ConnectFacebook(userId, authToken);
        request.selnorelRequestCompleteCallback = OnFBConnectComplete;

        // This uses the selnorelter stored by the last Login or RestoreFacebookSession. If neither
        // ran first, it is null.
        currentSelnorelter.Send(request);
    }

    private void OnFBConnectComplete(SelnoRelRequest request)
    {
        // A request of a different type makes the cast throw InvalidCastException.
        CompleteFacebookLogin((SelnoRelClient.Facebook.SignIn.ConnectFacebook)request);
    }

    protected void CompleteFacebookLogin(SelnoRelClient.Facebook.SignIn.ConnectFacebook request)
    {
        if (request == null)
        {
            Debug.LogError(M.E("Requested CompleteFacebookLogin be passed a parameter request object that was null!"));
            return;
        }

        var connectFacebookResponse = request.selnorelResponse as SelnoRelClient.Facebook.SignIn.ConnectFacebookResponse;

        // A missing response or one of the wrong type is a failed login: nothing is stored, the
        // wait screen goes and the listeners get the request with its error.
        if (request.selnorelResponse != null && connectFacebookResponse != null)
        {
            //Store facebook user ID to local settings
            Debug.Log(M.E("Saving local facebook user ID"));
            SingletonMonoBehaviour<User>.Instance.SetSetting(M.E("FacebookUserId"), request.UserId);

            //Get and store username from facebook connection response
            SingletonMonoBehaviour<User>.Instance.SetSetting(M.E("FacebookUsername"), connectFacebookResponse.DisplayName);

            // Both settings are committed together, so the stored id and name are kept as a pair.
            SingletonMonoBehaviour<User>.Instance.TryCommitChanges();

            Debug.Log(M.E("Login to facebook OK - update memory cache with this info"));

            facebookConnectedUserId = request.UserId;
            // The token from the backend, not the SDK token, is what IsLoggedIn checks.
            facebookConnectedAuthToken = connectFacebookResponse.NewAccessToken;

            Debug.Log(M.E("Call to AnonymousIdentifierManager to update facebook GUID"));
            // The completion callback is empty, so nothing waits for the identifier update.
            AnonymousIdentifierManager.OnSocialNetworkLogin(connectFacebookResponse.ExistingIdentifier, delegate
            {

            });
        }

        UISingletonScreen<WaitScreen>.Instance.OnCancelButtonPressed -= waitScreenBackButtonDelegate;
        UISingletonScreen<WaitScreen>.Instance.HideMenu();
        if (FacebookLoginComplete != null)
        {
            FacebookLoginComplete(request);
        }
    }

    /// <summary>
    /// The cancelCode is not used. Every caller passes 0.
    /// </summary>
    public void CancelFacebookLogin(int cancelCode)
    {
        facebookConnectedAuthToken = null;
        facebookConnectedUserId = null;

        // Listeners are raised before the wait screen is hidden.
        if (FacebookLoginCancelled != null)
        {
            FacebookLoginCancelled();
        }

        UISingletonScreen<WaitScreen>.Instance.OnCancelButtonPressed -= waitScreenBackButtonDelegate;
        UISingletonScreen<WaitScreen>.Instance.HideMenu();
    }

    //Okay, so these IEnumerator's seem a bit odd but actually seem to be straight up way to load an image through a coroutine.
    // It could have limited use because only re-usable in MonoBehaviour derived classes but, still good to see how to load
    // single image and game assets through non-asset bundle way...
    public IEnumerator LoadSocialNetworkProfilePictureAsync( string facebookLargeProfileURL, UITexture texture, Action onCompleteCallback = null)
    {
        //Allow the null url case (used by bundle load process)
        if (facebookLargeProfileURL != null)
        {
            // A download failure is logged only. The callback is not invoked, so callers must not
            // rely on it to continue.
            WWW wwwRequest = new WWW(facebookLargeProfileURL);

            //textureNonReadable still needed as while textureReadable is writable it is not readable (its readable colour data appears corrupt or incorrect)
            yield return wwwRequest;

            //error loading
            if (!string.IsNullOrEmpty(wwwRequest.error))
            {
                MoonBug.Log(M.E("Load Facebook Profile Picture: Failed to load URL = ") + facebookLargeProfileURL + M.E(" / Error = ") + wwwRequest.error, false);
            }
            else
            {
                textureNonReadable = wwwRequest.textureNonReadable;
                textureNonReadable.name = M.E("non_readable_texture_") + facebookLargeProfileURL;

                // RGB565 has no alpha channel, so profile pictures lose any transparency.
                textureReadable = new Texture2D(textureNonReadable.width, textureNonReadable.height, TextureFormat.RGB565, false);
                // The texture is created one frame before it is filled, which spreads the work
                // over two frames.
                yield return null;
                textureReadable.name = M.E("readable_texture_") + facebookLargeProfileURL;

                wwwRequest.LoadImageIntoTexture(textureReadable);

                texture.mainTexture = textureReadable;

                //Yield a frame to allow the CPU to process the image rendering first
                yield return null;

                //Now delete the old texture
                GameObject.DestroyImmediate(textureNonReadable);

                if (onCompleteCallback != null)
                {
                    onCompleteCallback();
                }
            }

            // This runs on both the success and the error path, so the request is always released
            // once it finishes.
            wwwRequest.Dispose();
            wwwRequest = null;
        }
    }

    #endregion

    #region Class-Level Methods


    #region Deferred App Link

    // When on iOS, this checks for deferred deeplinks, deferred deeplinks can be set with Mobile App Engagement Ads.
    // This is ignored on other platforms
    public static void CheckForDeferredDeepLink( Action<IAppLinkResult> appLinkCallback)
    {
        FacebookDelegate<IAppLinkResult> callback = delegate(IAppLinkResult result)
        {
            DealWithDeferredAppLinkResult(result);

            appLinkCallback(result);
        };

        // The result is logged before the caller's callback runs. A null appLinkCallback throws
        // after the logging.
        FB.Mobile.FetchDeferredAppLinkData(callback);
    }

    // Check for app link whether its deferred or not
    // Nothing will be returned if you invite friends from your game
    public static void CheckForAppLinks(Action<IAppLinkResult> appLinkCallback)
    {
        FacebookDelegate<IAppLinkResult> callback = delegate(IAppLinkResult result)
        {
            DealWithAppLinkResult(result);

            appLinkCallback(result);
        };

        // Same order as the deferred check: log first, then the callback.
        FB.GetAppLink(callback);
    }

    #endregion

    private static void DealWithAppLinkResult(IAppLinkResult result)
    {
        if (string.IsNullOrEmpty(result.Error))
        {
            Debug.Log("Url: " + result.Url);
            Debug.Log("TargetUrl: " + result.TargetUrl);
            Debug.Log("ResultDictionary: " + result.Extras);
        }
        else
        {
            Debug.Log("Error: " + result.Error);
        }
    }

    private static void DealWithDeferredAppLinkResult(IAppLinkResult result)
    {
        if (string.IsNullOrEmpty(result.Error))
        {
            Debug.Log("Deferred Url: " + result.Url);
            Debug.Log("Deferred TargetUrl: " + result.TargetUrl);
            Debug.Log("Deferred ResultDictionary: " + result.Extras);
        }
        else
        {
            Debug.Log("Deferred Error: " + result.Error);
        }
    }

    private Action<SelnoRelClient.Facebook.SignIn.ConnectFacebook> restoreSessionCallback;

    /// <summary>
    /// Hands the restored login on to RestoreFacebookSession's caller, once.
    /// </summary>
    private void OnRestoreSessionFacebookLoginComplete(SelnoRelClient.Facebook.SignIn.ConnectFacebook responseData)
    {
        FacebookLoginComplete -= OnRestoreSessionFacebookLoginComplete;
        restoreSessionCallback(responseData);
    }

    private void OnRestoreSessionFacebookInitComplete()
    {

    }

    #endregion

    static InitDelegate initDelegate;

}
