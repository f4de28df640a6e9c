#define MESSAGE_MGR_LOG

using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.Diagnostics;
using UnityEngine.Serialization;
using SelnoRelClient;

#if UNITY_EDITOR 
using UnityEditor;
#endif

namespace MessageScreens
{
	public partial class MessageManager : SingletonMonoBehaviour<MessageManager>
	{
		public MessageSpaceData[] m_MsgSpaceData;
		MessageSpaceModel[] m_MsgSpaceModel;
		bool m_ServerOverridesRequested;
		string m_DebugMessageName = null;
		bool m_TutorialComplete;
		
		[FormerlySerializedAs("MessageTypes")]
		public List<MessageTypeData> MessagePriorities;
		List<MessageData> m_PendingMessages = new List<MessageData>();
		List<MessageData> m_DelayingMessages = new List<MessageData>();

		static SelnoRelWindow s_SelnoRelWindow = new SelnoRelWindow();

		public MessageSpaceData FindMsgSpaceData(string spaceName)
		{
			for(int i = 0; i < m_MsgSpaceData.Length; i++)
			{
				if(m_MsgSpaceData[i].m_SpaceName == spaceName)
				{
					return m_MsgSpaceData[i];
				}
			}
			return null;
		}
		
		public MessageSpaceModel FindMsgSpace(string spaceName)
		{
			for(int i = 0; i < m_MsgSpaceModel.Length; i++)
			{
				if(m_MsgSpaceModel[i].SpaceName == spaceName)
				{
					return m_MsgSpaceModel[i];
				}
			}
			return null;
		}
		
		public bool TutorialComplete
		{
			get
			{
				return m_TutorialComplete;
			}
		}

		public void Start()
		{
			UI.Instance.OnPanelEnabled += UI_PanelEnabled;
			UI.Instance.OnPanelDisabled += UI_PanelDisabled;
			UI_PanelDisabled();

			HTR2GlobalConfig.Instance.OnValuesUpdated += OverridesUpdated;
			
			for (int i = 0; i < MessagePriorities.Count; i++)
			{
				MessageTypeData typeData = MessagePriorities[i];
				for(int p = 0; p < typeData.screenData.Count; p++)
				{
					ScreenData screenData = typeData.screenData[p];
					if(!string.IsNullOrEmpty(screenData.messagePanelName))
					{
						if(UI.Instance.GetPanel(screenData.messagePanelName) == null)
						{
							UnityEngine.Debug.LogError(string.Format("[MessageManager]: Screen '{0}' attached to space '{1}' in MessageManager Type {2} in inspector is missing from hierarchy view", screenData.messagePanelName, screenData.presentationSpaceName, typeData.typeName));
						}
					}
				}
			}
		}
		
		void UI_PanelDisabled()
		{
			m_MsgSpaceModel = new MessageSpaceModel[m_MsgSpaceData.Length];
			for(int i = 0; i < m_MsgSpaceData.Length; i++)
			{
				m_MsgSpaceModel[i] = new MessageSpaceModel(m_MsgSpaceData[i]);
			}
		}
		

		void UI_PanelDisabled(UIPanel panel)
		{
			// when a message screen closes, save the time it was shown so the display blackout applies
			for(int i = m_DelayingMessages.Count -1; i >= 0; i--)
			{
				if(m_DelayingMessages[i].messagePanelName == panel.name)
				{
					User.Instance.SetSetting("LastShownTime_"+m_DelayingMessages[i].messageTypeName, (long)(DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds));
					m_DelayingMessages.RemoveAt(i);
				}
			}
		}

		void UI_PanelEnabled(UIPanel panel)
		{
		}

		public void CreateMessage(string msg)
		{
			CreateMessage(msg,null);
		}
		

		public void CreateMessage(string msg,object data)
		{
			MessageTypeData messageData = MessagePriorities.Find(x => x.typeName == msg);
			if(messageData == null)
			{
				//No message type for this message.
				UnityEngine.Debug.LogError("No messageData for spaceName: " + msg);
				return;
			}
			else if(messageData.disabled)
			{
				UnityEngine.Debug.Log("MessageType is disabled: " + msg);
				return;
			}
			MessageData message = new MessageData();
			message.messageTypeName = msg;
			message.messageData = data;
			
			bool showSuccessful = false;
			for(int i = 0; i < messageData.screenData.Count; i++)
			{
				if(messageData.screenData[i].enabled)
				{
					if(!string.IsNullOrEmpty(messageData.screenData[i].messagePanelName))
					{
						IMessage _message = GetMessageForPanel(messageData.screenData[i].messagePanelName);
						if(_message != null)
						{
							_message.MessageSetup(message);
							showSuccessful = true;
						}
						else
						{
							UnityEngine.Debug.LogError("Panel/Screen: " + messageData.screenData[i].messagePanelName + " doesn't imlement IMessage nor have a component that does, this panel will not display messages");
						}
					}
					else
					{
						UnityEngine.Debug.LogError(string.Format("MessageType: {0}, in MessageManager Component is referencing a null panel/screen", messageData.screenData[i].presentationSpaceName, messageData.typeName));
					}
				}
			}
			
			if(!showSuccessful)
			{
				UnityEngine.Debug.LogError("No view available to show message: "+msg);
				return;
			}
			
			for(int i = 0; i < m_PendingMessages.Count; i++)
			{
				if(m_PendingMessages[i].messageTypeName == msg)
				{
					// The message is already pending, so don't add it twice
					return;
				}
			}
			m_PendingMessages.Add(message);
		}

		public bool IsDebugMessagePending { get { return (m_DebugMessageName != null); } }

		public void Update()
		{
			if(m_DelayingMessages.Count > 0)
			{
				// we are waiting for a showdelay to complete, so only those can show
				return;
			}
			if(m_PendingMessages.Count == 0)
			{
				// No messages, nothing to do
				return;
			}
			if(UIScreenBase.TopScreen == null)
			{
				// No active screen, nothing to do
				return;
			}
			IMessageManagerSpace messageSpace = UIScreenBase.TopScreen as IMessageManagerSpace;
			if(messageSpace == null)
			{
				// Active screen doesn't implement IMessageManagerSpace, so we're not going to show messages
				return;
			}

			if(!messageSpace.AllowMessageManagerMessages)
			{
				return;
			}

			TryShowMessage(messageSpace.MessageManagerSpaceName);
		}

		public bool TryShowMessage(string spaceName)
		{
			MessageSpaceModel space = FindMsgSpace(spaceName);

			MessageData msg;
			if(space != null && TryGetNextMessageData(space,out msg))
			{
				ScreenData sd = msg.messagePriorityRef.FindScreenData(spaceName);
				if(sd.showDelay > 0)
				{
					this.InvokeFF("DelayedShowPanelCallback",sd.showDelay, msg);
				}
				else
				{
					msg.GetUIScreen().ShowMenu();
				}
				return true;
			}
			return false;
		}
		
		public bool TryPrepareNextMessageScreen(string spaceName, out UIScreen screen)
		{
			MessageSpaceModel space = FindMsgSpace(spaceName);
			if(space == null)
			{
				UnityEngine.Debug.LogError("asked for screen from a space that doesn't exist:" + spaceName);
				screen = null;
				return false;
			}
			MessageData msg;
			if(TryGetNextMessageData(space,out msg))
			{
				screen = msg.GetUIScreen();
				return true;
			}
			else
			{
				screen = null;
				return false;
			}
		}

		bool TryGetNextMessageData(MessageSpaceModel space, out MessageData data)
		{
			if(m_PendingMessages.Count > 0)
			{
				int i = 0;
				int typesLength = MessagePriorities.Count;

				if(IsDebugMessagePending)
				{
					i = MessagePriorities.FindIndex(typeData => typeData.typeName == m_DebugMessageName);
					if(i != -1)
					{
						typesLength = i + 1;
					}
					else
					{
						DebugUtil.LogError("Tried to display debug message "+m_DebugMessageName+" which isn't in MessageManager", null);
						i = 0;
						m_DebugMessageName = null;
					}
				}

				for( ; i < typesLength; i++)
				{
					if(TutorialComplete || MessagePriorities[i].allowBeforeTutorial || IsDebugMessagePending)
					{
						if(MessagePriorities[i].disabled)
						{
							continue;
						}
						ScreenData screenData = MessagePriorities[i].FindScreenData(space.SpaceName);
						if(screenData != null)
						{
							for(int u = 0; u < m_PendingMessages.Count; u++)
							{
								data = m_PendingMessages[u];
								if(data.messageTypeName == MessagePriorities[i].typeName)
								{
									data.messagePriorityRef = MessagePriorities[i];
									if(space.MaxMessageCountReached() && (data.messagePriorityRef.ignoreMessageLimit == false))
									{
										continue;
									}
									
									if(CanShowMessage(space, data, MessagePriorities[i], screenData))
									{
										IMessage messageScreen = GetMessageForPanel(screenData.messagePanelName);
										if(messageScreen != null)
										{
											data.messagePanelName = screenData.messagePanelName;
											m_DelayingMessages.Add(data);
											m_PendingMessages.Remove(data);

											if(data.messagePriorityRef.ignoreMessageLimit == false)
											{
												space.OnMessageShown();
											}

											// Let listeners know we're about to show this message.
											messageScreen.OnMessageManagerWillShow();
										}
										else
										{
											UnityEngine.Debug.LogError("Couldn't find panel/screen: " + screenData.messagePanelName + " for message");
											continue;
										}
										if(m_DebugMessageName == MessagePriorities[i].typeName)
										{
											m_DebugMessageName = null;
										}
										return true;
									}
									else if(data.messagePriorityRef.removeIfNotReady == true)
									{
										m_PendingMessages.Remove(data);
										if(m_DebugMessageName == MessagePriorities[i].typeName)
										{
											m_DebugMessageName = null;
										}
										u--;
									}
								}
							}
						}
					}
				}
			}
			data = null;
			return false;
		}
		
		public UIScreen GetScreen(string panelName)
		{
			UIPanel panel = UI.Instance.GetPanel(panelName);
			if(panel == null)
			{
				return null;
			}
			return panel.transform.parent.GetComponentInParent<UIScreen>();
		}
		
		public void DelayedShowPanelCallback(MessageData args)
		{
			if(UIScreenBase.TopScreen != null)
			{
				IMessageManagerSpace messageSpace = UIScreenBase.TopScreen as IMessageManagerSpace;
				if(messageSpace != null)
				{
					if(messageSpace.AllowMessageManagerMessages &&
					   args.messagePriorityRef.FindScreenData(messageSpace.MessageManagerSpaceName) != null)
					{
						args.GetUIScreen().ShowMenu();
						return;
					}
				}
			}

			// If we get here then we should show a message, but we don't know what message we should show. To ensure we just show the current message, we need to recreate it
			m_DelayingMessages.Remove(args);
			CreateMessage(args.messageTypeName,args.messageData);
		}

		bool CanShowMessage(MessageSpaceModel space, MessageData messageData, MessageTypeData typeData, ScreenData screenData)
		{
			if(IsDebugMessagePending)
			{
				return true;
			}

			//Restrict message
			long lastShownTime = 0;
			User.Instance.GetSetting("LastShownTime_"+messageData.messageTypeName, out lastShownTime);
			DateTime dtShown = new DateTime(1970, 01, 01).AddMilliseconds((double)lastShownTime);
			if((DateTime.UtcNow - dtShown) <= TimeSpan.FromHours((double)typeData.displayBlackout))
			{
				return false;
			}
			int runsUntilShow = 0;
			User.Instance.GetSetting("RunCount", out runsUntilShow);
			long inGameTimeTrackerStart = 0;
			User.Instance.GetSetting("InGameTimeTrackerStart", out inGameTimeTrackerStart);
			long showTime = inGameTimeTrackerStart + (long)(typeData.firstShownHours * 60f * 60f * 1000f);	// hours
			long currentTime = SelnoRelTime.DateTimeToEpoch(DateTime.Now);
			if(runsUntilShow < typeData.firstShownRuns || currentTime < showTime)
			{
				return false;
			}

			// if this is the first time the player is visiting this space, fail when showOnFirstVisit is false
			if(space.VisitCount <= 1 && !screenData.showOnFirstVisit)
			{
				return false;
			}

			IMessage message = GetMessageForPanel(screenData.messagePanelName);
			return message == null || message.ReadyToDisplayMessage();
		}

		IMessage GetMessageForPanel(string panelName)
		{
			UIPanel panel = UI.Instance.GetPanel(panelName);
			if(panel != null)
			{
				if(panel.transform.parent)
				{
					// Some of our message panels are directly attached to a screen so a message manager screen
					UIScreen screen = panel.transform.parent.GetComponent<UIScreen>();
					if(screen && screen is IMessage)
						return (IMessage)screen;
				}

				// Check all attached components for an IMessage
				Component[] comps = panel.GetComponents<Component>();
				for(int i = 0; i < comps.Length; i++)
				{
					if(comps[i] is IMessage)
						return (IMessage)comps[i];
				}

				UnityEngine.Debug.LogError("Panel/Screen doesn't implement IMessage: " + panelName);
			}
			else
			{
				UnityEngine.Debug.LogError("panel not found in UI: " + panelName);
			}
			return null;
		}

		public void SetTutorialComplete(bool complete)
		{
			m_TutorialComplete = complete;
		}

		MessageTypeData GetMessagePriority(string typeName)
		{
			for(int i = 0; i < MessagePriorities.Count; i++)
			{
				if(MessagePriorities[i].typeName == typeName)
				{
					return MessagePriorities[i];
				}
			}
			return null;
		}

		public void MarkSpaceAsVisited(string spaceName)
		{
			MessageSpaceModel space = FindMsgSpace(spaceName);
			if(space != null)
			{
				space.OnSpaceVisited();
			}
			else
			{
				UnityEngine.Debug.LogError("Space was marked as visited, but cannot be found: " + spaceName);
			}
			TryUpdateServerOverrides();
		}
		
		public void TryUpdateServerOverrides(bool forceUpdate = false)
		{
			if(m_ServerOverridesRequested == false || forceUpdate)
			{
				MessageDebugLog("[MessageManager]: Updating Message Priority Settings from Server.");
				Dictionary<string, object> gameOptions = HTR2GlobalConfig.Instance.MessageManagementData;
				if(gameOptions != null)
				{
					m_ServerOverridesRequested = true;
					// Read the single space overrides
					if(gameOptions.ContainsKey("messageSpaces"))
					{
						// single
						List<object> singlesList = gameOptions["messageSpaces"] as List<object>;
						for(int i = 0; i < singlesList.Count; i++)
						{
							Dictionary<string, object> singleDictionary = singlesList[i] as Dictionary<string, object>;
							string spaceName = singleDictionary["name"] as string;
							MessageSpaceData spaceData = FindMsgSpaceData(spaceName);
							if(spaceData != null)
							{
								spaceData.m_MaxMessagesPerSpace = (int)GetAsFloat(singleDictionary["displayLimit"], 0f);
							}
							else
							{
								MessageDebugLog("Message space not found: " + spaceName);
							}
						}
					}

					if(gameOptions.ContainsKey("messages"))
					{
						// messages
						List<object> messagesList = gameOptions["messages"] as List<object>;
						List<MessageTypeData> newMsgPriorities = new List<MessageTypeData>();
						for(int i = 0; i < messagesList.Count; i++)
						{
							Dictionary<string, object> messageDictionary = messagesList[i] as Dictionary<string, object>;
							MessageTypeData messageData = GetMsgPriorityDataByTypeName(messageDictionary["referenceID"] as string);
							if(messageData != null)
							{
								if(messageDictionary.ContainsKey("disabled"))
								{
									// Only parse the boolean for the disabled state if the key was actually provided by the server
									messageData.disabled = bool.Parse(messageDictionary["disabled"].ToString());
								}
								else
								{
									messageData.disabled = false;
								}

								GetStringAsFloat(messageDictionary, "cooldownAfterFirstShownHour", ref messageData.firstShownHours, true);
								GetStringAsFloat(messageDictionary, "cooldownAfterFirstShownRun", ref messageData.firstShownRuns, true);
								GetStringAsFloat(messageDictionary, "cooldownBetweenDisplay", ref messageData.displayBlackout, true);
								GetStringAsBool(messageDictionary, "ignoreTutorialComplete", ref messageData.allowBeforeTutorial, false);
								GetStringAsBool(messageDictionary, "ignoreInChinaBuild", ref messageData.ignoredInChinaBuilds, false);
								GetStringAsBool(messageDictionary, "ignoreMessageLimit", ref messageData.ignoreMessageLimit, false);
								
								if(messageDictionary.ContainsKey("messageSpaces"))
								{
									// Screens
									List<object> screensList = messageDictionary["messageSpaces"] as List<object>;
									for(int p = 0; p < screensList.Count; p++)
									{
										Dictionary<string, object> screenDictionary = screensList[p] as Dictionary<string, object>;
										string spaceName = screenDictionary["name"] as string;
										ScreenData screenData = messageData.FindScreenData(spaceName, true);
										if(screenData != null)
										{
											GetStringAsBool(screenDictionary, "enabled", ref screenData.enabled, true);
											GetStringAsBool(screenDictionary, "showOnFirstVisit", ref screenData.showOnFirstVisit, false);
											GetStringAsFloat(screenDictionary, "delay", ref screenData.showDelay, false);
										}
									}
								}
								
								newMsgPriorities.Add(messageData);
							}
						}
						for(int i = 0; i < MessagePriorities.Count; i++)
						{
							if(!newMsgPriorities.Contains(MessagePriorities[i]))
							{
								// If the message wasn't in the overrides then disable it.
								MessagePriorities[i].disabled = true;
								newMsgPriorities.Add(MessagePriorities[i]);
							}
						}
						MessagePriorities = newMsgPriorities;
					}
				}
			}
		}
		
		bool GetStringAsBool(Dictionary<string, object> obj, string key, ref string setting, bool warnIfNotFound)
		{
			object o;
			if(obj.TryGetValue(key, out o))
			{
				setting = o as string;
				return true;
			}
			else if(warnIfNotFound)
			{
				UnityEngine.Debug.LogError("[MessageScreenManager]: key not found: " + key);
			}
			return false;
		}

		bool GetStringAsFloat(Dictionary<string, object> obj, string key, ref float setting, bool warnIfNotFound)
		{
			object o;
			if(obj.TryGetValue(key, out o))
			{
				setting = GetAsFloat(o);
				return true;
			}
			else if(warnIfNotFound)
			{
				UnityEngine.Debug.LogError("[MessageScreenManager]: key not found: " + key);
			}
			return false;
		}
	
		bool GetStringAsInt(Dictionary<string, object> obj, string key, ref int setting, bool warnIfNotFound)
		{
			object o;
			if(obj.TryGetValue(key, out o))
			{
				setting = (int)GetAsFloat(o, 0f);
				return true;
			}
			else if(warnIfNotFound)
			{
				UnityEngine.Debug.LogError("[MessageScreenManager]: key not found: " + key);
			}
			return false;
		}

		bool GetStringAsBool(Dictionary<string, object> obj, string key, ref bool setting, bool warnIfNotFound)
		{
			object o;
			if(obj.TryGetValue(key, out o))
			{
				setting = bool.Parse(o.ToString());
				return true;
			}
			else if(warnIfNotFound)
			{
				UnityEngine.Debug.LogError("[MessageScreenManager]: key not found: " + key);
			}
			return false;
		}
	
		public float GetAsFloat(object o, float defaultValue = 0f)
		{
			if(o == null)
			{
				return defaultValue;
			}
			double val = ((o.GetType() != typeof(double)) ? ((long)o) : ((double)o));
			return (float)val;
		}

		MessageTypeData GetMsgPriorityDataByTypeName(string typeName)
		{
			for(int i = 0; i < MessagePriorities.Count; i++)
			{
				if(MessagePriorities[i].typeName.Equals(typeName, StringComparison.OrdinalIgnoreCase))
				{
					return MessagePriorities[i];
				}
			}
			return null;
		}
		
		public void OnNewRunStarted()
		{
			if(GameController.Instance.tutorialComplete)
			{
				int runs = User.Instance.IncrementSetting("RunCount", 1);
				MessageDebugLog("[MessageManager]: OnNewRunStarted! RunCount is " + runs);
			}
			else
			{
				MessageDebugLog("[MessageManager]: OnNewRunStarted called, but tutorial is not complete");
			}
		}

		[Conditional("MESSAGE_MGR_LOG")]
		static void MessageDebugLog(string message)
		{
			UnityEngine.Debug.Log(string.Format("[MessageManager]: {0}", message));
		}

		[Conditional("MESSAGE_MGR_LOG")]
		static void MessageDebugWarn(string message)
		{
			UnityEngine.Debug.LogWarning(string.Format("[MessageManager]: {0}", message));
		}

		[Conditional("MESSAGE_MGR_LOG")]
		static void MessageDebugError(string message)
		{
			UnityEngine.Debug.LogError(string.Format("[MessageManager]: {0}", message));
		}

		void OverridesUpdated()
		{
			m_ServerOverridesRequested = false;
			MessageDebugLog("Overrides Recieved, cleared SericeOverride Lock");
		}

		bool TypeNameSelected(MessageTypeData typeData)
		{
			return typeData.typeName == m_DebugMessageName;
		}

		public void TestMessage(string typeName)
		{
			MessageTypeData typeData = GetMessagePriority(typeName);

			if(IsDebugMessagePending)
			{
				UnityEngine.Debug.LogWarning("A different message was selected. Clearing " + m_DebugMessageName + " is being cleared, and will attempt next: " + typeName);
			}
			m_DebugMessageName = typeName;

			//hide any messages which are on screen now
			for(int i = m_DelayingMessages.Count - 1; i >= 0; i--)
			{
				m_DelayingMessages[i].GetUIScreen().HideMenu();
			}

			m_DelayingMessages.Clear();

			object data = null;
			for(int i = 0; i < typeData.screenData.Count; i++)
			{
				IMessage message = GetMessageForPanel(typeData.screenData[i].messagePanelName);
				if(message != null)
				{
					MessageSpaceModel space = FindMsgSpace(typeData.screenData[i].presentationSpaceName);
					if(space != null)
					{
						space.ResetMessageCount();
					}
					message.OnTestMessage(out data);
					// Only test the first panel
					break;
				}
				else
				{
					UnityEngine.Debug.LogError("Panel/Screen: " + typeData.screenData[i].messagePanelName + " could not be found to test message: " + typeName);
				}
			}
			CreateMessage(typeName, data);
		}

		public void ToggleDebugWindow()
		{
		}

		void SelnoRelDebugWindow(int windowID)
		{
			if(windowID == s_SelnoRelWindow.SelnoRelId)
			{
				GUILayout.BeginVertical("box");
				GUILayout.BeginVertical("box");
				GUILayout.Label("Test Message Send");
				GUILayout.Space(4);
				int selected = GUILayout.SelectionGrid(-1, MessagePriorities.Select((typeData) =>
				{
					return typeData.typeName;
				}).ToArray(), 1);
				if(selected != -1)
				{
					// send the message
					TestMessage(MessagePriorities.Select((typeData) =>
					{
						return typeData.typeName;
					}).ToArray()[selected]);
				}

				GUILayout.EndVertical();
				GUILayout.Space(4);
				GUILayout.BeginVertical("box");
				GUILayout.Label(string.Format("Queued Messages: {0}", m_PendingMessages.Count));
				StringBuilder builder = new StringBuilder();
				for(int i = 0; i < m_PendingMessages.Count; i++)
				{
					builder.Append(m_PendingMessages[i].messageTypeName);
					builder.Append(" , ");
				}
				GUILayout.Label(builder.ToString());
				GUILayout.EndVertical();

				if(GUILayout.Button("Close"))
				{
					ToggleDebugWindow();
				}

				GUILayout.EndVertical();
				GUI.DragWindow();
			}
		}

		sealed class SelnoRelWindow
		{
			public int SelnoRelId;
			public Rect SelnoRelRect;
			public bool Visible;
			public string Title;
		}
	}
}
