/*
 * Schedules, stores and switches the current competition. Server data, loaded as a hybrid asset,
 * defines a repeating cycle of competitions that starts at a fixed UTC date.
 * CalculateDateTimeForMillis maps a time onto that cycle to pick a competition type with its start
 * and end, and CreateCompetitionForTimeMillis builds the instance with a leaderboard id and an
 * objective set chosen by XP level. Initialise must run first, to load server data and follow
 * asset reloads. LoadCompetition then picks a pending, saved or new competition,
 * CheckForExpiredCompetition replaces it once it is no longer valid, and every switch goes through
 * SetCurrentCompetition(comp, reloadedFromSave).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Competitions.ServerData;
using SelnoRelClient;
using BrivaRo.DesignPatterns.ServiceLocators;
using LevelObjectives;
using MiniJSON;
using ResourceMan;
using UnityEngine;

namespace Competitions
{
	public partial class CompetitionController : SingletonMonoBehaviour<CompetitionController>, CompetitionInstance.IDelegate
	{
		[SerializeField]
		private CompetitionControllerDataClient m_DataClient = null;

		[SerializeField]
		[HybridAssetPath]
		private string m_DataServerPath = null;

		public CompetitionControllerDataClient DataClient { get { return m_DataClient; } }
		public CompetitionControllerDataServer DataServer { get { return m_DataServer; } }

		private CompetitionInstance m_CurrentCompetition = null;
		private List<CompetitionInstance> m_Competitions = null;

		// Notifications
		public delegate void CompetitionLoad(CompetitionInstance competition, bool reloadedFromSave);
		public event Action<CompetitionInstance> OnCompetitionDidBegin;
		public event Action<CompetitionInstance> OnCompetitionDidQualify;
		public event Action<CompetitionInstance> OnCompetitionLoadedFromSave;
		public event Action<CompetitionInstance> OnCompetitionWillEnd;
		public event Action<CompetitionInstance> OnCompetitionWillBeUnloaded;

		public CompetitionInstance CurrentCompetition { get { return m_CurrentCompetition; } }
		private void SetCurrentCompetition(CompetitionInstance instance) { m_CurrentCompetition = instance; }

		private CompetitionControllerDataServer m_DataServer = null;

		private bool m_IsLoaded = false;

		private LevelObjectiveMgr m_LevelObjectiveMgr = null;
		/// <summary>
		/// Looked up lazily from the service locator and cached once found. A null result is looked
		/// up again on the next access.
		/// </summary>
		public LevelObjectiveMgr LevelObjectiveMgr
		{
			get
			{
				if (m_LevelObjectiveMgr == null)
				{
					m_LevelObjectiveMgr = ServiceLocator.Instance.GetService<LevelObjectiveMgr>();
				}
				return m_LevelObjectiveMgr;
			}
		}

		/// <summary>
		/// Competitions that start before this date count as expired in HasCurrentExpired.
		/// </summary>
		private DateTime ForceKillStartDate
		{
			get
			{
				return SelnoRelTime.Convert(DataServer.ForceKillCompetitionStartDateUTC, DateTimeKind.Utc);
			}
		}

		private long? m_CompetitionTimeOffset = null;
		private long GetCompetitionTimeOffset()
		{
			if (!m_CompetitionTimeOffset.HasValue)
			{
				m_CompetitionTimeOffset = 0;
			}
			return m_CompetitionTimeOffset.Value;
		}

		private void SetCompetitionTimeOffset(long offset)
		{
			m_CompetitionTimeOffset = offset;
		}

		private bool m_DebugMode = false;

		private bool m_IsInitialised = false;
		public bool IsInitialised { get { return m_IsInitialised; } }

		private CompetitionInstance m_PendingCompetition = null;
		public CompetitionInstance PendingCompetition { get { return m_PendingCompetition; } }

		private void Start()
		{

		}

		/// <summary>
		/// A second call logs an error and returns before it can subscribe to the asset events
		/// twice. The subscriptions drop server data when hybrid assets unload and reload it when
		/// they load.
		/// </summary>
		public void Initialise()
		{
			if (m_IsInitialised)
			{
				Debug.LogError("Competitions.CompetitionController.Initialise(): Already initialised.");
				return;
			}
			m_IsInitialised = true;
			ReloadServerData();
			SingletonMonoBehaviour<HybridAssetMgr>.Instance.OnHyrbidAssetsWillUnload += UnloadHybridAssets;
			SingletonMonoBehaviour<HybridAssetMgr>.Instance.OnHyrbidAssetsWereLoaded += LoadHybridAssets;
		}

		/// <summary>
		/// A pending competition takes priority, then a saved one, then a new one for the current
		/// time. Only the saved path counts as reloaded-from-save. The closing expiry check can at
		/// once replace a saved competition that has expired.
		/// </summary>
		public void LoadCompetition()
		{
			if (CurrentCompetition != null)
			{
				Debug.LogError("Competitions.CompetitionController.LoadCompetition() called when there is already a competition loaded.");
			}

			bool reloadedFromSave;
			CompetitionInstance competition;
			if (m_PendingCompetition != null)
			{
				competition = m_PendingCompetition;
				m_PendingCompetition = null;
				reloadedFromSave = false;
			}
			else
			{
				competition = LoadCurrentCompetition();
				if (competition != null)
				{
					reloadedFromSave = true;
				}
				else
				{
					reloadedFromSave = false;
					competition = CreateTodaysCompetition();
				}
			}

			SetCurrentCompetition(competition, reloadedFromSave);

			CheckForExpiredCompetition();
		}
		[ContextMenu("Reload Server Data")]
		private void ReloadServerData()
		{
			// A missing asset leaves m_DataServer null and only logs. Later reads of DataServer
			// fields then fail.
			m_DataServer = SingletonMonoBehaviour<HybridAssetMgr>.Instance.LoadAsset<CompetitionControllerDataServer>(m_DataServerPath);
			if (m_DataServer == null)
			{
				MoonBugHelper.LogError(string.Format("CompetitionController.ReloadServerData() could not load server data at [{0}] it is NULL. This will probably crash Logitech!", m_DataServerPath), null, false);
			}
		}

		/// <summary>
		/// Steps backwards by building the competition for one second before each start. It stops
		/// at an infinite competition, at a repeated track level, or after at most
		/// CompetitionOrder.Length - 1 steps, because the counter is incremented before the
		/// compare: 3 entries allow 2 past instances, and 0 or 1 entries allow none.
		/// </summary>
		public CompetitionInstance[] GeneratePastCompetitions()
		{
			if (CurrentCompetition == null)
			{
				return new CompetitionInstance[0];
			}

			List<CompetitionInstance> instances = new List<CompetitionInstance>();
			CompetitionInstance lastCompetition = CurrentCompetition;
			int emergencyBreak = 0;
			while (++emergencyBreak < DataServer.CompetitionOrder.Length)
			{
				if (lastCompetition.IsInfiniteCompetition)
				{
					// Infinite competitions don't generate past instances...
					break;
				}

				var pastCompetition = CreateCompetitionForTimeMillis(SelnoRelTime.Convert(lastCompetition.StartTimeUTC) - 1000, null, -1);

				if (instances.Any(k => k.TrackLevel == pastCompetition.TrackLevel))
				{
					break;
				}

				instances.Add(pastCompetition);
				lastCompetition = pastCompetition;
			}
			return instances.ToArray();
		}

		/// <summary>
		/// Same step limit as GeneratePastCompetitions, but moving forward to one second past each
		/// end, and with no repeat check.
		/// </summary>
		public CompetitionInstance[] GenerateFutureCompetitions()
		{
			if (CurrentCompetition == null)
			{
				return new CompetitionInstance[0];
			}

			List<CompetitionInstance> instances = new List<CompetitionInstance>();
			int emergencyBreak = 0;
			CompetitionInstance lastCompetition = CurrentCompetition;
			while (++emergencyBreak < DataServer.CompetitionOrder.Length)
			{
				if (lastCompetition.IsInfiniteCompetition)
				{
					// Infinite competitions don't generate future instances...
					break;
				}
				var futureComp = CreateCompetitionForTimeMillis(SelnoRelTime.Convert(lastCompetition.EndTimeUTC) + 1000, null, -1);
				instances.Add(futureComp);
				lastCompetition = futureComp;
			}
			return instances.ToArray();
		}

		public CompetitionInstance CreateTodaysCompetition(string overrideTrackLevel = null, int objectiveSetIndex = -1)
		{
			long timeOffset = 0;
			return CreateCompetitionForTimeMillis(SelnoRelTime.UtcNowMillis + timeOffset, overrideTrackLevel, objectiveSetIndex);
		}

		/// <summary>
		/// The schedule always decides the start and end. An override path replaces only the track
		/// level that the schedule's competition name would resolve to. A name that the client data
		/// can't resolve throws. An objective set index of -1 picks the set for the player's
		/// current XP level.
		/// </summary>
		private CompetitionInstance CreateCompetitionForTimeMillis(long utcMillis, string overrideTrackLevel, int objectiveSetIndex)
		{
			int competitionTypeIndex;
			long startTime, endTime;
			CalculateDateTimeForMillis(utcMillis, out competitionTypeIndex, out startTime, out endTime);

			string trackLevelPath;
			if (overrideTrackLevel == null)
			{
				string competitionName = DataServer.CompetitionOrder[competitionTypeIndex].Name;
				trackLevelPath = DataClient.FindCompetitionPathFromName(competitionName);
				if (trackLevelPath == null)
				{
					throw new Exception("Competitions.CompetitionController.GenerateTodaysCompetition(): Couldn't find competition with name: " + competitionName);
				}
			}
			else
			{
				trackLevelPath = overrideTrackLevel;
			}

			int objectiveSet;
			if (objectiveSetIndex == -1)
			{
				objectiveSet = DataServer.GetObjectiveSetIndexForXPLevel(SingletonMonoBehaviour<XPManager>.Instance.CurrentXPLevel.XPLevel);
			}
			else
			{
				objectiveSet = objectiveSetIndex;
			}

			var instance = new CompetitionInstance(this, CalculateLeaderboardIdentifier(trackLevelPath, endTime), trackLevelPath, objectiveSet, startTime, endTime);

			return instance;
		}

		/// <summary>
		/// An infinite competition has start and end 0, so its leaderboard id ends in 0, and the
		/// expiry and past/future generation skip their time checks for it.
		/// </summary>
		public CompetitionInstance CreateInfiniteCompetition(string trackLevelPath, int objectiveSetIndex)
		{
			int objectiveSet;
			if (objectiveSetIndex == -1)
			{
				objectiveSet = DataServer.GetObjectiveSetIndexForXPLevel(SingletonMonoBehaviour<XPManager>.Instance.CurrentXPLevel.XPLevel);
			}
			else
			{
				objectiveSet = objectiveSetIndex;
			}

			var instance = new CompetitionInstance(this, CalculateLeaderboardIdentifier(trackLevelPath, 0), trackLevelPath, objectiveSet, 0, 0);
			return instance;
		}

		public static string CalculateLeaderboardIdentifier(string trackLevelName, long utcTime)
		{
			string gameLevel = CalculateCompetitionNameFromPath(trackLevelName);
			// Integer division turns milliseconds into whole hours, so two ends in the same hour
			// share an id. For example, 7,200,000 ms gives the suffix 2.
			long _time = utcTime / (3600000);
			return string.Format("Comp{0}{1}", gameLevel, _time);
		}

		public static string CalculateCompetitionNameFromPath(string path)
		{
			return ResourceMan.ResMan.PrettyAssetName(path);
		}

		public void SetDebugCompetition(string debugTrackLevelPath, int objectiveSetIndex = -1)
		{
			// Nothing in this class sets debug mode back to false, so saving stays off from here
			// on.
			m_DebugMode = true;
			var competition = CreateTodaysCompetition(debugTrackLevelPath, objectiveSetIndex);

			SetCurrentCompetition(competition, false);
		}

		public void SetPendingCompetition(CompetitionInstance comp)
		{
			m_PendingCompetition = comp;
		}

		[ContextMenu("End Competition")]
		public void EndCurrentCompetition()
		{
			// Only marks the competition as force-expired and saves it. The actual replacement
			// happens at the next CheckForExpiredCompetition.
			if (CurrentCompetition != null)
			{
				CurrentCompetition.ForceExpired = true;
				SaveCompetition();
			}
		}

		/// <summary>
		/// A null current competition deletes the saved key, so nothing stale is reloaded later.
		/// </summary>
		public void SaveCompetition()
		{
			if (m_DebugMode)
			{
				MoonBugHelper.LogWarning("Competitions.CompetitionController: Save is not supported in debug mode.", null, false);
				return;
			}

			if (CurrentCompetition != null)
			{
				object obj = CurrentCompetition.SaveToJsonObj();
				SingletonMonoBehaviour<User>.Instance.SetSetting(SaveKey, Json.Serialize(obj));
			}
			else
			{
				SingletonMonoBehaviour<User>.Instance.DeleteKey(SaveKey);
			}
		}

		/// <summary>
		/// A missing or empty setting gives null, and LoadCompetition then creates today's
		/// competition. Competition names in the save are resolved back to paths through the client
		/// data.
		/// </summary>
		public CompetitionInstance LoadCurrentCompetition()
		{
			string jsonString;
			SingletonMonoBehaviour<User>.Instance.GetSetting(SaveKey, out jsonString);

			CompetitionInstance instance = null;
			if (!string.IsNullOrEmpty(jsonString))
			{
				var decode = Json.Deserialize(jsonString);
				instance = CompetitionInstance.LoadFromJsonObj(decode, this, DataClient.FindCompetitionPathFromName);
				if (instance == null)
				{
					return null;
				}
				if (instance != null)
				{
					MoonBugHelper.Log("[PSL-878][Look for previous competition save data] Competition time has changed. " + instance);
				}
			}
			return instance;
		}

		/// <summary>
		/// Hours since the cycle start are split into whole cycles plus an offset, and the offset
		/// is walked through CompetitionOrder lengths. With cycle hours 96 and lengths 24, 48, 24,
		/// a time 130 h after the start is cycle 1 with offset 34. That skips entry 0 (24 h), picks
		/// entry 1, starts at 96 + 24 = 120 h and ends at 168 h.
		/// </summary>
		private void CalculateDateTimeForMillis(long utcMillis, out int competitionTypeIndex, out long competitionStartTime, out long competitionEndTime)
		{
			DateTime cycleStartTime = SelnoRelTime.Convert(DataServer.CompetitionCycleStartDateUTC, DateTimeKind.Utc);
			TimeSpan timeSinceFirstCycle = new TimeSpan((utcMillis - DataServer.CompetitionCycleStartDateUTC) * TimeSpan.TicksPerMillisecond);
			DateTime startDate;

			// A time exactly at the cycle start has 0 hours and falls to the else branch.
			if (timeSinceFirstCycle.TotalHours > 0)
			{
				// TimeCompetitionOffset is in hours
				int totalCycleHours = DataServer.GetCompetitionCycleHours();
				// The number of times we have cycled through the competition cycle calendar
				int cycleNumber = (int)(timeSinceFirstCycle.TotalHours / totalCycleHours);
				// Time into the cycle, in hours
				float cycleTotalHours = (float)(timeSinceFirstCycle.TotalHours % totalCycleHours);
				// Determine which competition type is active
				competitionTypeIndex = -1;
				float type_start_hour = 0;
				int i = 0;
				for (; i < DataServer.CompetitionOrder.Length; i++)
				{
					CompetitionServerData cc = DataServer.CompetitionOrder[i];
					if (type_start_hour + cc.LengthHours > cycleTotalHours)
					{
						competitionTypeIndex = i;
						break;
					}
					type_start_hour += cc.LengthHours;
				}

				startDate = cycleStartTime.AddHours(cycleNumber * totalCycleHours + type_start_hour);
				var endDate = startDate.AddHours(DataServer.CompetitionOrder[competitionTypeIndex].LengthHours);

				competitionEndTime = SelnoRelTime.Convert(endDate);
			}
			else
			{
				// Time hasn't caught up with the start of the competition cycle calendar. Use the first competition,
				// and the start of the cycle calendar as its timespan.
				competitionTypeIndex = 0;
				// Before the cycle starts, the first competition runs from the given time until
				// the cycle start plus its length.
				startDate = SelnoRelTime.Convert(utcMillis, DateTimeKind.Utc);

				var endDate = cycleStartTime.AddHours(DataServer.CompetitionOrder[competitionTypeIndex].LengthHours);
				competitionEndTime = SelnoRelTime.Convert(endDate);
			}

			competitionStartTime = SelnoRelTime.Convert(startDate);
		}

		[ContextMenu("Skip Competition")]
		public void DebugSkipCompetition()
		{
			if (!CurrentCompetition.IsInfiniteCompetition)
			{
				// Stores the milliseconds left until the current end, then expires the current
				// competition.
				SetCompetitionTimeOffset((long)(CurrentCompetition.EndTimeUTC - SelnoRelTime.UtcNow).TotalMilliseconds);
			}
			CurrentCompetition.SetExpired();
		}

		[ContextMenu("Reset Competition Offset ")]
		public void DebugResetCompetition()
		{
			SetCompetitionTimeOffset(0);
			CurrentCompetition.SetExpired();
		}

		public bool HasCurrentExpired()
		{
			// Competition is marked as force expired
			if (CurrentCompetition == null || CurrentCompetition.ForceExpired)
			{
				return true;
			}

			if (PendingCompetition != null)
			{
				return true;
			}

			if (!CurrentCompetition.IsInfiniteCompetition)
			{
				// Check if competition is not yet valid, this section will catch if a competition was saved to the device
				// where the player changed their clock to later dates in order to cheat the leaderboard. We know this is
				// cheating, because the game sets the ForceKillStart date to the last time a user could trust the device clock
				// and there was a connection to the server.
				if (CurrentCompetition.StartTimeUTC < ForceKillStartDate)
				{
					Debug.LogWarning(string.Format("Corruption in save data, Competition trackLevel: {0}, Start time later then corruption threshold.\n CompetitionStartTimeUTC:{1}\nCorruptionThreshold:{2}", CurrentCompetition.TrackLevel.name, CurrentCompetition.StartTimeUTC, ForceKillStartDate));
					return true;
				}

				// Check if the stored competition has expired
				if (CurrentCompetition.EndTimeUTC < SelnoRelTime.UtcNow)
				{
					MoonBugHelper.Log("[PSL-878][Look for previous competition save data] Competition time has changed.");
					return true;
				}
			}

			return false;
		}


		/// <summary>
		/// If the current competition expires then generate a new one, return true if it changes the competition
		/// </summary>
		public bool CheckForExpiredCompetition()
		{
			// Reloads server data first so the schedule and force-kill date used below are fresh.
			// A pending competition is used before a new one for now.
			ReloadServerData();
			if (HasCurrentExpired())
			{
				MoonBugHelper.Log("[PSL-878][Finding new competition] Competition Expired: " + CurrentCompetition);
				CompetitionInstance newCompetition;
				if (m_PendingCompetition != null)
				{
					newCompetition = m_PendingCompetition;
					m_PendingCompetition = null;
				}
				else
				{
					newCompetition = CreateTodaysCompetition();
				}

				SetCurrentCompetition(newCompetition, false);
				// The current competition is saved again after the switch, which keeps a
				// debug-mode warning or a null result in step with the saved key.
				SaveCompetition();
				return true;
			}

			return false;
		}

		/// <summary>
		/// The old competition gets WillBeUnloaded when the new one came from a save and WillEnd
		/// otherwise, and its objectives are deactivated before the new ones are activated. The new
		/// competition is saved, then gets LoadedFromSave or DidBegin. A null comp just leaves no
		/// current competition.
		/// </summary>
		private void SetCurrentCompetition(CompetitionInstance comp, bool reloadedFromSave)
		{
			// Notification for old competition
			if (CurrentCompetition != null)
			{
				if (reloadedFromSave)
				{
					if (OnCompetitionWillBeUnloaded != null)
					{
						OnCompetitionWillBeUnloaded(CurrentCompetition);
					}
				}
				else
				{
					if (OnCompetitionWillEnd != null)
					{
						OnCompetitionWillEnd(CurrentCompetition);
					}
				}

				CurrentCompetition.DeactivateObjectives();
				SetCurrentCompetition(null);
			}

			if (comp != null)
			{
				comp.ActivateObjectives();
				SetCurrentCompetition(comp);
				SaveCompetition();
				LogCompetitions();

				if (reloadedFromSave)
				{
					if (OnCompetitionLoadedFromSave != null)
					{
						OnCompetitionLoadedFromSave(CurrentCompetition);
					}
				}
				else
				{
					if (OnCompetitionDidBegin != null)
					{
						OnCompetitionDidBegin(CurrentCompetition);
					}
				}
			}
		}

		private void LogCompetitions()
		{
			StringBuilder sb = new StringBuilder("## Competition History ##");
			sb.AppendLine();
			LogCompetition(sb, CurrentCompetition);

			// Future comps
			var futureComps = GenerateFutureCompetitions();
			sb.AppendLine("## Until " + futureComps.Length + " Competitions ##");
			for (int i = 0; i < futureComps.Length; i++)
			{
				LogCompetition(sb, futureComps[i]);
			}

			var pastComps = GenerateFutureCompetitions();
			sb.AppendLine("## Since " + pastComps.Length + " Competitions ##");
			for (int i = 0; i < pastComps.Length; i++)
			{
				LogCompetition(sb, pastComps[i]);
			}
		}

		private void LogCompetition(StringBuilder sb, CompetitionInstance c)
		{
			if (c == null)
			{
				sb.AppendLine("<NULL COMPETITION>");
			}
			else
			{
				sb.AppendLine(string.Format("Competition {0} lasting {1} hours from {2} until {3}", c.TrackLevel.name, (c.EndTimeUTC - c.StartTimeUTC).TotalHours, c.StartTimeUTC, c.EndTimeUTC));
			}
		}


		/// <summary>
		/// Throws on the first bad entry: a force-kill date after the cycle start, a non-positive
		/// length, a name the singleton's client data can't find, a collection window under 1 hour,
		/// or an objective set whose MinimumXPLevel is lower than the one before it. Equal
		/// neighbours pass.
		/// </summary>
		public static void ValidateServerData(CompetitionControllerDataServer dataServer, bool haltOnFail)
		{
			if (dataServer.ForceKillCompetitionStartDateUTC > dataServer.CompetitionCycleStartDateUTC)
			{
				throw new Exception("ForceKillCompetitionStartDateUTC is later than CompetitionCycleStartDateUTC");
			}

			CompetitionControllerDataClient clientData = Singleton;
			for (int i = 0; i < dataServer.CompetitionOrder.Length; i++)
			{
				var cc = dataServer.CompetitionOrder[i];
				if (cc.LengthHours <= 0)
				{
					throw new Exception(string.Format("Competition {0} does not have positive LengthHours", cc.Name));
				}
				string t = clientData.FindCompetitionPathFromName(cc.Name);
				if (t == null)
				{
					throw new Exception(string.Format("Competition {0} not found in Asset Data For Competitions", cc.Name));
				}
			}

			if (dataServer.LeaderboardMaxCollectionWindowHours < 1)
			{
				throw new Exception(string.Format("LeaderboardMaxCollectionWindowHours must be greater than or equal to 1"));
			}

			int lastLevel = -1;
			for (int i = 0; i < dataServer.ObjectiveSets.Length; i++)
			{
				if (i > 0 && dataServer.ObjectiveSets[i].MinimumXPLevel < lastLevel)
				{
					throw new Exception("Competitions.CompetitionController.ValidateServerData(): XPLevel lists in CompetitionControllerDataServer.ObjectiveSets are not in strictly increasing order, or the XPLevels are not valid.");
				}
				lastLevel = dataServer.ObjectiveSets[i].MinimumXPLevel;
			}
		}

		private static CompetitionControllerDataClient Singleton
		{
			get
			{
				return SingletonMonoBehaviour<CompetitionController>.Instance.DataClient;
			}
		}

		private static CompetitionControllerDataServer SingletonDataServer
		{
			get
			{
				return SingletonMonoBehaviour<CompetitionController>.Instance.DataServer;
			}
		}

		/// <summary>
		/// Regenerates the past and future lists, then raises OnCompetitionDidQualify for the
		/// qualifying instance.
		/// </summary>
		void CompetitionInstance.IDelegate.OnCompetitionQualified(CompetitionInstance competition)
		{
			GeneratePastCompetitions();
			GenerateFutureCompetitions();
			if (OnCompetitionDidQualify != null)
			{
				OnCompetitionDidQualify(competition);
			}
		}

		public void UnloadHybridAssets()
		{
			m_DataServer = null;
		}

		public void LoadHybridAssets()
		{
			ReloadServerData();
		}
	}
}
