using System.Collections.Generic;
using UnityEngine;
using System;

namespace MessageScreens
{
	public partial class MessageManager
	{
		/// <summary>
		/// This class stores the message space data persistently, as set up in the inspector.
		/// </summary>
		[Serializable]
		public class MessageSpaceData
		{
			[Tooltip("This can be a UI Panel name which would be triggered automatically when that panel shows, or a space name that is manually requested by code")]
			public string m_SpaceName;
			
			[Tooltip("How many times this can appear in the space before the space's max message counters are reset.")]
			public int m_MaxMessagesPerSpace;	// describes the maximum number of times a thing can appear on a UI panel. Think of it being when you close the game then open it again, how many times
			// can you get the panel to appear? This represents that number. Used to do things like only show the powerup screens x times per session.
		}

		/// <summary>
		/// This class stores the message space data at runtime, this is never serialized.
		/// </summary>
		public class MessageSpaceModel
		{
			/// <summary>
			/// Kept by reference, so a limit later written into the data, for example by server
			/// overrides, is read by MaxMessageCountReached without rebuilding the model.
			/// </summary>
			MessageSpaceData m_Data;
			int m_CurMessageCount;
			int m_TimesVisited;

			public MessageSpaceModel(MessageSpaceData data)
			{
				m_Data = data;
			}

			public string SpaceName
			{
				get
				{
					return m_Data.m_SpaceName;
				}
			}

			public int VisitCount
			{
				get
				{
					return m_TimesVisited;
				}
			}

			/// <summary>
			/// With a limit of 0 this is true from the start, so only types that ignore the message
			/// limit can show in the space.
			/// </summary>
			public bool MaxMessageCountReached()
			{
				return m_CurMessageCount >= m_Data.m_MaxMessagesPerSpace;
			}

			public void OnMessageShown()
			{
				++m_CurMessageCount;
			}

			/// <summary>
			/// Each visit resets the shown count, so the limit applies per visit; a VisitCount of 1
			/// means this is the first visit.
			/// </summary>
			public void OnSpaceVisited()
			{
				m_TimesVisited ++;
				ResetMessageCount();
			}

			public void ResetMessageCount()
			{
				m_CurMessageCount = 0;
			}
		}

		[Serializable]
		public class MessageTypeData
		{
			// Message data that persists and is defined in the inspector is stored in this class
			public string typeName;
			public List<ScreenData> screenData = new List<ScreenData>();
			public float displayBlackout;
			public bool removeIfNotReady;
			public bool allowBeforeTutorial;
			public float firstShownHours;
			public float firstShownRuns;
			public bool ignoredInChinaBuilds;
			public bool disabled;
			public bool ignoreMessageLimit;

			public override string ToString()
			{
				return "[Message Type: "+typeName+"]";
			}

			/// <summary>
			/// Returns the first entry for the space. ignoreDisabled lets server overrides find and
			/// re-enable disabled screens, while normal lookups skip them.
			/// </summary>
			public ScreenData FindScreenData(string spaceName, bool ignoreDisabled = false)
			{
				for(int i = 0; i < screenData.Count; i++)
				{
					if(screenData[i].enabled || ignoreDisabled)
					{
						if(screenData[i].presentationSpaceName == spaceName)
						{
							return screenData[i];
						}
					}
				}
				return null;
			}
		}

		[Serializable]
		public class ScreenData
		{
			public bool enabled;
			public string presentationSpaceName;
			public string messagePanelName;
			public float showDelay;
			/// <summary>
			/// Defaults to true so a message may show on the first visit unless this is turned off.
			/// </summary>
			public bool showOnFirstVisit = true;
		}

		public class MessageData
		{
			public string messageTypeName;
			public string messagePanelName;
			public object messageData;

			MessageTypeData m_MsgPriorityRef;

			/// <summary>
			/// Resolved by type name from the manager when first read; if the name is unknown, the
			/// lookup is tried again on every read.
			/// </summary>
			public MessageTypeData messagePriorityRef
			{
				get
				{
					if(m_MsgPriorityRef == null)
					{
						m_MsgPriorityRef = SingletonMonoBehaviour<MessageManager>.Instance.GetMessagePriority(messageTypeName);
					}
					return m_MsgPriorityRef;
				}
				set
				{
					m_MsgPriorityRef = value;
				}
			}

			public UIScreen GetUIScreen()
			{
				UIPanel panel = UI.Instance.GetPanel(messagePanelName);
				if(panel != null)
				{
					// The search starts at the panel itself, so a panel sitting on its own
					// UIScreen returns that screen.
					return panel.GetComponentInParent<UIScreen>();
				}
				else
				{
					UnityEngine.Debug.LogError("MsgMgr: Panel not found: " + messagePanelName);
				}
				return null;
			}

			public override string ToString()
			{
				return "[Message Data: "+messageTypeName+"]";
			}
		}
	}
}
