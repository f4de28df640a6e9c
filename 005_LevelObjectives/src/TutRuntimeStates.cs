/*
 * Defines tutorial steps, each a FFTutorial.TutorialState that the tutorial runner drives through
 * OnEnable, Update, IsComplete and OnDisable. Action steps do all their work in OnEnable against
 * shared singletons (User, UI, CardManager, TutorialFadeController, SwipeMainMenu,
 * GameIntroScreen) and return true from IsComplete, so the runner can move on at once. Waiting
 * steps either poll game state directly in IsComplete or latch a private flag from Update or from
 * an event callback. Steps that latch a flag clear it in OnEnable, so a component reused later
 * waits again. Steps that subscribe to events in OnEnable remove the same handler in OnDisable.
 */
using UnityEngine;
using System.Collections;
using Competitions;

/// <summary>
/// Use this to add to or set the card inventory from the target data file
/// </summary>
public class TutModifyCardInventory : FFTutorial.TutorialState
{
	/// <summary>
	/// Asset path of the ModifyCardInventoryData that OnEnable loads through HybridAssetMgr; if
	/// nothing loads there, an error is logged and no inventory change is made.
	/// </summary>
	[HybridAssetPath("Data/Tutorials", false, null, HybridAssetPath.ShowMode.BothThemes)]
	public string m_ModifyCardInventoryDataPath;

	[System.Serializable]
	public class CardEntry
	{
		public CardDefinition CardDefinition;
		public int Quantity;
	}

	public enum Mode 
	{
		AddToInventory,
		SetInventory
	}

	/// <summary>
	/// Selects whether each entry's Quantity goes to CardManager.AddToInventory or
	/// CardManager.SetInventoryQty; the same Quantity and the same true flag are passed either way.
	/// </summary>
	[SerializeField] private Mode m_Mode;

	//--------------------------------------------------------------------------------------------------------------
	//--------------------------------------------------------------------------------------------------------------
	public override void OnEnable()
	{
		// All of the step's work happens in this one call; IsComplete returns true
		// unconditionally, so the runner does not wait on anything here.
		ModifyCardInventoryData modifyInventoryData = SingletonMonoBehaviour<HybridAssetMgr>.Instance.LoadAsset<ModifyCardInventoryData>(m_ModifyCardInventoryDataPath);
		if (modifyInventoryData == null) {
			Debug.LogError("TutModifyCardInventory: Missing data at path: "+m_ModifyCardInventoryDataPath, gameObject);
			return;
		}

		// Entries are applied in array order, and a CardDefinition that fails to load is logged
		// and skipped without stopping the rest; with three entries whose second path fails, the
		// first and third are still applied.
		for (int loop = 0; loop < modifyInventoryData.Cards.Length; loop++) {
			ModifyCardInventoryData.CardEntry nextEntry = modifyInventoryData.Cards[loop];
			CardDefinition nextCard = SingletonMonoBehaviour<HybridAssetMgr>.Instance.LoadAsset<CardDefinition>(nextEntry.CardDefinitionPath);
			if (nextCard == null) {
				Debug.LogError("TutModifyCardInventory: Could not load CardDefinition: " + nextEntry.CardDefinitionPath, gameObject);
				continue;
			}

			switch (m_Mode) {
			case Mode.AddToInventory:
				SingletonMonoBehaviour<CardManager>.Instance.AddToInventory(nextCard, true, nextEntry.Quantity);
				break;
			case Mode.SetInventory:
				Debug.Log(FancyDebug.ColoredFormat("TEST", Colours.kReallyGiantGiraffeOrange, 14, true));
				SingletonMonoBehaviour<CardManager>.Instance.SetInventoryQty(nextCard, true, nextEntry.Quantity);
				break;
			}
		}
	}

	public override void OnDisable() {

	}

	protected override void Update() 
	{

	}

    /// <summary>
    /// Returning true makes this a one-shot step that finishes as soon as it is enabled.
    /// </summary>
    public override bool IsComplete()
    {
		return true;
    }
 
    public override string GetDefaultName()
	{
		return "Modify Card Inventory";
	}
}

/// <summary>
/// Use this to lock the saving system (this is advanced)
/// </summary>
public class TutSavingLock : FFTutorial.TutorialState
{
	/// <summary>
	/// Selects whether OnEnable takes a saving lock on User or releases one.
	/// </summary>
	public enum Op
	{
		LOCK,
		UNLOCK
	}

	[SerializeField]
	private Op m_LockType;

	public override string GetDefaultName()
	{
		return "Saving Lock";
	}

	public override bool IsComplete()
	{
		return true;
	}

	public override void OnDisable()
	{
	}

	/// <summary>
	/// Each enable makes exactly one AddSavingLock or ReleaseSavingLock call, and OnDisable does
	/// nothing, so a lock taken here stays until a later step set to UNLOCK releases it.
	/// </summary>
	public override void OnEnable()
	{
		if (m_LockType == Op.LOCK)
		{
			SingletonMonoBehaviour<User>.Instance.AddSavingLock();
		}
		else
		{
			SingletonMonoBehaviour<User>.Instance.ReleaseSavingLock();
		}
	}

	protected override void Update()
	{
	}
}

/// <summary>
/// Adds/Removes a fade request that pauses rendering the game whilst something shows 
/// (over the top of the screen)
/// </summary>
public class TutScreenFade : FFTutorial.TutorialState
{
	/// <summary>
	/// Selects which TutorialFadeController call OnEnable makes.
	/// </summary>
	public enum eMode
	{
		AddFadeRequest,
		ReleaseFadeRequest
	}

	[SerializeField]
	private eMode m_Mode;

	/// <summary>
	/// Uses the same add/release request pair as TutToggleHighlight; nothing is undone on disable,
	/// so add and release steps have to be balanced by their order in the tutorial.
	/// </summary>
	public override void OnEnable()
	{
		if (m_Mode == eMode.AddFadeRequest)
			SingletonMonoBehaviour<TutorialFadeController>.Instance.AddShowRequest();
		else
			SingletonMonoBehaviour<TutorialFadeController>.Instance.ReleaseShowRequest();

	}
	public override void OnDisable()
	{
	}
	public override bool IsComplete()
	{
		return true;
	}

	public override string GetDefaultName()
	{
		return "Fade Screen";
	}

	protected override void Update()
	{
	}
}

/// <summary>
/// Scroll to a target panel and exit immediately
/// </summary>
public class TutScrollToSwipeMenuPanel : FFTutorial.TutorialState
{
	/// <summary>
	/// Used twice: OnEnable resolves it to a panel with GetPanelFromName, and Update compares it
	/// with the focused panel's name.
	/// </summary>
	[SerializeField]
	private string m_SwipeMenuPanelName;

	/// <summary>
	/// Compared by reference with SwipeMainMenu's focused panel to see whether the menu is already
	/// on target.
	/// </summary>
	private UISwipeMenuPanel m_TargetPanel;
	/// <summary>
	/// Set straight away in OnEnable when the target is already focused; otherwise Update sets it
	/// once focus reaches the target.
	/// </summary>
	private bool m_IsFinished;

	//--------------------------------------------------------------------------------------------------------------
	public override string GetDefaultName()
	{
		return "Scroll to Swipe Menu Panel";
	}

    //--------------------------------------------------------------------------------------------------------------
    public override bool IsComplete()
    {
		return m_IsFinished;
    }

    //--------------------------------------------------------------------------------------------------------------
	public override void OnDisable()
	{
	}

	//--------------------------------------------------------------------------------------------------------------
	public override void OnEnable()
	{
		// Cleared first so that a re-run of this component waits for the new scroll instead of
		// reusing an earlier result.
		m_IsFinished = false;

		if (string.IsNullOrEmpty(m_SwipeMenuPanelName))
		{
			Debug.LogError("Invalid panel name on " + name, gameObject);
		}

		UISwipeMenu swipeMenu = SwipeMainMenu.Instance.SwipeMenu;
		if (swipeMenu == false)
		{
			Debug.LogError("Critical swipe menu was not present in the scene!", gameObject);
		}

		m_TargetPanel = swipeMenu.GetPanelFromName(m_SwipeMenuPanelName);
		if (m_TargetPanel == false)
		{
			Debug.LogError("Could not find swipe menu panel named " + m_SwipeMenuPanelName, gameObject);
		}

		// The focused panel is tested for null before the comparison, so a menu with nothing
		// focused takes the scroll branch.
		if (SwipeMainMenu.Instance.CurrentlyFocusedPanel && SwipeMainMenu.Instance.CurrentlyFocusedPanel == m_TargetPanel)
		{
			// Already on-target; just exit immediately
			m_IsFinished = true;
		}
		else
		{
			// Only starts the scroll; completion is detected later in Update, when the focused
			// panel reports the target name.
			swipeMenu.CenterOnPanel(m_TargetPanel);
		}

	}

	protected override void Update()
	{
		// With nothing focused, the flag keeps its last value; otherwise it follows the focused
		// panel's name every frame, so it can go back to false if focus moves off the target
		// before IsComplete is read.
		if (SwipeMainMenu.Instance.CurrentlyFocusedPanel)
		{
			m_IsFinished = (SwipeMainMenu.Instance.CurrentlyFocusedPanel.name == m_SwipeMenuPanelName);
		}
	}
}

/// <summary>
/// Select a specific progression state in the GameIntroScreen
/// </summary>
public class TutSetNextGameIntroLayout : FFTutorial.TutorialState
{
	/// <summary>
	/// Passed unchanged to GameIntroScreen.SetCurrentLayoutName; it has to match a layout name
	/// defined on that screen.
	/// </summary>
	[SerializeField]
	[Tooltip("Specified in GameIntroScreen prefab")]
	private string m_LayoutName;

	/// <summary>
	/// One-shot: the layout is set on enable and IsComplete returns true straight away.
	/// </summary>
	public override void OnEnable()
	{
		GameIntroScreen.Instance.SetCurrentLayoutName(m_LayoutName);
	}

	public override void OnDisable()
	{
	}

	public override bool IsComplete()
	{
		return true;
	}

	protected override void Update()
	{
	}

	public override string GetDefaultName()
	{
		return "Set Next GameIntro Layout";
	}
}

/// <summary>
/// Provides a mechanism to modify the game's saved preferences
/// </summary>
public class TutSetPlayerPrefBool : FFTutorial.TutorialState
{
	/// <summary>
	/// Setting key that OnEnable writes with m_PrefValue through User.SetSetting; TutWaitForPrefKey
	/// reads boolean settings by key through User.GetSetting, so the two steps can pair up to gate
	/// a tutorial.
	/// </summary>
	[SerializeField]
	private string m_PrefKey;
	[SerializeField]
	private bool m_PrefValue;

	/// <summary>
	/// Writes the setting once on enable; nothing is restored on disable.
	/// </summary>
	public override void OnEnable()
	{
		SingletonMonoBehaviour<User>.Instance.SetSetting(m_PrefKey, m_PrefValue);
	}

	public override void OnDisable()
	{
	}

	protected override void Update()
	{
	}

	public override bool IsComplete()
	{
		return true;
	}

	public override string GetDefaultName()
	{
		return "Set Player Pref Bool";
	}
}

/// <summary>
/// Potentially useful utility for resetting off the player save when the game boots up
/// </summary>
public class TutSetResetSaveOnBoot : FFTutorial.TutorialState
{
	/// <summary>
	/// Value copied into User.ShouldResetOnBoot when the step is enabled.
	/// </summary>
	[SerializeField]
	private bool m_ResetOnBootEnabled;

	/// <summary>
	/// The flag is assigned before TryCommitChanges runs, so the commit attempt includes the new
	/// value.
	/// </summary>
	public override void OnEnable()
	{
		SingletonMonoBehaviour<User>.Instance.ShouldResetOnBoot = m_ResetOnBootEnabled;
		SingletonMonoBehaviour<User>.Instance.TryCommitChanges();
	}

	public override void OnDisable()
	{
	}

	protected override void Update()
	{
	}

	public override bool IsComplete()
	{
		return true;
	}

	public override string GetDefaultName()
	{
		return "Set ResetOnBoot Status";
	}
}

/// <summary>
/// Basic implementation to display a simple message screen (OK/Back)
/// </summary>
public class TutShowMessagePopup : FFTutorial.TutorialState
{
	/// <summary>
	/// Localisation identifiers resolved through LocalisationManager in ShowMessage, used only
	/// while m_UseDebugText is false.
	/// </summary>
	[UILocalisationAttribute]
	public string m_TitleIdentifier;
	[UILocalisationAttribute]
	public string m_MessageIdentifier;

	// These are used instead of the above when m_UseDebugText is set
	public bool m_UseDebugText;
	/// <summary>
	/// Raw strings shown without localisation when m_UseDebugText is true.
	/// </summary>
	public string m_DebugTitle;
	public string m_DegugMessage;		
	
	//--------------------------------------------------------------------------------------------------------------
	protected bool m_IsDone;

	//--------------------------------------------------------------------------------------------------------------
	public override void OnEnable()
	{
		// Cleared before ShowMessage, because the popup callback sets it; if DisplaySimpleMessage
		// invoked the callback immediately, clearing it afterwards would lose the result and the
		// step would never finish.
		m_IsDone = false;

		ShowMessage();
	}

	public override void OnDisable()
	{
	}

	protected override void Update()
	{
	}

	public override bool IsComplete()
	{
		return m_IsDone;
	}

	/// <summary>
	/// Picks the title and message source from m_UseDebugText, then opens the popup with
	/// _MessageCallback as its completion callback.
	/// </summary>
	protected void ShowMessage()
	{
		string title;
		string message;

		if (m_UseDebugText) {
			title = m_DebugTitle;
			message = m_DegugMessage;
		} else {
			title = LocalisationManager.Instance.GetLocalisation (m_TitleIdentifier);
			message = LocalisationManager.Instance.GetLocalisation (m_MessageIdentifier);
		}

		Message.Instance.DisplaySimpleMessage(title, message, _MessageCallback, null, false);
	}

	/// <summary>
	/// The step finishes only when this callback runs; a subclass that overrides it has to keep
	/// setting m_IsDone or IsComplete stays false.
	/// </summary>
	protected virtual void _MessageCallback()
	{
		m_IsDone = true;
	}

	public override string GetDefaultName()
	{
		return "Show Message Popup";
	}
}

/// <summary>
/// Wrapper for TutorialFadeController adjustments
/// </summary>
public class TutToggleHighlight : FFTutorial.TutorialState
{
	/// <summary>
	/// Enabling adds a fade request and pushes depth offsets on the tagged highlights; disabling
	/// releases the request and pops them.
	/// </summary>
	public enum ToggleMode
	{
		EnableHighlight,
		DisableHighlight
	}

	[SerializeField]
	private ToggleMode m_Mode;

	[Tooltip("TutorialTagHighlight components should be a child of this")]
	[SerializeField]
	private string m_TargetPanelName;
	
	/// <summary>
	/// TagIDs to match against TutorialTagHighlight components under the panel named by
	/// m_TargetPanelName.
	/// </summary>
	[SerializeField]
	private string[] m_TagList;

	//--------------------------------------------------------------------------------------------------------------
	public override void OnEnable()
	{
		// The fade request is changed before the panel lookup, so it is added or released even
		// when the panel or a tag cannot be found.
		if (m_Mode == ToggleMode.EnableHighlight)
			SingletonMonoBehaviour<TutorialFadeController>.Instance.AddShowRequest();
		else
			SingletonMonoBehaviour<TutorialFadeController>.Instance.ReleaseShowRequest();

		UIPanel panel = SingletonMonoBehaviour<UI>.Instance.GetPanel(m_TargetPanelName);
		if (panel != null)
		{
			// Passing true includes inactive objects, so highlights that are currently hidden can
			// still be matched.
			TutorialTagHighlight[] children = panel.gameObject.GetComponentsInChildren<TutorialTagHighlight>(true);
			// For each tag only the first child with a matching TagID is changed, because of the
			// break; later duplicates are left alone, and a tag with no match is logged while the
			// remaining tags are still processed.
			for (int targetTag = 0; targetTag < m_TagList.Length; targetTag++)
			{
				bool found = false;
				for (int loop = 0; loop < children.Length; loop++)
				{
					TutorialTagHighlight thisChild = children[loop];
					// Enabling pushes an offset one above the fade controller's PanelDepth so the
					// element draws over the fade: with PanelDepth 50 the offset pushed is 51.
					// Disabling pops once per matched tag, so enable and disable steps need the
					// same tag list.
					if (thisChild.TagID == m_TagList[targetTag])
					{
						// Match
						if (m_Mode == ToggleMode.EnableHighlight)
							thisChild.PushPanelDepthOffset(SingletonMonoBehaviour<TutorialFadeController>.Instance.PanelDepth + 1);
						else
							thisChild.PopPanelDepthOffset();

						found = true;
						break;
					}
				}

				if (!found)
				{
					Debug.LogError(string.Format("Could not find TutorialTagHighlight {0} in {1}", m_TagList[targetTag], m_TargetPanelName), gameObject);
				}
			}
		}
		else
		{
			Debug.LogError("Could not find UIPanel in scene: "+m_TargetPanelName, gameObject);
		}
	}

	//--------------------------------------------------------------------------------------------------------------
	public override void OnDisable()
	{
	
	}

	//--------------------------------------------------------------------------------------------------------------
	protected override void Update()
	{
	}

	//--------------------------------------------------------------------------------------------------------------
	public override bool IsComplete()
	{
		return true;
	}

	//--------------------------------------------------------------------------------------------------------------
	public override string GetDefaultName()
	{
		return "Toggle Highlight";
	}
}

/// <summary>
/// One-shot step that shows or hides a whole UIPanel by setting its GameObject active state from
/// m_Mode.
/// </summary>
public class TutToggleNamedPanel : FFTutorial.TutorialState
{
	public enum ToggleMode
	{
		Enable,
		Disable
	}

	[SerializeField]
	private ToggleMode m_Mode;

	[SerializeField]
	private string m_TargetPanelName;
	
	//--------------------------------------------------------------------------------------------------------------
	public override string GetDefaultName()
	{
		return "Set Panel Enabled";
	}

    //--------------------------------------------------------------------------------------------------------------
    public override bool IsComplete()
    {
		return true;
    }

    //--------------------------------------------------------------------------------------------------------------
    public override void OnDisable()
	{
	}

	//--------------------------------------------------------------------------------------------------------------
	public override void OnEnable()
	{
		// A missing panel is logged and the step still completes, since IsComplete returns true.
		UIPanel panel = SingletonMonoBehaviour<UI>.Instance.GetPanel(m_TargetPanelName);
		if (panel == null)
		{
			Debug.LogError("Could not find UIPanel in scene: "+m_TargetPanelName, gameObject);
			return;
		}

		// Enable maps to SetActive(true) and Disable to SetActive(false).
		panel.gameObject.SetActive(m_Mode == ToggleMode.Enable);
	}

	//--------------------------------------------------------------------------------------------------------------
	protected override void Update()
	{
	}
}

/// <summary>
/// Finds TutorialTags within a UIElement and toggles their SetActive property
/// </summary>
public class TutToggleTaggedObjects : FFTutorial.TutorialState
{
	/// <summary>
	/// Selects whether matched TutorialTag objects are activated or deactivated.
	/// </summary>
	public enum ToggleMode
	{
		EnableTags,
		DisableTags,
	}

	[SerializeField]
	private ToggleMode m_Mode;

	[SerializeField]
	private string m_TargetPanelName;
	
	[SerializeField]
	private string[] m_TagList;

	[SerializeField]
	[Tooltip("Refresh any parent grids or tables after toggling")]
	private bool m_RefreshGridsAndTableParents;
	
	//--------------------------------------------------------------------------------------------------------------
	public override void OnEnable()
	{
		UIPanel panel = SingletonMonoBehaviour<UI>.Instance.GetPanel(m_TargetPanelName);
		if (panel != null)
		{
			// Inactive children are included, so EnableTags can find objects that are currently
			// hidden.
			TutorialTag[] children = panel.gameObject.GetComponentsInChildren<TutorialTag>(true);
			// As in TutToggleHighlight, each tag changes only its first matching TutorialTag, and
			// a tag with no match is logged without stopping the others.
			for (int targetTag = 0; targetTag < m_TagList.Length; targetTag++)
			{
				bool found = false;

				for (int loop = 0; loop < children.Length; loop++)
				{
					TutorialTag thisChild = children[loop];
					if (thisChild.TagID == m_TagList[targetTag])
					{
						// Match
						ToggleState(thisChild, m_Mode == ToggleMode.EnableTags);

						found = true;
						break;
					}
				}

				if (!found)
				{
					Debug.LogError("Critical: TutorialTag not found: "+m_TagList[targetTag], gameObject);
				}
			}
		}
		else
		{
			Debug.LogError("Could not find UIPanel in scene: "+m_TargetPanelName, gameObject);
		}
	}

	/// <summary>
	/// Does nothing when the object is already in the requested state, so no grid or table is asked
	/// to reposition for a no-op.
	/// </summary>
	private void ToggleState(TutorialTag item, bool value)
	{
		if (value != item.gameObject.activeSelf)
		{
			item.gameObject.SetActive(value);

			// The nearest UITable and the nearest UIGrid are looked up separately, so when both
			// sit above the item, both get repositionNow set.
			if (m_RefreshGridsAndTableParents)
			{
				UITable parentTable = GetComponentInParentWithFlag<UITable>(item, true);
				if (parentTable) parentTable.repositionNow = true;

				UIGrid parentGrid = GetComponentInParentWithFlag<UIGrid>(item, true);
				if (parentGrid) parentGrid.repositionNow = true;
			}
		}
	}

	/// <summary>
	/// Walks from the component's own transform up through each parent to the root and returns the
	/// first T found, or null after the root. The start object counts too, so a tagged object that
	/// is itself a UIGrid returns itself.
	/// </summary>
	private static T GetComponentInParentWithFlag<T>(Component sourceObject, bool includeInactive) where T : Component
	{
		Transform t = sourceObject.transform;
		while (t)
		{
			// With includeInactive false, inactive levels are skipped but the walk keeps going up
			// to their parents.
			if (includeInactive || t.gameObject.activeInHierarchy)
			{
				T component = t.GetComponent<T>();
				if (component) return component;
			}

			t = t.parent;
		}

		return null;
	}

	//--------------------------------------------------------------------------------------------------------------
	protected override void Update()
	{
	}

	//--------------------------------------------------------------------------------------------------------------
	public override void OnDisable()
	{
	}

    //--------------------------------------------------------------------------------------------------------------
    public override bool IsComplete()
    {
		return true;
    }

    //--------------------------------------------------------------------------------------------------------------
    public override string GetDefaultName()
	{
		return "Toggle Tag SetActive";
	}
}

/// <summary>
/// One-shot step that plays or resets named tween groups, either on the panel's own
/// TweenGroupController or on controllers of tagged children.
/// </summary>
public class TutTweensOnTagged : FFTutorial.TutorialState
{
	public enum Mode
	{
		Play,
		Reset
	}

	[System.Serializable]
	public struct TweenSet
	{
		/// <summary>
		/// Per-entry choice between PlayTweenGroupForward and Reset.
		/// </summary>
		public Mode Mode;

		[Tooltip("If left blank, script will attempt to look for the TweenGroupController on the UIPanel target")]
		public string Tag;
		/// <summary>
		/// Group name handed unchanged to the chosen TweenGroupController call.
		/// </summary>
		public string TweenGroup;
	}

	[SerializeField]
	private string m_TargetPanelName;
	
	[SerializeField]
	private TweenSet[] m_Targets;
	
	//--------------------------------------------------------------------------------------------------------------
	public override void OnEnable()
	{
		UIPanel panel = SingletonMonoBehaviour<UI>.Instance.GetPanel(m_TargetPanelName);
		if (panel != null)
		{
			// Inactive tagged children are included, as in the other tag-based steps.
			TutorialTag[] children = panel.gameObject.GetComponentsInChildren<TutorialTag>(true);

			// If any tag is blank, perform this operation on the main tween group controller
			TweenGroupController mainController = panel.GetComponent<TweenGroupController>();

			// Entries run in array order; an entry with a blank Tag acts on the
			// TweenGroupController attached to the panel itself and then skips the tag search.
			for (int loop = 0; loop < m_Targets.Length; loop++)
			{
				if (string.IsNullOrEmpty(m_Targets[loop].Tag))
				{
					if (m_Targets[loop].Mode == Mode.Play)
					{
						mainController.PlayTweenGroupForward(m_Targets[loop].TweenGroup, false);
					}
					else
					{
						mainController.Reset(m_Targets[loop].TweenGroup);
					}

					continue;
				}

				// Only the first child whose TagID matches is used; if it has no
				// TweenGroupController, or no child matches, the entry has no effect and nothing
				// is logged.
				for (int loop2 = 0; loop2 < children.Length; loop2++)
				{
					if (children[loop2].TagID == m_Targets[loop].Tag)
					{
						// Match
						TweenGroupController tgc = children[loop2].GetComponent<TweenGroupController>();
						if (tgc != null)
						{
							if (m_Targets[loop].Mode == Mode.Play)
							{
								tgc.PlayTweenGroupForward(m_Targets[loop].TweenGroup, false);
							}
							else
							{
								tgc.Reset(m_Targets[loop].TweenGroup);
							}
						}
						break;
					}
				}
			}
		}
		else
		{
			Debug.LogError("Could not find UIPanel in scene: "+m_TargetPanelName, gameObject);
		}
	}

	//--------------------------------------------------------------------------------------------------------------
	public override void OnDisable()
	{

	}

	//--------------------------------------------------------------------------------------------------------------
	protected override void Update()
	{
	}

	//--------------------------------------------------------------------------------------------------------------
	public override bool IsComplete()
	{
		return true;
	}

	//--------------------------------------------------------------------------------------------------------------
	public override string GetDefaultName()
	{
		return "Tweens On Tagged";
	}
}

/// <summary>
/// Extended loadout display 
/// </summary>
public class TutUILoadoutDisplay : FFTutorial.TutorialState
{
	/// <summary>
	/// Air and Grind select which loadout panel controller SwipeMainMenu returns.
	/// </summary>
	private enum _Loadout
	{
		Air,
		Grind
	}

	private enum _Display
	{
		Hide,
		Reveal
	}

	[SerializeField]
	private _Loadout m_Loadout;
	[SerializeField]
	private _Display m_Display;

	/// <summary>
	/// Seconds waited between consecutive slot actions; four slots give three waits, so the default
	/// 1.0 finishes after about 3 seconds.
	/// </summary>
	[SerializeField]
	private float m_DelayBetweenCardActions = 1.0f;

	//--------------------------------------------------------------------------------------------------------------
	private CardLoadoutPanel m_LoadoutPanel;
	/// <summary>
	/// Set only by the last line of the running coroutine, so the step waits for the whole
	/// sequence.
	/// </summary>
	private bool m_IsComplete;

	//--------------------------------------------------------------------------------------------------------------
	public override string GetDefaultName()
	{
		return "UI Loadout Display";
	}

	//--------------------------------------------------------------------------------------------------------------
	public override void OnEnable()
	{
		Debug.Log(FancyDebug.ColoredFormat(string.Format("TutUILoadoutDisplay :: Loadout {0} fading {1}", m_Loadout, m_Display), Colours.kReallyGiantGiraffeOrange, 14, true));

		m_IsComplete = false;
		// Both controllers are read as CardLoadoutPanel, so the coroutines call the same
		// HideCard/RevealCard methods whichever loadout is chosen.
		m_LoadoutPanel = (m_Loadout == _Loadout.Air) ? SwipeMainMenu.Instance.GetPanelController<AirCardLoadoutPanel>() : SwipeMainMenu.Instance.GetPanelController<GrindCardLoadoutPanel>();

		if (m_Display == _Display.Hide)
		{
			// The coroutine runs on this component; Unity stops coroutines when the GameObject is
			// deactivated, and in that case m_IsComplete would stay false.
			StartCoroutine(_HideSequence());
		}
		else
		{
			StartCoroutine(_RevealSequence());
		}
	}

	//--------------------------------------------------------------------------------------------------------------
	public override void OnDisable()
	{

	}

	//--------------------------------------------------------------------------------------------------------------
	protected override void Update()
	{

	}

	//--------------------------------------------------------------------------------------------------------------
	private IEnumerator _HideSequence()
	{
		// One WaitForSeconds object is built from the delay at the start and reused for all three
		// waits, so changing the delay mid-sequence has no effect.
		WaitForSeconds wait = new WaitForSeconds(m_DelayBetweenCardActions);

		// Slots are hidden in the order Up, Right, Down, Left, and the step is marked complete
		// right after the last slot with no trailing wait.
		m_LoadoutPanel.HideCard(CardLoadoutPanel.eCardSlot.Up);
		yield return wait;

		m_LoadoutPanel.HideCard(CardLoadoutPanel.eCardSlot.Right);
		yield return wait;

		m_LoadoutPanel.HideCard(CardLoadoutPanel.eCardSlot.Down);
		yield return wait;

		m_LoadoutPanel.HideCard(CardLoadoutPanel.eCardSlot.Left);

		m_IsComplete = true;
	}

	//--------------------------------------------------------------------------------------------------------------
	private IEnumerator _RevealSequence()
	{
		// Same timing and slot order as _HideSequence, calling RevealCard instead.
		WaitForSeconds wait = new WaitForSeconds(m_DelayBetweenCardActions);

		m_LoadoutPanel.RevealCard(CardLoadoutPanel.eCardSlot.Up);
		yield return wait;

		m_LoadoutPanel.RevealCard(CardLoadoutPanel.eCardSlot.Right);
		yield return wait;

		m_LoadoutPanel.RevealCard(CardLoadoutPanel.eCardSlot.Down);
		yield return wait;

		m_LoadoutPanel.RevealCard(CardLoadoutPanel.eCardSlot.Left);

		m_IsComplete = true;
	}

	//--------------------------------------------------------------------------------------------------------------
	public override bool IsComplete()
	{
		return m_IsComplete;
	}
}


/// <summary>
/// Waits for the supplied competition state to be the active one
/// </summary>
public class TutWaitForCompetitionState : FFTutorial.TutorialState
{
	/// <summary>
	/// Competition state the current competition has to be in; defaults to Competing.
	/// </summary>
	[SerializeField]
	private CompetitionState m_TargetState = CompetitionState.Competing;


	//--------------------------------------------------------------------------------------------------------------
	public override void OnEnable()
	{
	}

	//--------------------------------------------------------------------------------------------------------------
	public override void OnDisable()
	{
	}

	//--------------------------------------------------------------------------------------------------------------
	public override bool IsComplete()
	{
		// Polled on each check; with no current competition the step cannot complete, whatever
		// state is targeted.
		CompetitionInstance thisComp = CompetitionController.Instance.CurrentCompetition;
		return (thisComp != null && thisComp.State == m_TargetState);
	}

	//--------------------------------------------------------------------------------------------------------------
	public override string GetDefaultName()
	{
		return "Wait for Competition State";
	}

	protected override void Update()
	{

	}
}

/// <summary>
/// Checks for a given state of a TutorialFlag
/// </summary>
public class TutWaitForFlag : FFTutorial.TutorialState
{
	/// <summary>
	/// Flag name read through TutorialFlagMgr.GetFlag on every IsComplete call.
	/// </summary>
	[FFTutorial.TutorialFlag]
	[SerializeField]
	private string m_Flag;

	[SerializeField]
	private bool m_Value;

	//--------------------------------------------------------------------------------------------------------------
	public override string GetDefaultName()
	{
		return "Wait for Flag";
	}

	//--------------------------------------------------------------------------------------------------------------
	public override bool IsComplete()
	{
		// Completes whenever the flag equals m_Value, so a step waiting for a value the flag
		// already holds finishes on its first check.
		bool flagValue = FFTutorial.TutorialFlagMgr.Instance.GetFlag(m_Flag);
		return (flagValue == m_Value);
	}

	//--------------------------------------------------------------------------------------------------------------
	public override void OnDisable()
	{
	}

	//--------------------------------------------------------------------------------------------------------------
	public override void OnEnable()
	{
	}

	//--------------------------------------------------------------------------------------------------------------
	protected override void Update()
	{
	}
}

/// <summary>
/// Waits until the level has fully completed
/// </summary>
public class TutWaitForLevelResults : FFTutorial.TutorialState
{
	/// <summary>
	/// Cleared each time the step is enabled, so a later run of the same component waits for new
	/// results.
	/// </summary>
	private bool m_HaveResults;

	//--------------------------------------------------------------------------------------------------------------
	public override void OnEnable()
	{
		m_HaveResults = false;

		// Results are only caught through this event, so a result state that showed before the
		// step was enabled does not count.
		GameController.Instance.OnLevelResultStateWillShow += _ResultsCallback;
	}

	//--------------------------------------------------------------------------------------------------------------
	public override void OnDisable()
	{
		// Removes the same handler added in OnEnable so a disabled step stops receiving result
		// events.
		GameController.Instance.OnLevelResultStateWillShow -= _ResultsCallback;
	}

	//--------------------------------------------------------------------------------------------------------------
	private void _ResultsCallback(LevelResults results)
	{
		// The LevelResults argument is ignored; only the fact that results are about to show
		// matters.
		m_HaveResults = true;
	}

	//--------------------------------------------------------------------------------------------------------------
	protected override void Update()
	{
	}

	//--------------------------------------------------------------------------------------------------------------
	public override bool IsComplete()
	{
		return m_HaveResults;
	}

	//--------------------------------------------------------------------------------------------------------------
	public override string GetDefaultName()
	{
		return "Wait for Level Results";
	}
}

/// <summary>
/// Waits until there's no Pending Competition. Intended use for this is in the MainLevelState
///  when directed to proceed from the Progression selection
/// </summary>
public class TutWaitForPendingCompetition : FFTutorial.TutorialState
{
	public override void OnEnable()
	{
	}

	public override void OnDisable()
	{
	}

	protected override void Update()
	{
	}

	public override bool IsComplete()
	{
		// Polled on each check with no state of its own; it completes as soon as
		// CompetitionController has no pending competition.
		return (CompetitionController.Instance.PendingCompetition == null);
	}

	public override string GetDefaultName()
	{
		return "Wait for Pending Comp";
	}
}

public class TutWaitForPrefKey : FFTutorial.TutorialState
{
	[SerializeField]
	private string m_PrefKey;

	public override string GetDefaultName()
	{
		return "Wait For Pref Key";
	}

	public override bool IsComplete()
	{
		bool result;
		// Completes only when the setting exists and holds true; a missing key and a stored false
		// both return false.
		if (User.Instance.GetSetting(m_PrefKey, out result))
			return result;
		
		return false;
	}

	public override void OnDisable()
	{
	}

	public override void OnEnable()
	{
	}

	protected override void Update()
	{
	}
}

public class TutWaitForSeconds : FFTutorial.TutorialState
{
	[SerializeField]
	private float m_Seconds;

	[SerializeField]
	private bool m_IgnoreTimescale;

	/// <summary>
	/// Seconds accumulated since the last OnEnable.
	/// </summary>
	private float m_CurrentSeconds = 0;

	public override void OnEnable()
	{
		m_CurrentSeconds = 0;
	}

	public override void OnDisable()
	{
	}

	protected override void Update()
	{
		// With m_IgnoreTimescale false, scaled time is used, so while Time.timeScale is 0 the
		// counter stops; unscaled mode keeps counting during such a pause.
		m_CurrentSeconds += m_IgnoreTimescale ? Time.unscaledDeltaTime : Time.deltaTime;
	}

	public override bool IsComplete()
	{
		// An m_Seconds of 0 or less completes on the first check, before any Update; at 60 frames
		// per second, 2 seconds takes about 120 frames.
		return (m_CurrentSeconds >= m_Seconds);
	}

	public override string GetDefaultName()
	{
		return "Wait For Seconds";
	}
}

public class TutWaitForState : FFTutorial.TutorialState
{
	/// <summary>
	/// Compared with the short type name of the top game state, without namespace, using an exact
	/// case-sensitive Equals.
	/// </summary>
	[SerializeField]
	private string m_StateTypeName;

	private bool m_IsFinished;

	public override void OnEnable()
	{
		m_IsFinished = false;
	}

	public override void OnDisable()
	{
	}

	public override bool IsComplete()
	{
		return m_IsFinished;
	}

	protected override void Update()
	{
		// Checked every frame; once the top state matches, the flag stays true until the next
		// OnEnable, even if that state is later replaced.
		if (GameController.Instance.GetTopGameState().GetType().Name.Equals(m_StateTypeName))
		{
			m_IsFinished = true;
		}
	}

	public override string GetDefaultName()
	{
		return "Wait For Game State Type";
	}
}

/// <summary>
/// Replacement for menu waiting; active only
/// </summary>
public class TutWaitForSwipeMenuPanel : FFTutorial.TutorialState
{
	/// <summary>
	/// ChangeTo waits for the named panel to gain focus; ChangeFrom waits for any other panel to be
	/// focused.
	/// </summary>
	public enum eWaitMode
	{
		ChangeTo,
		ChangeFrom
	}
	[SerializeField]
	private string m_PanelName;
	[SerializeField]
	private eWaitMode m_WaitMode;

	//--------------------------------------------------------------------------------------------------------------
	private bool m_PanelFound;

	//--------------------------------------------------------------------------------------------------------------
	public override string GetDefaultName()
	{
		return "Wait For Swipe Menu Panel";
	}

	//--------------------------------------------------------------------------------------------------------------
	public override void OnEnable()
	{
		m_PanelFound = false;

		if (string.IsNullOrEmpty(m_PanelName))
		{
			Debug.LogError("Invalid panel name on " + name, gameObject);
		}

		SingletonMonoBehaviour<UI>.Instance.GetPanel(m_PanelName);

		// The event fires only on changes, so the check of the current focus below covers a menu
		// that is already in the wanted state.
		SwipeMainMenu.Instance.OnPanelChanged += _UIPanelCallback;

		if (m_WaitMode == eWaitMode.ChangeTo)
		{
			if (SwipeMainMenu.Instance.CurrentlyFocusedPanel && SwipeMainMenu.Instance.CurrentlyFocusedPanel.name == m_PanelName)
				m_PanelFound = true;
		}
		else
		{
			// In ChangeFrom mode, any focused panel with a different name counts, so the step
			// completes at once when focus is already elsewhere.
			if (SwipeMainMenu.Instance.CurrentlyFocusedPanel && SwipeMainMenu.Instance.CurrentlyFocusedPanel.name != m_PanelName)
				m_PanelFound = true;
		}
	}

	//--------------------------------------------------------------------------------------------------------------
	public override void OnDisable()
	{
		// Unsubscribes the handler added in OnEnable.
		SwipeMainMenu.Instance.OnPanelChanged -= _UIPanelCallback;
	}

	//--------------------------------------------------------------------------------------------------------------
	private void _UIPanelCallback(UISwipeMenuPanel panel)
	{
		// Applies the same name test as OnEnable to the newly focused panel; a later change back
		// does not clear the flag.
		if (m_WaitMode == eWaitMode.ChangeTo)
		{
			if (panel && panel.name == m_PanelName)
			{
				m_PanelFound = true;
			}
		}
		else
		{
			if (panel && panel.name != m_PanelName)
			{
				m_PanelFound = true;
			}
		}
	}

	//--------------------------------------------------------------------------------------------------------------
	public override bool IsComplete()
	{
		return m_PanelFound;
	}

	//--------------------------------------------------------------------------------------------------------------
	protected override void Update()
	{
	}
}

/// <summary>
/// Rewrite of TutWaitForScreen specifically for legacy UI
/// </summary>
public class TutWaitForUIPanel : FFTutorial.TutorialState
{
	/// <summary>
	/// Selects whether the step waits for the named panel to be enabled or disabled.
	/// </summary>
	public enum eWaitMode
	{
		WaitForShow,
		WaitForHide
	}
	[SerializeField]
	private string m_PanelName;
	[SerializeField]
	private eWaitMode m_WaitMode;

	//--------------------------------------------------------------------------------------------------------------
	private bool m_PanelFound;

	//--------------------------------------------------------------------------------------------------------------
	public override string GetDefaultName()
	{
		return "Wait For Panel";
	}

	//--------------------------------------------------------------------------------------------------------------
	public override void OnEnable()
	{
		m_PanelFound = false;

		if (string.IsNullOrEmpty(m_PanelName) == true)
		{
			Debug.LogError("Invalid panel name on " + name, gameObject);
		}

		// Used only for the immediate check below; later changes arrive through UI events.
		UIPanel panel = SingletonMonoBehaviour<UI>.Instance.GetPanel(m_PanelName);

		// The event subscribed here depends on m_WaitMode, and OnDisable picks the one to remove
		// by the same field, so the mode must not change while the step is active.
		if (m_WaitMode == eWaitMode.WaitForShow)
		{
			UI.Instance.OnPanelEnabled += _UIPanelCallback;
			// activeSelf is used, so a panel that is active itself but sits under an inactive
			// parent already counts as shown.
			if (panel != null && panel.gameObject.activeSelf)
			{
				m_PanelFound = true;
			}
		}
		else
		{
			UI.Instance.OnPanelDisabled += _UIPanelCallback;
			// A panel that cannot be found does not count as hidden; the step then waits for a
			// disable event naming it.
			if (panel != null && panel.gameObject.activeSelf == false)
			{
				m_PanelFound = true;
			}
		}
	}

	//--------------------------------------------------------------------------------------------------------------
	public override void OnDisable()
	{
		// Removes the handler from the same event that OnEnable chose for this mode.
		if (m_WaitMode == eWaitMode.WaitForShow)
		{
			UI.Instance.OnPanelEnabled -= _UIPanelCallback;
		}
		else
		{
			UI.Instance.OnPanelDisabled -= _UIPanelCallback;
		}
	}

	//--------------------------------------------------------------------------------------------------------------
	private void _UIPanelCallback(UIPanel target)
	{
		// Matches by GameObject name, so any panel sharing that name completes the step.
		if (target.name == m_PanelName)
		{
			m_PanelFound = true;
		}
	}

	//--------------------------------------------------------------------------------------------------------------
	public override bool IsComplete()
	{
		return m_PanelFound;
	}

	//--------------------------------------------------------------------------------------------------------------
	protected override void Update()
	{
	}
}
