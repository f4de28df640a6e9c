/*
 * Drives one toast on screen. Set picks the daily, progress or plain message layout and fills it,
 * and StartToast plays the intro sound and starts a two-second wait. Update counts that wait down
 * in unscaled time, then plays the position tween in reverse with the outro sound.
 * ToastAnimComplete and CanFinish let the ToastManager tell when the outro has begun or ended.
 */
using UnityEngine;

public class Toaster : MonoBehaviour 
{
	[SerializeField][Header("General")]private TweenPosition p_toastTweenPosition;

    [Header("Message Mode")]
    [SerializeField] private GameObject p_messageObject;
    [SerializeField] private UILabel p_messageMessage;
    [SerializeField] private UILabel p_messageCenter;
    [SerializeField] private UISprite p_messageIcon;
    [SerializeField] private UITexture p_messageTexture;

    [Header("Progress Mode")]
    [SerializeField] private GameObject p_progressObject;
    [SerializeField] private UILabel p_progressMessage;
    [SerializeField] private UISprite p_progressIcon;
    [SerializeField] private UITexture p_progressTexture;
    [SerializeField] private UIProgressBar p_progressBar;
    [SerializeField] private UILabel p_progressText;

    [Header("Daily Mode")]
    [SerializeField] private GameObject p_dailyObject;
    [SerializeField] private UILabel p_dailyFore;
    [SerializeField] private UILabel p_dailyBack;

	private ToastState				state;
	private float					timer;
	private ToastMessageData		data;

	//Toast message setup
	public void Set (ToastMessageData a_data) 
	{
        if(a_data.layout == ToastMessageData.LayoutType.Daily){
            p_messageObject.SetActive(false);
            p_progressObject.SetActive(false);
            p_dailyObject.SetActive(true);
            
            p_dailyFore.text = a_data.message;
            p_dailyBack.text = a_data.rewardDesc;

            data = a_data;
            
            return;
        }

        //If no total, treat it as not a progress bar
        p_dailyObject.SetActive(false);
        // A total of zero or less selects the plain message layout, and only one of the two
        // objects is left active.
        bool isProgress = a_data.total > 0;

        p_messageObject.SetActive( !isProgress );
        p_progressObject.SetActive( isProgress );

        if(isProgress){
            p_progressMessage.text = a_data.message;
            SingletonMonoBehaviour<UI>.Instance.SetSprite(p_progressIcon, a_data.rewardSprite);
            p_progressTexture.mainTexture = Resources.Load<Texture2D>(a_data.rewardTexturePath);
            // Progress reads as the amount, a fixed separator, then the total; 3 of 10 fills the
            // bar to 0.3.
            p_progressText.text = a_data.amount + jf.axu(375763499) + a_data.total;
            p_progressBar.value = (float)a_data.amount / (float)a_data.total;
        }else{
            p_messageMessage.text = a_data.message;
		    // Both labels get the same text; whether an image is present decides below which one
		    // shows.
		    p_messageCenter.text = a_data.message;

		    bool hasSprite = SingletonMonoBehaviour<UI>.Instance.SetSprite(p_messageIcon,a_data.rewardSprite);
            //Clear the sprite name to default
            if(hasSprite == false){
                // Clears the name on the caller's data object itself, so anything that later reads
                // that data sees no sprite.
                a_data.rewardSprite = null;
            }

	 	    p_messageTexture.mainTexture = Resources.Load<Texture2D>(a_data.rewardTexturePath);
		    bool hasTexture = hasSprite || p_messageTexture.mainTexture != null;

		    // With a sprite or a texture the side-aligned label shows; otherwise the centred one
		    // does.
		    p_messageMessage.gameObject.SetActive(hasTexture);
		    p_messageCenter.gameObject.SetActive(!hasTexture);
        }

		this.data = a_data;
	}
	
	public void UnloadTextures(){
	}

    internal void StartToast()
    {
        if (data.rewardSoundIn != null)
        {
            SingletonMonoBehaviour<AudioPoolManager>.Instance.PlayClip(data.rewardSoundIn, 1, 1, false);
        }

        state = ToastState.Wait;

        // Update uses unscaled time, so this two-second hold keeps running even when the game's
        // time scale is slowed or zero.
        timer = 2f;
    }
	
	public void Update ()
    {
        if( state != ToastState.Wait )
            return;

		timer -= Time.unscaledDeltaTime;

		if(timer > 0) 
			return;
		
		// Switching to Outro first means this branch runs only once, because the Wait check above
		// stops any further countdown.
		state = ToastState.Outro;

		p_toastTweenPosition.PlayReverse();

		if(data.rewardSoundOut != null)
		{
			SingletonMonoBehaviour<AudioPoolManager>.Instance.PlayClip(data.rewardSoundOut, 1.0f, 1.0f, false);
		}
	}
	
	//Called from tween position
	public void ToastAnimComplete()
    {
        //we're done anyway
        if( state == ToastState.Outro )
		    state = ToastState.None;
	}

	internal bool CanFinish()
	{
		return state == ToastState.Outro ||
			   state == ToastState.None;
	}

}

enum ToastState
{
    None,
    Wait,
    Outro
}
