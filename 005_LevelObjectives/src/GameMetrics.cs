/*
 * Turns game events into analytics events. Start subscribes handlers to XP, store, level, card,
 * competition, objective, trophy, ticket-popup and featured-page events, and most handlers build a
 * string-to-string parameter dictionary for MetricsManager.LogEventWithParameters. Counters that
 * span several events are kept in User settings rather than fields. Run counts go up on level
 * start and are reset on XP level-up or competition end, while spark and kudos spend builds up on
 * store purchases and is reported and zeroed when a competition ends. A per-level ObjectiveMetric
 * is created in OnLevelWillStart and handed the results in OnLevelResultStateWillShow, so those
 * two events must arrive in that order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public partial class GameMetrics : SingletonMonoBehaviour<GameMetrics> {
    /// <summary>
    /// Created once in Start; its constructor hooks the store's purchase-attempt and
    /// insufficient-funds events for sparks and kudos.
    /// </summary>
    StoreMetric m_storeMetric;
    /// <summary>
    /// Set only between OnLevelWillStart and OnLevelResultStateWillShow, and null outside a level.
    /// </summary>
    ObjectiveMetric m_objectiveMetric;

	/// <summary>
	/// The objective manager comes from the service locator rather than a singleton, so it must be
	/// registered there before this runs or the subscription below fails.
	/// </summary>
	void Start () {
        SingletonMonoBehaviour<XPManager>.Instance.OnXPLevelIncreased += OnXPLevelIncreased;
        // Opening a card pack goes to OnStoreItemPriceResolved, which reports the pack contents; a
        // finished purchase goes to OnStoreItemPurchased.
        StoreManager.instance.OnCardPackOpened += OnStoreItemPriceResolved;
        StoreManager.instance.OnPurchaseSucceeded += OnStoreItemPurchased;
        SingletonMonoBehaviour<GameController>.Instance.OnLevelWillStart += OnLevelWillStart;
        SingletonMonoBehaviour<GameController>.Instance.OnLevelResultStateWillShow += OnLevelResultStateWillShow;
        SingletonMonoBehaviour<CardManager>.Instance.OnCardUpgraded += OnTrickCardUpgraded;
        SingletonMonoBehaviour<Competitions.CompetitionController>.Instance.OnCompetitionWillEnd += OnCompetitionWillEnd;
        SingletonMonoBehaviour<Competitions.CompetitionController>.Instance.OnCompetitionDidQualify += OnCompetitionWillQualify;
        LevelObjectives.LevelObjectiveMgr objectiveMgr = SingletonMonoBehaviour<BrivaRo.DesignPatterns.ServiceLocators.ServiceLocator>.Instance.GetService<LevelObjectives.LevelObjectiveMgr>();
        objectiveMgr.OnObjectiveCompleted += OnObjectiveCompleted;

        GameLeaderboards.LeaderboardController.Instance.OnTrophyCollection += this.OnTrophyCollection;

        NoTicketsPopup.Instance.OnNoTickets += this.OnNoTickets;
        FeaturedPage.OnFeaturedCardPurchase += this.OnTrickCardUnlocked;

        m_storeMetric = new StoreMetric();
    }

    void OnApplicationPause(bool paused)
    {
        // Only the switch into pause sends the game_stat snapshot; resuming logs nothing.
        if (paused)
        {
            TrackSystemHealth();
        }
    }

	public static string GetCardMetricName(CardDefinition card)
    {
        // The implicit bool test on the card makes a missing card yield an empty name instead of
        // throwing.
        return (card) ? card.Name : string.Empty;
    }

    /// <summary>
    /// Logs leaderboard_rankings_seen at most once per leaderboard id. The last reported id is
    /// stored in the LastDisplayedRankings setting and compared first, so a repeat level start on
    /// the same leaderboard returns early, while a new competition with a different id logs once
    /// and overwrites it. Nothing is logged with no competition or on a tutorial track.
    /// </summary>
    void TrackLeaderboardRankingsSeen() {
        var leaderboardMeta = Competitions.CompetitionController.Instance.CurrentCompetition;
        if(leaderboardMeta == null)
            return;
        if(leaderboardMeta.TrackLevel.IsTutorialLevel)
            return;

        string lastDisplayedRankingDesc;
        if (User.Instance.GetSetting(UserSettingID.LastDisplayedRankings, out lastDisplayedRankingDesc) && lastDisplayedRankingDesc == leaderboardMeta.LeaderboardId)
            return;

        var parms = new Dictionary<string, string>();
        parms.Add("xpLevel", XPManager.Instance.CurrentXPLevel.XPLevel.ToString());
        parms.Add("leaderboardType", leaderboardMeta.TrackLevel.name);
        MetricsManager.LogEventWithParameters("leaderboard_rankings_seen", parms);

        // Saved only after logging, so the early return above matches from the next call on.
        User.Instance.SetSetting(UserSettingID.LastDisplayedRankings, leaderboardMeta.LeaderboardId);
    }

    /// <summary>
    /// One completion can produce two events: objective_completed for partial completions only, and
    /// tutorial_objective_completed whenever the tutorialComplete flag is set, partial or not. Both
    /// read the current competition's track name, so a current competition is required.
    /// </summary>
    void OnObjectiveCompleted(LevelObjectives.LevelObjectiveInstance instance, bool isPartial) {
        if (isPartial) {
            bool hasNonCoinReward = false;
            // fullCompletion becomes true at the first reward that is not a currency reward with
            // Coin in its card type name; rewards [coins, trick card] give True, while [coins]
            // alone or an empty list give False.
            for (int i = 0; i < instance.RewardList.Length; ++i) {
                var coinReward = instance.RewardList[i] as CurrencyReward;
                if (coinReward != null && coinReward.CardType.Name.Contains("Coin"))
                    continue;

                hasNonCoinReward = true;
                break;
            }

            var parms = new Dictionary<string, string>();
            parms.Add("objectiveName", instance.Definition.name);
            parms.Add("fullCompletion", hasNonCoinReward.ToString());
            parms.Add("leaderboardType", SingletonMonoBehaviour<Competitions.CompetitionController>.Instance.CurrentCompetition.TrackLevel.name);
            MetricsManager.LogEventWithParameters("objective_completed", parms);
        }

        if (SingletonMonoBehaviour<FFTutorial.TutorialFlagMgr>.Instance.GetFlag("tutorialComplete")) {
            var parms = new Dictionary<string, string>();
            parms.Add("objectiveName", instance.Definition.name);
            parms.Add("isPartial", isPartial.ToString());
            parms.Add("leaderboardType", SingletonMonoBehaviour<Competitions.CompetitionController>.Instance.CurrentCompetition.TrackLevel.name);
            MetricsManager.LogEventWithParameters("tutorial_objective_completed", parms);
        }
    }

    /// <summary>
    /// Logs one leaderboard_loadout_card_used event per loadout entry, so an empty loadout logs
    /// nothing. The track name here comes from the GameController's loaded level rather than from
    /// the competition.
    /// </summary>
    void TrackLoadoutCards() {
        List<TrickCardDefinition> loadout = SingletonMonoBehaviour<CardLoadoutController>.Instance.Loadouts.ToList();
        for(int i = 0; i < loadout.Count; ++i) {
            var parms = new Dictionary<string, string>();
            parms.Add("cardType", GetCardMetricName(loadout[i]));
            parms.Add("leaderboardType", SingletonMonoBehaviour<GameController>.Instance.TrackController.LoadedLevel.name);
            parms.Add("xp", XPManager.Instance.CurrentXPLevel.XPLevel.ToString());
            MetricsManager.LogEventWithParameters("leaderboard_loadout_card_used", parms);
        }
    }

    /// <summary>
    /// Builds the game_stat snapshot from persisted counts plus the current competition's run
    /// count, tutorial flag and a derived state string.
    /// </summary>
    void TrackSystemHealth() {
        int leaderboardCount = 0;
        User.Instance.GetSetting(UserSettingID.LeaderboardEntries_Count, out leaderboardCount);

        int loadoutEmptySlotCount = 0;
        User.Instance.GetSetting(UserSettingID.CardLoadoutController_LoadoutEmptySlotCount, out loadoutEmptySlotCount);

        int levelCount = 0;
        User.Instance.GetSetting(UserSettingID.LevelManager_LevelCount, out levelCount);

        var currentCompetition = Competitions.CompetitionController.Instance.CurrentCompetition;

        // -1 marks that there is no current competition, keeping it apart from a competition with
        // zero runs left.
        int remainingRuns = -1;
        if (currentCompetition != null)
            remainingRuns = currentCompetition.RunCount;

        bool isTutorial = false;
        // With no competition, isTutorial stays false; a competition without a track level also
        // reports false, after an error log.
        if (currentCompetition != null) {
            if (currentCompetition.TrackLevel != null)
                isTutorial = currentCompetition.TrackLevel.IsTutorialLevel;
            else
                UnityEngine.Debug.LogError("game metrics: loaded track level is null");
        }

        // The state is null with no competition, local while competing, waitingForRewards when the
        // leaderboard meta is missing or server collection is pending, and checkRewards otherwise.
        string currentCompetitonState;
        if (currentCompetition == null) {
            currentCompetitonState = "null";
        } else {
            if (currentCompetition.State == Competitions.CompetitionState.Competing) {
                currentCompetitonState = "local";
            } else {
                var leaderboardMeta = GameLeaderboards.LeaderboardController.Instance.GetLeaderboardMeta(Competitions.CompetitionController.Instance.CurrentCompetition.LeaderboardId);
                // A missing meta is treated the same as pending rewards, after logging an error.
                if (leaderboardMeta == null || leaderboardMeta.RewardState == GameLeaderboards.eRewardState.ServerCollectionPending) {
                    if (leaderboardMeta == null) UnityEngine.Debug.LogError("Game Metrics: no leademeta with leaderboard id " + Competitions.CompetitionController.Instance.CurrentCompetition.LeaderboardId);
                    currentCompetitonState = "waitingForRewards";
                } else {
                    currentCompetitonState = "checkRewards";
                }
            }
        }
        // The first three keys reuse the UserSettingID names, so the reported values line up with
        // the stored settings they came from.
        var parms = new Dictionary<string, string> {
            {UserSettingID.LeaderboardEntries_Count.ToString(), leaderboardCount.ToString()},
            {UserSettingID.CardLoadoutController_LoadoutEmptySlotCount.ToString(), loadoutEmptySlotCount.ToString()},
            {UserSettingID.LevelManager_LevelCount.ToString(), levelCount.ToString()},
            {"remainingCompetitionRuns", remainingRuns.ToString()},
            {"competitionState", currentCompetitonState},
            {"isInTutorial", isTutorial ? "true" : "false"}
        };
        MetricsManager.LogEventWithParameters("game_stat", parms);
    }

    /// <summary>
    /// A run is counted only while the competition is in the Competing state, in both the
    /// since-level-up and the per-competition counters. It then logs track_loaded, the
    /// rankings-seen and loadout events, and starts a fresh ObjectiveMetric. A current competition
    /// is required because its State is read directly.
    /// </summary>
    void OnLevelWillStart() {
        if(SingletonMonoBehaviour<Competitions.CompetitionController>.Instance.CurrentCompetition.State == Competitions.CompetitionState.Competing) {
            SingletonMonoBehaviour<User>.Instance.IncrementSetting(UserSettingID.Runcount_SinceXPLevel, 1);
            SingletonMonoBehaviour<User>.Instance.IncrementSetting(UserSettingID.Runcount_Current, 1);
        }

        int levelCount = 0;
        User.Instance.GetSetting(UserSettingID.LevelManager_LevelCount, out levelCount);

        int leaderboardCount = 0;
        User.Instance.GetSetting(UserSettingID.LeaderboardEntries_Count, out leaderboardCount);

        int loadoutEmptySlotCount = 0;
        User.Instance.GetSetting(UserSettingID.CardLoadoutController_LoadoutEmptySlotCount, out loadoutEmptySlotCount);

        var parms = new Dictionary<string, string>();
        parms.Add("xpLevel", XPManager.Instance.CurrentXPLevel.XPLevel.ToString());
        parms.Add(UserSettingID.CardLoadoutController_LoadoutEmptySlotCount.ToString(), loadoutEmptySlotCount.ToString());
        parms.Add(UserSettingID.LevelManager_LevelCount.ToString(), levelCount.ToString());
        MetricsManager.LogEventWithParameters("track_loaded", parms);

        TrackLeaderboardRankingsSeen();
        TrackLoadoutCards();

        // Replaces any earlier instance; OnLevelResultStateWillShow depends on this having been
        // set for the level.
        m_objectiveMetric = new ObjectiveMetric();
    }

    /// <summary>
    /// Needs OnLevelWillStart to have run for this level. The metric is cleared afterwards, so a
    /// second result event for the same level finds null.
    /// </summary>
    void OnLevelResultStateWillShow(LevelResults levelResults) {
        m_objectiveMetric.OnLevelResultStateWillShow(levelResults);
        m_objectiveMetric = null;
    }

    void OnTrickCardUpgraded(CardDefinition card) {
        var parms = new Dictionary<string, string>();
        parms.Add("cardType", GetCardMetricName(card));
        // The reported level is the inventory upgrade level plus one; an inventory level of 2 is
        // logged as 3.
        parms.Add("upgradeLvl", (SingletonMonoBehaviour<CardManager>.Instance.InventoryUpgradeLevel(card) + 1).ToString());
        MetricsManager.LogEventWithParameters("card_upgrade", parms);
    }

    /// <summary>
    /// Only the card name is reported; usedBadge is not sent.
    /// </summary>
    void OnTrickCardUnlocked(CardDefinition card, bool usedBadge) {
        var parms = new Dictionary<string, string>();
        parms.Add("cardType", card.Name);
        MetricsManager.LogEventWithParameters("bulkshop_card_unlocked", parms);
    }

    /// <summary>
    /// Currency cards give one key per currency name with its quantity. Trick cards are summed per
    /// rarity and reported as bulkshop_ plus the rarity name, and other categories are ignored. For
    /// example, two trick entries of the same rarity with quantities 3 and 2 give one key with
    /// value 5. Two currency entries with the same name make Add throw ArgumentException. The event
    /// name carries the store item name.
    /// </summary>
    void OnStoreItemPriceResolved(SelnoRelClient.Store.Core.StoreItem storeItem, List<CardDefinitionQuantity> cards) {
        Dictionary<string, string> parms = new Dictionary<string, string>();
        Dictionary<eTrickRarity, int> trickRarityCount = new Dictionary<eTrickRarity, int>();
        for(int i = 0; i < cards.Count; ++i) {
            var cardQ = cards[i];
            if(cardQ.Card.Category == CardDefinition.CardCategory.Currency) {
                parms.Add(GetCardMetricName(cardQ.Card), cardQ.Quantity.ToString());
			} else if(cardQ.Card.Category == CardDefinition.CardCategory.Trick) {
                // The cast assumes every Trick-category card is a TrickCardDefinition; any other
                // type throws InvalidCastException.
                var tc = (TrickCardDefinition)cardQ.Card;
                if(!trickRarityCount.ContainsKey(tc.TrickRarity)) {
                    trickRarityCount.Add(tc.TrickRarity, cardQ.Quantity);
                } else {
                    trickRarityCount[tc.TrickRarity] += cardQ.Quantity;
                }
			}
		}

        foreach(var kv in trickRarityCount) {
            parms.Add("bulkshop_" + kv.Key, kv.Value.ToString());
		}

        MetricsManager.LogEventWithParameters("store_purchased_" + storeItem.Name, parms);
	}

    /// <summary>
    /// Only successful, non-cancelled purchases are handled. The item's store front decides which
    /// events fire: featured, daily or bulkshop events for their fronts, and store_card_bought for
    /// every front except Bucks. The item's first cost then drives the one-time in-app-purchase
    /// event and the spark and kudos spend counters.
    /// </summary>
    void OnStoreItemPurchased(SelnoRelClient.Store.Core.StoreItem item, bool success, bool wasCancelled) {
        if(success == true && wasCancelled == false) {
            //localize our buy event to each type of store
            SelnoRelClient.Store.Core.StoreFront front = StoreManager.instance.StoreFrontCollection.GetStoreFrontByItem(item.ItemId);
            // Items that belong to no store front produce no events and update no counters.
            if(front == null) return;

            if(front.Name == "Featured") {
                var parm = new Dictionary<string, string>();
                parm.Add("cardType", item.Name);
                MetricsManager.LogEventWithParameters("featured_card_purchased", parm);
            }
            if(front.Name == "Tricks" || front.Name == "Gadgets") {
                // Matching is case-insensitive through ToLower, and a name containing both
                // substrings counts as daily.
                if(item.Name.ToLower().Contains("daily")) {
                    var parm = new Dictionary<string, string>();
                    parm.Add("cardType", item.Name);
                    MetricsManager.LogEventWithParameters("daily_card_bought", parm);
                }
                else if(item.Name.ToLower().Contains("bulkshop"))
                {
                    var parm = new Dictionary<string, string>();
                    parm.Add("cardType", item.Name);
                    MetricsManager.LogEventWithParameters("bulkshop_card_bought", parm);
                }
            }
            if(front.Name != "Bucks") {
                var parms = new Dictionary<string, string>();
                parms.Add("cardType", item.Name);
                parms.Add("storeType", (front == null)? "n/a" : front.Name);
                MetricsManager.LogEventWithParameters("store_card_bought", parms);
            }
            // Only the first cost entry is examined below.
            if(item.Costs == null || item.Costs.Length == 0) return;

            var iapCost = item.Costs[0] as SelnoRelClient.Store.Core.InAppPurchaseCost;

            // store_buck_item_purchased fires once per user: it needs the BuckPack_PurchasedBefore
            // setting to be absent, then stores true so later purchases skip it.
            if (iapCost != null) {
                bool purchasedBefore = false;
                if(!User.Instance.GetSetting(UserSettingID.BuckPack_PurchasedBefore, out purchasedBefore)) {
                    long startupUTCMills;
                    User.Instance.GetSetting(UserSettingID.App_FirstUTCStartMillis, out startupUTCMills);

                    // Whole days since the first recorded app start, truncated toward zero, so 36
                    // hours gives 1.
                    var span = SelnoRelClient.SelnoRelTime.UtcNow - SelnoRelClient.SelnoRelTime.Convert(startupUTCMills, DateTimeKind.Utc);
                    int totalDays = (int)span.TotalDays;

                    var parms = new Dictionary<string, string>();
                    parms.Add("storeProductId", item.Name);
                    parms.Add("totalDaysSessions", totalDays.ToString());
                    MetricsManager.LogEventWithParameters("store_buck_item_purchased", parms);
                    User.Instance.SetSetting(UserSettingID.BuckPack_PurchasedBefore, true);
                }
            }

            // These spent amounts build up in User settings until OnCompetitionWillEnd reports and
            // zeroes them.
            var sparkItem = item.Costs[0] as SelnoRelClient.Welrovio.StoreItems.SparksCostPackage;
            if(sparkItem != null) {
                User.Instance.IncrementSetting(UserSettingID.SparkSpender_SparksSpent, sparkItem.decryptedSparks);
            }

            var kudosItem = item.Costs[0] as SelnoRelClient.Welrovio.StoreItems.KudosCostPackage;
            if(kudosItem != null) {
                User.Instance.IncrementSetting(UserSettingID.KudosSpender_KudosSpent, kudosItem.decryptedKudos);
            }

        }
	}

    /// <summary>
    /// noTicketShown is always True, and wasBuy and wasDecline are opposites of the argument; true
    /// gives wasBuy True and wasDecline False.
    /// </summary>
    void OnNoTickets(bool isNoTickets) {
        var parms = new Dictionary<string, string>();
        parms.Add("noTicketShown", (true).ToString());
        parms.Add("wasBuy", isNoTickets.ToString());
        parms.Add("wasDecline", (!isNoTickets).ToString());
        MetricsManager.LogEventWithParameters("GUI_noTicketPopup", parms);
    }

    /// <summary>
    /// Reports runs and whole days since the previous level-up, then restarts both baselines. With
    /// no earlier level-up stored, the first app start time is the baseline, so a first level-up 50
    /// hours after install reports 2 days.
    /// </summary>
    void OnXPLevelIncreased() {
        int runCount = 0;
        User.Instance.GetSetting(UserSettingID.Runcount_SinceXPLevel, out runCount);

        long lastLevelUTCMillis;
        if (!User.Instance.GetSetting(UserSettingID.XPLevel_LastUTCMillis, out lastLevelUTCMillis))
            User.Instance.GetSetting(UserSettingID.App_FirstUTCStartMillis, out lastLevelUTCMillis);

        var span = SelnoRelClient.SelnoRelTime.UtcNow - SelnoRelClient.SelnoRelTime.Convert(lastLevelUTCMillis, DateTimeKind.Utc);
        int totalDays = (int)span.TotalDays;

        var parms = new Dictionary<string, string>();
        parms.Add("newXPLevel", XPManager.Instance.CurrentXPLevel.XPLevel.ToString());
        parms.Add("runsSinceLastLevel", runCount.ToString());
        parms.Add("daysSinceLastLevel", totalDays.ToString());
        MetricsManager.LogEventWithParameters("xp_level_increased", parms);

        // Reset only after logging, so the next level-up measures from this moment.
        User.Instance.SetSetting(UserSettingID.Runcount_SinceXPLevel, 0);
        User.Instance.SetSetting(UserSettingID.XPLevel_LastUTCMillis, SelnoRelClient.SelnoRelTime.UtcNowMillis);
    }

    /// <summary>
    /// totalTime is whole hours since the user started the competition, truncated, so 90 minutes
    /// gives 1.
    /// </summary>
    void OnCompetitionWillQualify(Competitions.CompetitionInstance completedCompetition) {
        var span = SelnoRelClient.SelnoRelTime.UtcNow - completedCompetition.UserStartTimeUTC;
        int hours = (int)span.TotalHours;

        var parms = new Dictionary<string, string>();
        parms.Add("leaderboardType", completedCompetition.TrackLevel.name);
        parms.Add("runCount", completedCompetition.RunCount.ToString());
        parms.Add("totalTime", hours.ToString());
        MetricsManager.LogEventWithParameters("leaderboard_entry_completed", parms);
    }

    /// <summary>
    /// Logs objective_not_completed for each incomplete loaded objective, with the key
    /// levelObjectiveString or bonusObjectiveString chosen by IsBonusObjective. On non-tutorial
    /// tracks it then logs the built-up spark, kudos and run counts. Finally it zeroes all three
    /// settings, whether or not loadout_track was logged.
    /// </summary>
    void OnCompetitionWillEnd(Competitions.CompetitionInstance compInstance) {
        Dictionary<string, string> parms;
        //Loop through all the objectives and if an objective was not met for this level, log it
        LevelObjectives.LevelObjectiveMgr objectiveMgr = SingletonMonoBehaviour<BrivaRo.DesignPatterns.ServiceLocators.ServiceLocator>.Instance.GetService<LevelObjectives.LevelObjectiveMgr>();
        var levelObjectiveList = objectiveMgr.GetLoadedObjectives();
        for(int i = 0; i < levelObjectiveList.Count; ++i) {
            var objective = levelObjectiveList[i];
            if(objective.IsComplete == false) {
                string type = (objective.Definition.IsBonusObjective == false)? "levelObjectiveString" : "bonusObjectiveString";
                parms = new Dictionary<string, string>();
                parms.Add("leaderboardType", compInstance.TrackLevel.name);
                // Concatenating with an empty string turns the index into text.
                parms.Add("objectiveSetIdx", "" + compInstance.ObjectiveSetIndex);
                parms.Add(type, objective.Definition.name);
                MetricsManager.LogEventWithParameters("objective_not_completed", parms);
            }
        }

        int sparksSpent = 0;
        int kudosSpent = 0;
        int runCount = 0;
        User.Instance.GetSetting(UserSettingID.SparkSpender_SparksSpent, out sparksSpent);
        User.Instance.GetSetting(UserSettingID.KudosSpender_KudosSpent, out kudosSpent);
        User.Instance.GetSetting(UserSettingID.Runcount_Current, out runCount);

        if(!compInstance.TrackLevel.IsTutorialLevel) {
            //track the load-up
            parms = new Dictionary<string, string>();
            parms.Add("leaderboardType", compInstance.TrackLevel.name);
            parms.Add("sparksExpendedThisRun", sparksSpent.ToString());
            parms.Add("kudosExpendedThisRun", kudosSpent.ToString());
            parms.Add("numberOfRun", runCount.ToString());
            MetricsManager.LogEventWithParameters("loadout_track", parms);
        }

        // The reset also runs on tutorial tracks, so their spend never carries into the next
        // competition.
        User.Instance.SetSetting(UserSettingID.KudosSpender_KudosSpent, 0);
        User.Instance.SetSetting(UserSettingID.SparkSpender_SparksSpent, 0);
        User.Instance.SetSetting(UserSettingID.Runcount_Current, 0);
    }

    /// <summary>
    /// Adds to the same counter that OnStoreItemPurchased increments for spark-cost items.
    /// </summary>
    void OnSparksSpent(int sparks) {
        User.Instance.IncrementSetting(UserSettingID.SparkSpender_SparksSpent, sparks);
    }

    void OnKudosSpent(int kudos) {
        User.Instance.IncrementSetting(UserSettingID.KudosSpender_KudosSpent, kudos);
    }

    /// <summary>
    /// Enum.IsDefined catches rank values with no named member, which are reported as unknown
    /// rather than as the digits ToString would give for an undefined enum value.
    /// </summary>
    void OnTrophyCollection(GameLeaderboards.LeaderboardController.ILeaderboardMeta meta) {
        string rankString;
        if( Enum.IsDefined(
            typeof(GameLeaderboards.eTrophyRank),
            (GameLeaderboards.eTrophyRank)meta.TrophyRank
        )) {
            rankString = ((GameLeaderboards.eTrophyRank)meta.TrophyRank).ToString();
        } else {
            rankString = "unknown";
        }

        var parms = new Dictionary<string, string>();
        parms.Add("leaderboardType", meta.TrackLevelName);
        parms.Add("trophyRank", rankString);
        parms.Add("numberOfRun", meta.RunCount.ToString());
        MetricsManager.LogEventWithParameters("leaderboard_competition_won", parms);
    }

    sealed partial class StoreMetric
    {
        /// <summary>
        /// A stack, so the most recent purchase attempt is the first one taken off.
        /// </summary>
        Stack<PurchaseRecord> m_pendingPurchases;
        List<PurchaseRecord> m_completedPurchases;
        SelnoRelClient.Store.Core.StoreItem m_currentItem;

        public StoreMetric()
        {
            // Sparks and kudos attempts share one start handler and one insufficient-funds
            // handler.
            StoreManager.instance.OnAttemptPurchaseSparks += OnPurchaseStarted;
            StoreManager.instance.OnItemPurchaseFailedInsufficientSparks += OnPurchaseFinished;
            StoreManager.instance.OnAttemptPurchaseKudos += OnPurchaseStarted;
            StoreManager.instance.OnItemPurchaseFailedInsufficientKudos += OnPurchaseFinished;
            m_pendingPurchases = new Stack<PurchaseRecord>();
            m_completedPurchases = new List<PurchaseRecord>();
        }

        /// <summary>
        /// Plain record of one purchase attempt: the item, whether it has finished and whether it
        /// succeeded.
        /// </summary>
        internal sealed class PurchaseRecord
        {
            public bool IsComplete;
            public SelnoRelClient.Store.Core.StoreItem Item;
            public bool WasSuccessful;
        }
    }

    sealed partial class ObjectiveMetric
    {
        int m_objectiveCount;
        int m_completedCount;
        int m_bonusCount;
        LevelResults m_levelResults;

        bool IsReported { get; set; }

        public ObjectiveMetric()
        {
            // Construction goes through Reset, so a new instance starts in the same state as a
            // reset one.
            Reset();
        }
    }
}
