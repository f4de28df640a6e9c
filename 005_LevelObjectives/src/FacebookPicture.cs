using System;
using System.Collections;
using Facebook.Unity;
using SelnoRelClient;
using UnityEngine;

/// <summary>
/// This shows a profile picture on a UITexture. It falls back to the texture that was set when Init
/// first ran.
/// </summary>
[RequireComponent(typeof(UITexture))]
public class FacebookPicture : MonoBehaviour
{

    // ----------  Fields ----------
    UITexture _texture;
    Texture _defaultTexture;
    string _profileId;
    string _url;
    IGraphResult _pictureResult;



    // ----------  Properties ----------
    private UITexture texture
    {
        // Init runs lazily, so the default texture is captured from whatever the UITexture held
        // the first time this was read.
        get { if (this._texture == null) Init(); return this._texture; }
    }

    // ----------  Lifecycle methods ----------
    void OnEnable()
    {
        if (this._profileId != null)
        {
            // A profile id takes priority over a queued URL.
            this.LoadPictureForMyUser();
        }
        else if (this._url != null)
        {
            StartCoroutine(this.LoadFacebookPicture(this._url));
        }
    }

    void OnDisable()
    {
        //set the picture back to the default
        this.texture.mainTexture = this._defaultTexture;

        //reset the fields
        this._profileId = null;

        // I'm not sure if this is necessary
        if (this._pictureResult != null) this._pictureResult = null;
    }

    // ----------  Instance methods ----------




    public void showPictureForUser(string id)
    {
        if (FacebookLoginManager.Singleton.IsLoggedIn())
        {
            // if the picture is already showing, do nothing
            if (String.Equals(this._profileId, id))
            {
                return;
            }

            // cache the info
            this._profileId = id;
            this._url = null;

            //reset any results
            if (null != this._pictureResult)
            {
                this._pictureResult = null;
            }

            if (this.isActiveAndEnabled)
            {
                this.LoadPictureForMyUser();
            }
        }
        else
        {
            //player has no Fb Account connected. Show the public profile picture for the id
            string url = String.Format(M.E("https://graph.facebook.com/{0}/picture?width=180&height=180"), id);
            showPictureAtUrl(url);
        }
    }

    public void showPictureAtUrl(string url)
    {
        if (this.isActiveAndEnabled)
        {
            this._url = null;
            StartCoroutine(this.LoadFacebookPicture(url));
        }
        else
        {
            // An inactive object only stores the URL. OnEnable starts the load later.
            this._url = url;
        }
    }

    void Init()
    {
        if (this._texture == null)
        {
            this._texture = this.gameObject.GetOrAddComponent<UITexture>();
            this._defaultTexture = this._texture.mainTexture;
        }
    }

    private void LoadPictureForMyUser()
    {
        Init();

        //First set it back to default in case it does not load
        this.texture.mainTexture = this._defaultTexture;

        // make the graph api request
        if (!String.IsNullOrEmpty(this._profileId))
        {
            FB.API(this._profileId + M.E("/picture"), HttpMethod.GET, OnResult);
        }
    }

    private void OnResult(IGraphResult result)
    {
        //check to see if this game object is alive (could be destroyed by an earlier scene change in FAST mode!).
        if (this == null || !this.isActiveAndEnabled)
        {
            return;
        }

        this._pictureResult = result;

        if (this._pictureResult.Texture != null)
        {
            this.texture.mainTexture = this._pictureResult.Texture;
        }
        else if (this._defaultTexture != null)
        {
            this.texture.mainTexture = this._defaultTexture;
        }
    }

    private IEnumerator LoadFacebookPicture(string url)
    {
        this.texture.mainTexture = this._defaultTexture;

        WWW www = new WWW(url);
        yield return www;

        // A load that fails keeps the default texture that was set at the start.
        if (www.error == null && www.texture != null)
        {
            // sucess
            this.texture.mainTexture = www.texture;
        }
            // failure
        else if (this._defaultTexture != null)
        {
            this.texture.mainTexture = this._defaultTexture;
        }
    }
}
