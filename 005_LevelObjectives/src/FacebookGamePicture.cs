/*
 * Shows the signed-in Facebook user's profile picture on this object's mesh. The renderer is
 * hidden on every enable and shown only after a Graph API picture request returns a texture. If
 * nobody is logged in yet, the component waits for the login-complete event before requesting.
 */
using Facebook.Unity;
using SelnoRelClient.Facebook.SignIn;
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class FacebookGamePicture : MonoBehaviour
{
    MeshRenderer pictureMeshRenderer;

    void Awake()
    {
        pictureMeshRenderer = GetComponent<MeshRenderer>();
    }

    void OnEnable()
    {
        // Hidden until a picture arrives, so an old or empty material is not shown.
        pictureMeshRenderer.enabled = false;

        if(FacebookLoginManager.Singleton.IsLoggedIn())
        {
            GetPlayerPicture();
        }
        else
        {
            FacebookLoginManager.Singleton.FacebookLoginComplete += OnFacebookLoginComplete;
        }
    }

    void OnDisable()
    {
        // Removing a handler that was never added is harmless for C# events, so this runs
        // unconditionally.
        FacebookLoginManager.Singleton.FacebookLoginComplete -= OnFacebookLoginComplete;
    }

    void OnFacebookLoginComplete(ConnectFacebook request)
    {
        // Logins that report an error do not trigger a picture request.
        if(request != null && request.selnorelError == null)
            GetPlayerPicture();
    }

    void GetPlayerPicture()
    {
        if (!string.IsNullOrEmpty(FacebookLoginManager.Singleton.facebookConnectedUserId))
        {
            FB.API(FacebookLoginManager.Singleton.facebookConnectedUserId + Constants.GraphPathPictureExtension, HttpMethod.GET, OnPictureRequestComplete);
        }
    }

    void OnPictureRequestComplete(IGraphResult result)
    {
        if(result.Texture != null)
        {
            // Reading .material gives this renderer its own material instance, so other objects
            // sharing the material keep their texture.
            pictureMeshRenderer.material.mainTexture = result.Texture;
            pictureMeshRenderer.enabled = true;
        }
    }
}
