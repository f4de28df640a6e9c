/*
 * Keeps the player's two four-slot trick loadouts, one for air cards and one for grind cards, and
 * stores them as JSON in a User setting. Start subscribes LoadLoadoutsSaveData to
 * CardManager.OnInitialised, so saved card names are resolved through CardManager. Any slot left
 * empty or holding an unowned card is then refilled from the inventory.
 * AssignTrickCardToLoadoutSlot swaps a card into a slot and saves at once, and
 * InitialiseTrickControllerLoadout hands both loadouts to TrickController.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class CardLoadoutController : SingletonMonoBehaviour<CardLoadoutController>
{
    /// <summary>
    /// None marks a card that sits in no slot of its loadout; GetCardInSlot throws for it.
    /// </summary>
    public enum LoadoutSlot
    {
        None,
        Up,
        Down,
        Left,
        Right,
    }

    /// <summary>
    /// Save form of one loadout: each slot holds a card name, null when the slot was empty at save
    /// time.
    /// </summary>
    [System.Serializable]
    public class SaveableLoadout
    {
        public string UpTrickCardName;
        public string DownTrickCardName;
        public string LeftTrickCardName;
        public string RightTrickCardName;
    }

    [System.Serializable]
    public class SaveableTrick
    {
        public string TrickCardName;
    }

    /// <summary>
    /// JsonUtility cannot serialise a top-level array, so the saved loadouts are wrapped in an
    /// object field. Index 0 is the air loadout and index 1 the grind loadout.
    /// </summary>
    [System.Serializable]
    public class LoadoutWrapper
    {
        public SaveableLoadout[] Data = new SaveableLoadout[0];
    }

    [System.Serializable]
    public class TrickWrapper
    {
        public SaveableTrick Data = new SaveableTrick();
    }

    /// <summary>
    /// Live loadout holding card definitions; both conversions keep the order Up, Down, Left,
    /// Right, and empty slots stay null.
    /// </summary>
    [System.Serializable]
    public class Loadout
    {
        public TrickCardDefinition UpTrickCard;
        public TrickCardDefinition DownTrickCard;
        public TrickCardDefinition LeftTrickCard;
        public TrickCardDefinition RightTrickCard;

        public TrickController.TrickLoadout ToTrickControllerLoadout()
        {
            TrickController.TrickLoadout result = new TrickController.TrickLoadout();
            result.Up = UpTrickCard;
            result.Down = DownTrickCard;
            result.Left = LeftTrickCard;
            result.Right = RightTrickCard;
            return result;
        }

        public List<TrickCardDefinition> ToList()
        {
            List<TrickCardDefinition> result = new List<TrickCardDefinition>();
            result.Add(UpTrickCard);
            result.Add(DownTrickCard);
            result.Add(LeftTrickCard);
            result.Add(RightTrickCard);
            return result;
        }
    }

    [System.Serializable]
    public class Trick
    {
        public TrickCardDefinition TrickCard;

        public TrickController.SignatureTrick ToTrickControllerSignatureTrick()
        {
            TrickController.SignatureTrick ret = new TrickController.SignatureTrick();
            ret.Signature = TrickCard;
            return ret;
        }
    }

    /// <summary>
    /// Groups the air and grind loadouts; ToList gives eight entries with the air slots first and
    /// nulls included.
    /// </summary>
    [System.Serializable]
    public class LoadoutCollection
    {
        public Loadout AirTricks;
        public Loadout GrindTricks;

        public LoadoutCollection()
        {
            AirTricks = new Loadout();
            GrindTricks = new Loadout();
        }

        public List<TrickCardDefinition> ToList()
        {
            List<TrickCardDefinition> result = AirTricks.ToList();
            result.AddRange(GrindTricks.ToList());
            return result;
        }
    }

    /// <summary>
    /// Replaced with a new collection each time the save is loaded, so references to an earlier
    /// collection no longer match the live loadouts.
    /// </summary>
    public LoadoutCollection Loadouts;

    void Start()
    {
        SingletonMonoBehaviour<CardManager>.Instance.OnInitialised += LoadLoadoutsSaveData;
    }

    /// <summary>
    /// Writes the air slots to entry 0 and the grind slots to entry 1, then stores the JSON under
    /// c_CARDLOADOUTS_INFO_KEY, replacing any earlier save.
    /// </summary>
    void SaveLoadoutsSaveData()
    {
        LoadoutWrapper saveWrapper = new LoadoutWrapper();
        // The array has four entries but only the first two are filled. The rest serialise as
        // empty entries. A slot without a card is saved with no name.
        saveWrapper.Data = new SaveableLoadout[4];

        saveWrapper.Data[0] = new SaveableLoadout();
        saveWrapper.Data[0].UpTrickCardName = Loadouts.AirTricks.UpTrickCard?.Name;
        saveWrapper.Data[0].DownTrickCardName = Loadouts.AirTricks.DownTrickCard?.Name;
        saveWrapper.Data[0].LeftTrickCardName = Loadouts.AirTricks.LeftTrickCard?.Name;
        saveWrapper.Data[0].RightTrickCardName = Loadouts.AirTricks.RightTrickCard?.Name;

        saveWrapper.Data[1] = new SaveableLoadout();
        saveWrapper.Data[1].UpTrickCardName = Loadouts.GrindTricks.UpTrickCard?.Name;
        saveWrapper.Data[1].DownTrickCardName = Loadouts.GrindTricks.DownTrickCard?.Name;
        saveWrapper.Data[1].LeftTrickCardName = Loadouts.GrindTricks.LeftTrickCard?.Name;
        saveWrapper.Data[1].RightTrickCardName = Loadouts.GrindTricks.RightTrickCard?.Name;

        string loadoutsJSON = JsonUtility.ToJson(saveWrapper);

        SingletonMonoBehaviour<User>.Instance.SetSetting(c_CARDLOADOUTS_INFO_KEY, loadoutsJSON);
    }

    void LoadLoadoutsSaveData()
    {
        // instantiating dummy loadouts by default
        Loadouts = new LoadoutCollection();

        LoadoutWrapper wrapper;
        TrickWrapper trickWrapper;
        string loadoutsSaveJSON = string.Empty;
        string trickSaveJSON = string.Empty;
        // Save data counts only when the setting exists and is non-empty. Otherwise the loadouts
        // are filled with defaults and are not written back here.
        var hasSaveData = SingletonMonoBehaviour<User>.Instance.GetSetting(c_CARDLOADOUTS_INFO_KEY, out loadoutsSaveJSON) && !string.IsNullOrEmpty(loadoutsSaveJSON);

        try
        {
            trickWrapper = null;
            wrapper = null;

            if (hasSaveData)
            {
                wrapper = JsonUtility.FromJson<LoadoutWrapper>(loadoutsSaveJSON);
                trickWrapper = JsonUtility.FromJson<TrickWrapper>(trickSaveJSON);
            }
            else
            {
                FillNonValidCardLoadoutWithDefaultCards();
            }

            // Names are looked up in CardManager and cast with as, so a missing name or a card
            // that is not a TrickCardDefinition leaves the slot null. A save with fewer than two
            // entries throws an index error, which the catch below handles.
            if (wrapper != null && wrapper.Data != null)
            {
                Loadouts.AirTricks.UpTrickCard = SingletonMonoBehaviour<CardManager>.Instance.GetCardByName(wrapper.Data[0].UpTrickCardName) as TrickCardDefinition;
                Loadouts.AirTricks.DownTrickCard = SingletonMonoBehaviour<CardManager>.Instance.GetCardByName(wrapper.Data[0].DownTrickCardName) as TrickCardDefinition;
                Loadouts.AirTricks.LeftTrickCard = SingletonMonoBehaviour<CardManager>.Instance.GetCardByName(wrapper.Data[0].LeftTrickCardName) as TrickCardDefinition;
                Loadouts.AirTricks.RightTrickCard = SingletonMonoBehaviour<CardManager>.Instance.GetCardByName(wrapper.Data[0].RightTrickCardName) as TrickCardDefinition;

                Loadouts.GrindTricks.UpTrickCard = SingletonMonoBehaviour<CardManager>.Instance.GetCardByName(wrapper.Data[1].UpTrickCardName) as TrickCardDefinition;
                Loadouts.GrindTricks.DownTrickCard = SingletonMonoBehaviour<CardManager>.Instance.GetCardByName(wrapper.Data[1].DownTrickCardName) as TrickCardDefinition;
                Loadouts.GrindTricks.LeftTrickCard = SingletonMonoBehaviour<CardManager>.Instance.GetCardByName(wrapper.Data[1].LeftTrickCardName) as TrickCardDefinition;
                Loadouts.GrindTricks.RightTrickCard = SingletonMonoBehaviour<CardManager>.Instance.GetCardByName(wrapper.Data[1].RightTrickCardName) as TrickCardDefinition;

                // Runs after every slot is resolved, so slots whose saved card is gone or no
                // longer owned get defaults.
                FillNonValidCardLoadoutWithDefaultCards();
            }

            if (trickWrapper != null && trickWrapper.Data != null)
            {
                FillNonValidCardLoadoutWithDefaultCards();
            }
        }
        catch (System.Exception e)
        {
            // Any failure while parsing or resolving refills the loadouts and rewrites the save,
            // so the bad JSON is replaced before the next load.
            Debug.LogError("Error while loading loadouts save data: attempting to overwrite with valid data");
            Debug.LogException(e);
            FillNonValidCardLoadoutWithDefaultCards();
            SaveLoadoutsSaveData();
        }
    }

    void FillNonValidCardLoadoutWithDefaultCards()
    {
        // Covers a call made before any load has created the collection.
        if (Loadouts == null)
        {
            Loadouts = new LoadoutCollection();
        }
        FillNonValidTrickLoadoutWithDefaultCards(ref Loadouts.AirTricks, false, eLoadoutCategory.Air);
        FillNonValidTrickLoadoutWithDefaultCards(ref Loadouts.GrindTricks, false, eLoadoutCategory.Grind);
    }

    /// <summary>
    /// Each slot whose card is null or not owned gets the first inventory card whose category
    /// matches and whose direction preference equals that slot. If none matches, the slot becomes
    /// null. For example, an empty Left slot in the air loadout takes the first Air card preferring
    /// Left. Valid slots are left unchanged.
    /// </summary>
    void FillNonValidTrickLoadoutWithDefaultCards(ref Loadout loadout, bool useLowerRarityAsAlternatives, eLoadoutCategory loadoutCategory)
    {
        // The inventory is read once and shared by the four slot lookups.
        TrickCardDefinition[] availableCards = SingletonMonoBehaviour<CardManager>.Instance.GetInventoryTrickCards();

        if (IsCardNotUsable(loadout.UpTrickCard))
        {
            loadout.UpTrickCard = GetNextBestUsableTrickCard(availableCards, useLowerRarityAsAlternatives, loadoutCategory, InputController.State.Up);
        }
        if (IsCardNotUsable(loadout.DownTrickCard))
        {
            loadout.DownTrickCard = GetNextBestUsableTrickCard(availableCards, useLowerRarityAsAlternatives, loadoutCategory, InputController.State.Down);
        }
        if (IsCardNotUsable(loadout.LeftTrickCard))
        {
            loadout.LeftTrickCard = GetNextBestUsableTrickCard(availableCards, useLowerRarityAsAlternatives, loadoutCategory, InputController.State.Left);
        }
        if (IsCardNotUsable(loadout.RightTrickCard))
        {
            loadout.RightTrickCard = GetNextBestUsableTrickCard(availableCards, useLowerRarityAsAlternatives, loadoutCategory, InputController.State.Right);
        }
    }

    /// <summary>
    /// True for an empty slot or for a card that CardManager reports as not owned.
    /// </summary>
    bool IsCardNotUsable(TrickCardDefinition card)
    {
        return card == null || !SingletonMonoBehaviour<CardManager>.Instance.IsOwned(card);
    }

    /// <summary>
    /// Single-card form: it fills only a null card, never an unowned one, and matches cards whose
    /// direction preference is None.
    /// </summary>
    void FillNonValidTrickLoadoutWithDefaultCards(ref Trick trick, bool useLowerRarityAsAlternatives, eLoadoutCategory loadoutCategory)
    {
        TrickCardDefinition[] availableCards = SingletonMonoBehaviour<CardManager>.Instance.GetInventoryTrickCards();

        if (trick.TrickCard == null)
        {
            trick.TrickCard = GetNextBestUsableTrickCard(availableCards, useLowerRarityAsAlternatives, loadoutCategory, InputController.State.None);
        }
    }

    /// <summary>
    /// Returns null when no card matches; otherwise the earliest match in the order of the array
    /// from GetInventoryTrickCards.
    /// </summary>
    TrickCardDefinition GetNextBestUsableTrickCard(TrickCardDefinition[] cards, bool allowLowerRarityTricks, eLoadoutCategory loadoutCategory, InputController.State slot)
    {
        return cards.Where(card => card != null && card.LoadoutCategory == loadoutCategory && card.DirectionPreference == slot).FirstOrDefault();
    }

    InputController.State GetDirectionStateFromLoadoutSlot(LoadoutSlot slot)
    {
        var ret = InputController.State.None;
        switch (slot)
        {
        case LoadoutSlot.Up:
            break;
        case LoadoutSlot.Down:
            break;
        case LoadoutSlot.Left:
            break;
        case LoadoutSlot.Right:
            break;
        }
        return ret;
    }

    /// <summary>
    /// Air and Grind categories map to their loadouts. Any other category throws
    /// NotImplementedException, which GetCardSlot and AssignTrickCardToLoadoutSlot pass on to their
    /// callers.
    /// </summary>
    public Loadout GetAppropriateLoadout(TrickCardDefinition card, Loadout originalLoadout)
    {
        Loadout result = null;
        if (card.LoadoutCategory == eLoadoutCategory.Air)
        {
            result = Loadouts.AirTricks;
        }
        else if (card.LoadoutCategory == eLoadoutCategory.Grind)
        {
            result = Loadouts.GrindTricks;
        }
        else
        {
            throw new System.NotImplementedException();
        }
        return result;
    }

    /// <summary>
    /// Slot None, or any value outside the four directions, throws, so callers must pass a real
    /// slot.
    /// </summary>
    public TrickCardDefinition GetCardInSlot(Loadout loadout, LoadoutSlot slot)
    {
        TrickCardDefinition card = null;
        switch (slot)
        {
            case LoadoutSlot.Up:
                card = loadout.UpTrickCard;
                break;
            case LoadoutSlot.Down:
                card = loadout.DownTrickCard;
                break;
            case LoadoutSlot.Left:
                card = loadout.LeftTrickCard;
                break;
            case LoadoutSlot.Right:
                card = loadout.RightTrickCard;
                break;
            default:
                throw new System.NotImplementedException(slot.ToString());
        }
        return card;
    }

    public bool IsCardInLoadout(TrickCardDefinition card)
    {
        return GetCardSlot(card) != LoadoutSlot.None;
    }

    /// <summary>
    /// Searches only the loadout of the card's own category and returns the first slot that
    /// matches, checked in the order Up, Down, Left, Right.
    /// </summary>
    public LoadoutSlot GetCardSlot(TrickCardDefinition card)
    {
        LoadoutSlot result = LoadoutSlot.None;
        var loadout = GetAppropriateLoadout(card, null);
        if (loadout != null)
        {
            // Equals is called on the card against each slot, so a null slot simply does not
            // match.
            if (card.Equals(loadout.UpTrickCard))
            {
                result = LoadoutSlot.Up;
            }
            else if (card.Equals(loadout.DownTrickCard))
            {
                result = LoadoutSlot.Down;
            }
            else if (card.Equals(loadout.LeftTrickCard))
            {
                result = LoadoutSlot.Left;
            }
            else if (card.Equals(loadout.RightTrickCard))
            {
                result = LoadoutSlot.Right;
            }
        }
        return result;
    }

    /// <summary>
    /// Swaps rather than duplicates. If card A sits in Left and B in Up, assigning A to Up reads B
    /// as the replaced card and Left as A's old slot, then writes B into Left and A into Up. When A
    /// is in no slot, the old slot is None and B is dropped. Slot None throws in GetCardInSlot
    /// before anything changes.
    /// </summary>
    public void AssignTrickCardToLoadoutSlot(TrickCardDefinition card, LoadoutSlot slot)
    {
        var utilisedLoadout = GetAppropriateLoadout(card, null);
        var replacedCard = GetCardInSlot(utilisedLoadout, slot);
        var oldSlot = GetCardSlot(card);
        PreserveCardInSlot(replacedCard, utilisedLoadout, oldSlot);
        AssignCardToSlot(card, utilisedLoadout, slot);
        // Every assignment is saved at once.
        SaveLoadoutsSaveData();
    }

    /// <summary>
    /// Writes the displaced card into the slot the incoming card left; slot None writes nothing.
    /// </summary>
    void PreserveCardInSlot(TrickCardDefinition card, Loadout loadout, LoadoutSlot oldSlot)
    {
        switch (oldSlot)
        {
            case LoadoutSlot.Up:
                loadout.UpTrickCard = card;
                break;
            case LoadoutSlot.Down:
                loadout.DownTrickCard = card;
                break;
            case LoadoutSlot.Left:
                loadout.LeftTrickCard = card;
                break;
            case LoadoutSlot.Right:
                loadout.RightTrickCard = card;
                break;
        }
    }

    void PreserveCardInSlot(TrickCardDefinition card, Trick trick)
    {
        trick.TrickCard = card;
    }

    /// <summary>
    /// Slot None writes nothing, though in AssignTrickCardToLoadoutSlot GetCardInSlot has already
    /// thrown for it by this point.
    /// </summary>
    void AssignCardToSlot(TrickCardDefinition card, Loadout loadout, LoadoutSlot slot)
    {
        switch (slot)
        {
            case LoadoutSlot.Up:
                loadout.UpTrickCard = card;
                break;
            case LoadoutSlot.Down:
                loadout.DownTrickCard = card;
                break;
            case LoadoutSlot.Left:
                loadout.LeftTrickCard = card;
                break;
            case LoadoutSlot.Right:
                loadout.RightTrickCard = card;
                break;
        }
    }

    /// <summary>
    /// The grind loadout is passed first and the air loadout second, each converted slot by slot to
    /// a TrickController loadout.
    /// </summary>
    public void InitialiseTrickControllerLoadout()
    {
        SingletonMonoBehaviour<TrickController>.Instance.InitialiseTrickLoadout(Loadouts.GrindTricks.ToTrickControllerLoadout(), Loadouts.AirTricks.ToTrickControllerLoadout());
    }
}
