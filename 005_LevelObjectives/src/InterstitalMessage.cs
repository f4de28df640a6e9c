using static MiderelAdverts;

public abstract class InterstitalMessage : UIScreen, MessageScreens.IMessage
{
    float lastLogTime = 0.0f;

    protected abstract AdSector GetAdSector();


    protected override string m_ScreenName
    {
        get { return name; }
    }

    public override void ShowMenu()
    {
        base.ShowMenu();

        AdSector adSector = GetAdSector();
#if LOGGING
        MoonBug.Log("Showing Display Advert : " + adSector.ToString());
#endif

        if (MiderelAdverts.Instance.IsAdSectorAvailable(adSector))
        {
            MiderelAdverts.Instance.DisplayAdvert(adSector, null);
        }

        HideMenu();
    }

    public void MessageSetup(MessageScreens.MessageManager.MessageData data)
    {
        
    }

    public virtual bool ReadyToDisplayMessage()
    {
        AdSector sector = GetAdSector();
        bool isAvail =  MiderelAdverts.Instance.IsAdSectorAvailable(sector);
#if LOGGING
        if (UnityEngine.Time.realtimeSinceStartup - lastLogTime > 1.0f)
        {
            MoonBug.Log(string.Format("{0} Is Available: {1}", sector, isAvail), false);
            lastLogTime = UnityEngine.Time.realtimeSinceStartup;
        }
#endif
        return isAvail;
    }

    public virtual void OnMessageManagerWillShow()
    {
        
    }

    public void OnTestMessage( out object data )
    {
        data = null;
    }
}
