/*
 * A singleton UI screen named NewContent that can also be queued as a message; its message hooks
 * do nothing beyond reporting it is always ready and giving null test data.
 */
using MessageScreens;
using UnityEngine;

public class NewContent : UISingletonScreen<NewContent>, IMessage
{
    protected override string m_ScreenName
    {
        get { return "NewContent"; }
    }

    [SerializeField]
    private UILabel m_TitleLabel;

    [SerializeField]
    private UILabel m_BoardLabel;

    [SerializeField]
    private UILabel m_Outfit1Label;

    [SerializeField]
    private UILabel m_Outfit2Label;

    public override void ShowMenu()
    {
        base.ShowMenu();
    }

    public void MessageSetup(MessageManager.MessageData data)
    {
    }

    public bool ReadyToDisplayMessage()
    {
        return true;
    }

    public void OnMessageManagerWillShow()
    {}

    public void OnTestMessage(out object messageData)
    {
        messageData = null;
    }
}
