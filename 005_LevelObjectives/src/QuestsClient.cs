/*
 * Wraps a QuestManager behind IQuestsClient. Each public call checks its arguments, wraps the
 * caller's callback with Callbacks.AsOnGameThreadCallback, and passes the request to the manager.
 * The completion delegate it hands over comes from a small per-call context object that holds that
 * wrapped callback. Quest and milestone arguments must be the native types, or the callback gets
 * BadInput without a service call. The static As* helpers turn native status enums into the public
 * result enums, and any value they do not list is logged as InternalError.
 */
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Quests;
using GooglePlayGames.OurUtils;

internal sealed partial class QuestsClient : IQuestsClient
{
    /// <summary>
    /// Set once in the constructor and used by every request. It is the only state the client keeps
    /// between calls.
    /// </summary>
    private readonly QuestManager gameServices;

    /// <summary>
    /// Initializes a new instance of the <see cref="QuestsClient"/> class.
    /// </summary>
    /// <param name="manager"> The game services instance. </param>
    [System.ObsoleteAttribute("Quests are being removed in 2018.")]
    internal QuestsClient(QuestManager manager)
    {
        gameServices = Misc.CheckNotNull(manager);
    }

    public void Fetch(DataSource source, string questId, System.Action<ResponseStatus, IQuest> callback)
    {
        // The context gets the raw callback before the checks. After the null checks that callback
        // is replaced by its game-thread wrapper, and the context's response method goes to the
        // manager, so the result reaches the caller through the wrapper.
        FetchContext context = new FetchContext();
        context.callback = callback;
        Misc.CheckNotNull(questId);
        Misc.CheckNotNull(context.callback);
        // The field itself is overwritten, not a local, because the response method reads
        // context.callback when the manager answers. It must hold the wrapped delegate before the
        // request goes out.
        context.callback = Callbacks.AsOnGameThreadCallback(context.callback);
        // The public DataSource is converted to its native value for the manager; questId is
        // passed on unchanged.
        gameServices.Fetch(ConversionUtils.ConvertDataSource(source), questId, new System.Action<QuestManager.FetchResponse>(context.OnFetchResponse));
    }

    public void FetchMatchingState(
        DataSource source,
        QuestFetchFlags flags,
        System.Action<ResponseStatus, List<IQuest>> callback)
    {
        // Unlike Fetch, only the callback is checked here; source and flags go through as given.
        FetchMatchingContext context = new FetchMatchingContext();
        context.callback = callback;
        Misc.CheckNotNull(context.callback);
        context.callback = Callbacks.AsOnGameThreadCallback(context.callback);
        // The flags enum is cast to int, so any bits the caller combined reach the manager as they
        // are.
        gameServices.FetchMatchingState(ConversionUtils.ConvertDataSource(source), (int)flags, new System.Action<QuestManager.FetchMatchingResponse>(context.OnFetchMatchingResponse));
    }

    public void ShowAllQuestsUI(System.Action<QuestUiResult, IQuest, IQuestMilestone> callback)
    {
        Misc.CheckNotNull(callback);
        // The callback is wrapped before AsQuestUiCallback builds its context, so the manager's UI
        // reply reaches the caller through the game-thread wrapper.
        callback = Callbacks.AsOnGameThreadCallback(callback);
        gameServices.ShowAllQuestsUI(AsQuestUiCallback(callback));
    }

    /// <summary>
    /// Only quests of type NativeQuest can be shown. Any other quest gets BadInput through the wrapped
    /// callback at once, with no service call.
    /// </summary>
    public void ShowSpecificQuestUI(
        IQuest quest,
        System.Action<QuestUiResult, IQuest, IQuestMilestone> callback)
    {
        Misc.CheckNotNull(quest);
        Misc.CheckNotNull(callback);
        callback = Callbacks.AsOnGameThreadCallback(callback);
        // The as-cast gives null for any IQuest that is not a NativeQuest, which selects the early
        // BadInput branch.
        NativeQuest questIntermediate = quest as NativeQuest;
        if (questIntermediate == null)
        {
            Logger.e("Encountered quest which did not originate from the server.");
            // This rejection uses the wrapped callback, the same path a service answer would take.
            callback(QuestUiResult.BadInput, null, null);
            return;
        }

        gameServices.ShowSpecificQuestUI(questIntermediate, AsQuestUiCallback(callback));
    }

    /// <summary>
    /// Each of the six listed native UI errors maps to one QuestUiResult. Any status without a case
    /// here is logged and reported as InternalError.
    /// </summary>
    private static QuestUiResult AsQuestUiResult(NativeTypes.UiStatus uiStatus)
    {
        switch (uiStatus)
        {
            case NativeTypes.UiStatus.ERROR_INTERNAL:
                return QuestUiResult.InternalError;
            case NativeTypes.UiStatus.ERROR_NOT_AUTHORIZED:
                return QuestUiResult.NotAuthorized;
            case NativeTypes.UiStatus.ERROR_CANCELED:
                return QuestUiResult.UserCanceled;
            case NativeTypes.UiStatus.ERROR_VERSION_UPDATE_REQUIRED:
                return QuestUiResult.VersionUpdateRequired;
            case NativeTypes.UiStatus.ERROR_TIMEOUT:
                return QuestUiResult.Timeout;
            case NativeTypes.UiStatus.ERROR_UI_BUSY:
                return QuestUiResult.UiBusy;
            default:
                break;
        }

        Logger.e("Encountered unknown native UI result: " + uiStatus);
        return QuestUiResult.InternalError;
    }

    /// <summary>
    /// A new QuestUiContext is made on every call, so each UI request keeps its own callback. Its
    /// response method is the delegate the manager invokes.
    /// </summary>
    private static System.Action<QuestManager.QuestUiResponse> AsQuestUiCallback(
        System.Action<QuestUiResult, IQuest, IQuestMilestone> callback)
    {
        QuestUiContext context = new QuestUiContext();
        context.callback = callback;
        return new System.Action<QuestManager.QuestUiResponse>(context.OnQuestUiResponse);
    }

    /// <summary>
    /// The null checks run before the type check. A quest that is not a NativeQuest is reported as BadInput
    /// with a null quest.
    /// </summary>
    public void Accept(IQuest quest, System.Action<QuestAcceptStatus, IQuest> callback)
    {
        // Same order as Fetch: the context holds the raw callback during the checks and the
        // wrapped one afterwards. The manager later reports through OnAcceptResponse.
        AcceptContext context = new AcceptContext();
        context.callback = callback;
        Misc.CheckNotNull(quest);
        Misc.CheckNotNull(context.callback);
        context.callback = Callbacks.AsOnGameThreadCallback(context.callback);
        NativeQuest questIntermediate = quest as NativeQuest;
        if (questIntermediate == null)
        {
            Logger.e("Encountered quest which did not originate from the server.");
            context.callback(QuestAcceptStatus.BadInput, null);
            return;
        }

        gameServices.Accept(questIntermediate, new System.Action<QuestManager.AcceptResponse>(context.OnAcceptResponse));
    }

    /// <summary>
    /// VALID becomes Success and five native errors map one to one. Any other value is logged and
    /// becomes InternalError.
    /// </summary>
    private static QuestAcceptStatus AsQuestAcceptStatus(NativeTypes.AcceptStatus acceptStatus)
    {
        switch (acceptStatus)
        {
            case NativeTypes.AcceptStatus.VALID:
                return QuestAcceptStatus.Success;
            case NativeTypes.AcceptStatus.ERROR_INTERNAL:
                return QuestAcceptStatus.InternalError;
            case NativeTypes.AcceptStatus.ERROR_NOT_AUTHORIZED:
                return QuestAcceptStatus.NotAuthorized;
            case NativeTypes.AcceptStatus.ERROR_QUEST_NOT_STARTED:
                return QuestAcceptStatus.QuestNotStarted;
            case NativeTypes.AcceptStatus.ERROR_QUEST_NO_LONGER_AVAILABLE:
                return QuestAcceptStatus.QuestNoLongerAvailable;
            case NativeTypes.AcceptStatus.ERROR_TIMEOUT:
                return QuestAcceptStatus.Timeout;
            default:
                break;
        }

        Logger.e("Encountered unknown response to quest acceptance: " + acceptStatus);
        return QuestAcceptStatus.InternalError;
    }

    /// <summary>
    /// A milestone must be a NativeQuestMilestone. Any other milestone gets BadInput and two nulls without reaching
    /// the service.
    /// </summary>
    public void ClaimMilestone(
        IQuestMilestone milestone,
        System.Action<QuestClaimMilestoneStatus, IQuest, IQuestMilestone> callback)
    {
        // Follows the Accept pattern with a three-argument callback. The wrapped callback is
        // stored before the type check, so both the BadInput path and the service reply use it.
        ClaimMilestoneContext context = new ClaimMilestoneContext();
        context.callback = callback;
        Misc.CheckNotNull(milestone);
        Misc.CheckNotNull(context.callback);
        context.callback = Callbacks.AsOnGameThreadCallback(context.callback);
        NativeQuestMilestone milestoneIntermediate = milestone as NativeQuestMilestone;
        if (milestoneIntermediate == null)
        {
            Logger.e("Encountered quest milestone which did not originate from the server.");
            context.callback(QuestClaimMilestoneStatus.BadInput, null, null);
            return;
        }

        gameServices.ClaimMilestone(milestoneIntermediate, new System.Action<QuestManager.ClaimMilestoneResponse>(context.OnClaimMilestoneResponse));
    }

    /// <summary>
    /// VALID becomes Success and five native errors map one to one. An unlisted value is logged and
    /// turned into InternalError.
    /// </summary>
    private static QuestClaimMilestoneStatus AsQuestClaimMilestoneStatus(NativeTypes.ClaimMilestoneStatus result)
    {
        switch (result)
        {
            case NativeTypes.ClaimMilestoneStatus.VALID:
                return QuestClaimMilestoneStatus.Success;
            case NativeTypes.ClaimMilestoneStatus.ERROR_INTERNAL:
                return QuestClaimMilestoneStatus.InternalError;
            case NativeTypes.ClaimMilestoneStatus.ERROR_MILESTONE_ALREADY_CLAIMED:
                return QuestClaimMilestoneStatus.MilestoneAlreadyClaimed;
            case NativeTypes.ClaimMilestoneStatus.ERROR_MILESTONE_CLAIM_FAILED:
                return QuestClaimMilestoneStatus.MilestoneClaimFailed;
            case NativeTypes.ClaimMilestoneStatus.ERROR_NOT_AUTHORIZED:
                return QuestClaimMilestoneStatus.NotAuthorized;
            case NativeTypes.ClaimMilestoneStatus.ERROR_TIMEOUT:
                return QuestClaimMilestoneStatus.Timeout;
            default:
                break;
        }

        Logger.e("Encountered unknown response to quest acceptance: " + result);
        return QuestClaimMilestoneStatus.InternalError;
    }

    private sealed partial class AcceptContext
    {
        /// <summary>
        /// Each context class carries only the wrapped callback. Because one instance is made per
        /// request, a reply goes only to the delegate of the call that created it.
        /// </summary>
        internal System.Action<QuestAcceptStatus, IQuest> callback;
    }

    private sealed partial class ClaimMilestoneContext
    {
        internal System.Action<QuestClaimMilestoneStatus, IQuest, IQuestMilestone> callback;
    }

    private sealed partial class FetchContext
    {
        internal System.Action<ResponseStatus, IQuest> callback;
    }

    private sealed partial class QuestUiContext
    {
        internal System.Action<QuestUiResult, IQuest, IQuestMilestone> callback;
    }

    private sealed partial class FetchMatchingContext
    {
        internal System.Action<ResponseStatus, List<IQuest>> callback;
    }
}
