/*
 * Queues toast messages and shows them one at a time on a single Toaster inside the "WidgetCanvas"
 * UI panel. Callers build a ToastMessageData through its factory methods and pass it to
 * QueueToast. Update takes the oldest entry only while the level-play state is active and no toast
 * is showing, and StartToast fills and reveals the Toaster. The tween's finish event comes back
 * through ToastInstance to OnToastComplete. That method hides the panel, clears the active type
 * and runs the message's callback only once the Toaster says it can finish, which frees the way
 * for the next toast.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using SelnoRelClient.Store.Core;

public class ToastManager : SingletonMonoBehaviour<ToastManager>{
	
	[Header("~Setup~")]
	public GameObject m_gameToastPrefab;
			
	[Header("~Sound~")]
	public AudioClip m_toastIn;
	public AudioClip m_toastOut;
	
	[Header("~Internal~")]
	[SerializeField] private List<ToastMessageData> m_messageQueue;
	[SerializeField] private eToastType m_activeType;
	
	public float m_visibleTime = 3;
	
	private ToastMessageData m_activeMessageData;
	private Action m_activeCompleteCallback;

	[HideInInspector] public ToastInstance	m_ToastInstance;

	/// <summary>
	/// Holds the panel root, its first Toaster (inactive ones included) and the first UITweener on
	/// that Toaster's first child, and forwards the tween's finish event to the owner's callback.
	/// The root starts hidden.
	/// </summary>
	public class ToastInstance
	{
		public ToastInstance(GameObject a_Root, EventDelegate.Callback a_OnComplete)
		{
			m_Root = a_Root;

            m_Toast = a_Root.GetComponentsInChildren<Toaster>(true)[0];

			a_Root.SetActive(false);

			UITweener[]	tweens = m_Toast.transform.GetChild(0).GetComponents<UITweener>();

			m_Tween = tweens[0];

			m_Tween.AddOnFinished(OnToastComplete);

			m_OnComplete = a_OnComplete;
		}

		void OnToastComplete()
		{
			m_Toast.UnloadTextures();

			// Runs after the texture unload on every tween finish, so the owner has to decide for
			// itself whether the toast is really over.
			m_OnComplete();
		}

		public GameObject 			m_Root;
		public Toaster				m_Toast;
		public UITweener			m_Tween;
		EventDelegate.Callback		m_OnComplete;
	}
	
	// Use this for initialization
	public void Start () 
	{
		// Needs the UI singleton and its panel. Update and StartToast dereference m_ToastInstance,
		// which exists only after this runs.
		UIPanel	toastPanel =  SingletonMonoBehaviour<UI>.Instance.GetPanel("WidgetCanvas");

		m_ToastInstance = new ToastInstance(toastPanel.gameObject, OnToastComplete);

		m_messageQueue = new List<ToastMessageData>();
		
		m_activeType = eToastType.None;
	}

    public enum eToastType
    {
        None = -1,
        Game = 0,
        Frontend = 1
    }
	
	public void QueueToast(ToastMessageData a_newData)
	{
		m_messageQueue.Add(a_newData);
	}
	
	public void Update()
	{
        if (!SingletonMonoBehaviour<GameController>.Instance.IsGameStateActive<GameStates.PlayLevelState>())
        {
            return;
        }

		// None means no toast is on screen. StartToast sets it and OnToastComplete resets it, so
		// at most one toast shows at a time.
		if (m_activeType != eToastType.None)
		{
			return;
		}
		
		if (m_messageQueue.Count > 0)
		{			
			// First in, first out: the oldest queued message is shown next.
			ToastMessageData newMessage = m_messageQueue[0];
			m_messageQueue.RemoveAt(0);
			
			StartToast(newMessage);
		}
	}
	
	private void StartToast(ToastMessageData a_messageData)
	{
		ToastInstance	instance = m_ToastInstance;

		instance.m_Toast.Set(a_messageData);

		m_activeCompleteCallback = a_messageData.onComplete;

		m_activeType = eToastType.Frontend;
		
		m_activeMessageData = a_messageData;

		instance.m_Toast.StartToast();

		// The tween is set playing forward and then rewound to its start, so a toast that follows
		// an earlier one begins its animation from the first frame.
		instance.m_Tween.PlayForward();

		instance.m_Tween.ResetToBeginning();

		instance.m_Root.SetActive(true);
	}

	ToastInstance GetToastInstance()
	{
		return m_ToastInstance;
	}

	void OnToastComplete()
	{
		ToastInstance	instance = GetToastInstance();

		// The tween can finish while the Toaster is still counting down in Wait. That finish is
		// ignored, so the toast stays up until the Toaster has entered its outro.
		if(instance.m_Toast.CanFinish() == false)
			return;
		
		instance.m_Root.SetActive(false);
		
		m_activeType = eToastType.None;
		
		// The callback is cleared after it runs, so it fires once per toast.
		if(m_activeCompleteCallback != null)
			m_activeCompleteCallback();

		m_activeCompleteCallback = null;
		
		m_activeMessageData = null;
	}
	
	public void ClearAllToasts()
	{
		// Only pending messages are dropped; a toast already on screen still completes and runs
		// its callback.
		if (m_messageQueue != null)
		{
			m_messageQueue.Clear();
		}
	}
	
}

public class ToastMessageData
{
    public enum LayoutType{
        Auto,
        Daily,
    }

	public LayoutType		layout;
	public string			message;
	public string			rewardDesc;
	public string			rewardSprite;
    public int total = 0;
    public int amount = 0;
	public AudioClip		rewardSoundIn;
	public AudioClip		rewardSoundOut;
	public string 			rewardTexturePath;
	public Action			onComplete;
	
	/// <summary>
	/// Sets the in and out sounds to the manager's clips when a manager exists; the factory methods
	/// may override the in sound.
	/// </summary>
	public ToastMessageData()
	{
		if (SingletonMonoBehaviour<ToastManager>.Instance != null)
		{
			rewardSoundIn	= SingletonMonoBehaviour<ToastManager>.Instance.m_toastIn;
			rewardSoundOut	= SingletonMonoBehaviour<ToastManager>.Instance.m_toastOut;
		}
	}
	
	public static ToastMessageData CreateMessage(string a_message, string a_rewardSprite = null, string a_texturePath = null, AudioClip a_audio = null, 
                                                    Action a_onComplete = null, int total =0, int amount = 0)
	{
        ToastMessageData messageData = new ToastMessageData();
        messageData.message = a_message;
        messageData.rewardSprite = a_rewardSprite;
        messageData.rewardTexturePath = a_texturePath;
        // Falls back to the manager's intro clip when no audio is given. A positive total makes
        // the Toaster show the progress layout, with amount over total.
        messageData.rewardSoundIn = a_audio != null ? a_audio : SingletonMonoBehaviour<ToastManager>.Instance.m_toastIn;
        messageData.onComplete = a_onComplete;
        messageData.total = total;
        messageData.amount = amount;
        return messageData;
	}
    
    public static ToastMessageData CreateDailyWord(string a_title, string a_desc, Action a_onComplete = null, AudioClip a_audio = null){
        ToastMessageData messageData = new ToastMessageData();
        messageData.layout = LayoutType.Daily;
		messageData.message = a_title;
		messageData.rewardDesc = a_desc;
		messageData.onComplete = a_onComplete;
        // This is assigned even when null, which replaces the default in sound. A daily toast
        // therefore plays no intro clip unless one is passed, while the out sound keeps its
        // default.
        messageData.rewardSoundIn = a_audio;
        messageData.total = 0;
		return messageData;
    }

    public static ToastMessageData CreateStoreItem(string a_message, StoreItem item, Action a_onComplete = null)
    {
        var store = StoreManager.instance.StoreFrontCollection.GetStoreFrontByItem(item.ItemId);
        string texturePath = null; string sprite = null;
        // Clothing storefronts show a texture for a randomly picked character, and other items
        // show a sprite by name. Only one of the two is set.
        if (store.IsClothing())
        {
            texturePath = item.GetClothingItemTexturePath(item.GetRandomCharacter(false));
        }
        else
        {
            sprite = item.GetGenericItemSpriteName();
        }

        ToastMessageData messageData = new ToastMessageData();
        messageData.layout = LayoutType.Auto;
        messageData.message = a_message;
        messageData.rewardDesc = null;
        messageData.rewardSprite = sprite;
        messageData.rewardTexturePath = texturePath;
        messageData.onComplete = a_onComplete;
        messageData.total = 0;

        return messageData;
    }
}
