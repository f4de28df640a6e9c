/*
 * Describes one contextual tutorial: which panel to show, its priority, how often it may appear
 * and which owned cards it needs. The show count persists in user settings, and CanShow combines
 * that count with the card check for the tutorial manager.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ContextualTutorialData.asset", menuName = "Contextual Tutorial Trigger Data")]
public class ContextualTutorialData : ScriptableObject
{
    [System.Serializable]
    public class CardRequirement
    {
        public CardDefinition CardDefinition;
        [Tooltip("Only applies to TrickCardDefitions, is this trick in play?")]
        public bool MustBeInLoadout;
    }

    public string PlayerPrefsName;  //name of entry in PlayerPrefs
    public int MaxTriggerCount;     //max number of times the tutorial can be shown
    public string TutorialPanelName; //name of panel to enable
    [Tooltip("Only tutorials with the highest priority in a level will be allowed to show.")]
    public int Priority;
    public CardRequirement[] RequiresAnyInventoryCard;

    /// <summary>
    /// Stored under "ContextualTutorialCount_" plus PlayerPrefsName, so assets that share a
    /// PlayerPrefsName also share one count.
    /// </summary>
    public int TriggerCount
    {
        get
        {
            int count;
            SingletonMonoBehaviour<User>.Instance.GetSetting("ContextualTutorialCount_" + PlayerPrefsName, out count);
            return count;
        }
        set 
        {
            SingletonMonoBehaviour<User>.Instance.SetSetting("ContextualTutorialCount_" + PlayerPrefsName, value);
        }
    }

    /// <summary>
    /// Passes when the list is null or empty, and otherwise when any listed card is owned. A trick
    /// card marked MustBeInLoadout counts only if it is also in the loadout; non-trick cards ignore
    /// that flag.
    /// </summary>
    private bool MeetsCardRequirements()
    {
        if(RequiresAnyInventoryCard != null && RequiresAnyInventoryCard.Length > 0)
        {
            for(int i = 0; i < RequiresAnyInventoryCard.Length; i++)
            {
                var trickCard = RequiresAnyInventoryCard[i].CardDefinition as TrickCardDefinition;
                if (RequiresAnyInventoryCard[i].MustBeInLoadout && trickCard && !SingletonMonoBehaviour<CardLoadoutController>.Instance.IsCardInLoadout(trickCard))
                { 
                        continue;
                }
                
                if(SingletonMonoBehaviour<CardManager>.Instance.IsOwned(RequiresAnyInventoryCard[i].CardDefinition))
                {
                    return true;
                }
            }
            return false;
        }
        return true;
    }

    public virtual bool CanShow()
    {
        // A MaxTriggerCount of 0 means no limit. With a limit of 3, the tutorial stops showing
        // once it has been shown 3 times.
        return (TriggerCount < MaxTriggerCount || MaxTriggerCount == 0) && MeetsCardRequirements();
    }
}
