/*
 * Builds the player character from serialized character definitions, dresses it in outfit items
 * loaded from asset bundles, and animates its face, footsteps and shadow each frame. Creation goes
 * through InitCharacter or ResetCharacter into CreateCharacter. That method corrects saved outfit
 * settings, instantiates the rig and animation manager under the player controller, and then loads
 * one item per outfit category through ChangeItem. Loaded items fill m_AvatarTextures slots and
 * m_ClothingObject, and their textures are copied onto the segment materials; an offscreen avatar
 * camera renders into a render texture that the shared avatar material displays. Any step that
 * changes a segment sets m_RenderAvatar, and LateUpdate then does one render. Token unlocks, owned
 * outfit sets and hidden or gift items are worked out from store and user purchase data.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using BrivaRo.LorraNor;
using SelnoRelClient.Store.Core;
using SelnoRelClient.MiderelTrollRace2.StoreItems;
using System;
using System.IO;

public abstract class CharacterManager : SingletonMonoBehaviour<CharacterManager>
{
    /// <summary>
    /// Name used when no valid character is saved in user settings; GetSavedCharacter falls back to
    /// it.
    /// </summary>
    [SerializeField]
    [Header("- Character Controls -")]
    protected string m_DefaultCharacter;

    /// <summary>
    /// Every character that can be created; lookups compare against CharacterData.m_Name.
    /// </summary>
    [SerializeField]
    protected CharacterData[] m_CharacterList;


    [Header("- Render Controls -")]

    public GameObject m_Root;
    /// <summary>
    /// Rendered only on demand from RenderAvatar; Start disables it so it never renders by itself
    /// each frame.
    /// </summary>
    public Camera m_AvatarCamera;
    /// <summary>
    /// Indexed by eAvatarSegments: Eyes and Mouth receive face textures, and entries from FaceSkin
    /// upward receive outfit textures through UpdatedTeuxtures.
    /// </summary>
    public Material[] m_SegmentMaterial;
    /// <summary>
    /// Shared by every clothing mesh; Start sets its main texture to the avatar render texture, so
    /// the whole outfit shows what the avatar camera last rendered.
    /// </summary>
    public Material m_AvatarMaterial;

    /// <summary>
    /// Outfit texture slots; slot i feeds segment material i + kOutfitIndexOffset, and each
    /// texture's name is the key of its clothing object in m_ClothingObject.
    /// </summary>
    public Texture[] m_AvatarTextures;
    /// <summary>
    /// Alternative set applied to the same segment materials while the wingsuit is on; filled
    /// asynchronously by LoadWingsuit.
    /// </summary>
    public Texture[] m_WingsuitTextures;


    [Header("- Attachments -")]

    public string m_MeshBone = string.Empty; //Character Root bone
    public string m_FaceBone = string.Empty; //Character face bone for morphs
    public string m_HeadBone = string.Empty; //Character head bone for death clones
    public string m_RootBone = string.Empty; //Character root bone for mesh skinning
    public string m_HipBone = string.Empty;  //Character root bone for shadow
    public string m_LeftFootBone = string.Empty;
    public string m_RightFootBone = string.Empty;
    /// <summary>
    /// Item name given to the "Decorations" category when its saved item is reset, and the outfit
    /// group that FindFullOwnedOutfits skips.
    /// </summary>
    public string m_DefaultFilter = string.Empty;


    /// <summary>
    /// Created by OpenCharacterRenderWindow and released by CloseCharacterRenderWindow.
    /// </summary>
    public RenderTexture m_WindowRenderTexture;

    /// <summary>
    /// Reference height for footstep detection in DoFootsteps.
    /// </summary>
    public Transform m_Floor;
    public AudioPoolRandomClip m_HeavyFootSound;
    /// <summary>
    /// Follow target for the shadow; CreateCharacter points it at the hip bone.
    /// </summary>
    public Transform m_ShadowBone;

    /// <summary>
    /// Face bone scale seen on the previous face update; a change of 0.01 or more on an axis marks
    /// a new eye or mouth pose.
    /// </summary>
    protected Vector3 m_OldFaceBoneScale = Vector3.zero;
    /// <summary>
    /// Pending mouth index, or -1 when nothing is waiting; DetectFaceChange applies it once the
    /// scale holds still.
    /// </summary>
    protected int m_MouthIndex = -1;
    protected int m_OldMouthIndex = -1;
    /// <summary>
    /// Pending eye index, -1 once applied; m_OldEyeIndex keeps the last applied one so the eyes can
    /// reopen after a blink.
    /// </summary>
    protected int m_EyeIndex = -1;
    protected int m_OldEyeIndex = -1;

    [Header("- Misc -")]

    protected CharacterData m_CurrentCharacter;
    /// <summary>
    /// Category to item name for the current character, written as soon as a load is requested,
    /// before the bundle finishes loading.
    /// </summary>
    protected Dictionary<string, string> m_CurrentOutfit = new Dictionary<string, string>();
    protected GameObject m_AvatarCameraGameObject;

    /// <summary>
    /// Set whenever a segment texture changes; LateUpdate renders once and RenderAvatar clears it.
    /// </summary>
    [SerializeField]
    protected bool m_RenderAvatar;
    /// <summary>
    /// One-shot request: after the next render the render texture is stored in m_Texture and the
    /// flag is cleared.
    /// </summary>
    [SerializeField]
    protected bool m_StoreRenderAvatar;
    /// <summary>
    /// Written by the debug toggle added in Start; when false, face animation is skipped.
    /// </summary>
    protected bool m_FaceChangeEnabled = true;

    [SerializeField]
    protected RenderTexture m_RenderTexture;

    [SerializeField]
    protected Texture2D m_Texture;
    protected Transform m_HeadBoneTransform;
    protected Transform m_FaceBoneTransform;

    protected Transform m_MeshTransform;

    protected Transform m_RootBoneTransform;
    protected Transform m_HipBoneTransform;
    protected bool m_Wingsuit;

    protected Vector3 m_ShadowPos = Vector3.zero;

    /// <summary>
    /// Instantiated clothing, keyed by the name given to the matching avatar texture
    /// ("Outfit_&lt;prefab&gt;_&lt;bundle&gt;"), so replacing or removing a texture can find and
    /// destroy its object.
    /// </summary>
    protected Dictionary<string, GameObject> m_ClothingObject;

    /// <summary>
    /// All transforms under Root/Hips of the current rig, searched by name to build m_BoneList.
    /// </summary>
    protected Transform[] m_RigTransforms;

    /// <summary>
    /// Bones in the order listed by the base prefab's OutfitItem; assigned as
    /// SkinnedMeshRenderer.bones of every clothing mesh, so the order must match the order the
    /// meshes were skinned with.
    /// </summary>
    protected Transform[] m_BoneList;

    /// <summary>
    /// True while the eyes show the closed texture; m_BlinkTimer counts down the current open or
    /// closed phase in seconds.
    /// </summary>
    protected bool m_Blink;
    protected float m_BlinkTimer;

    protected const string m_OutfitPrefix = "Outfit_{0}_{1}";

    /// <summary>
    /// Equals the FaceSkin segment index: a segment material index minus this gives the avatar
    /// texture slot, so Headgear 7 maps to slot 4.
    /// </summary>
    protected const int kOutfitIndexOffset = 3;

    protected Transform m_LeftFootBoneTransform;
    protected Transform m_RightFootBoneTransform;
    /// <summary>
    /// Edge-detection state, so each foot plays one sound per touchdown rather than one on every
    /// frame it stays low.
    /// </summary>
    protected bool m_LeftFootDown;
    protected bool m_RightFootDown;

    /// <summary>
    /// Indexed by mouth index when the face renders as meshes; only the mesh for the current mouth
    /// is active.
    /// </summary>
    protected GameObject[] m_HeadMeshes;

    protected bool m_BonusCharacterUnlocked;

    /// <summary>
    /// Transform saved by DisplayCharacterWindow and restored by StopDisplayCharacterWindow.
    /// </summary>
    protected Vector3 m_OldCharacterPos;
    protected Quaternion m_OldCharacterRot;

    protected bool m_CharacterWindowActive;

    /// <summary>
    /// Raised by ChangeItem with category, item name and load queue, right after the load is
    /// queued.
    /// </summary>
    public System.Action<string, string, int> ChangingItemCallback;

    /// <summary>
    /// Raised at the end of CreateCharacter with the requested name and the rig transform;
    /// exceptions from handlers are caught and logged.
    /// </summary>
    public System.Action<string, Transform> CharacterCreated; 

    //callbacks
    protected abstract bool ShouldDoFootstepSFX();
    protected abstract bool ShouldForceFaceAnimation();

    public Dictionary<string, string> CurrentOutfit
    {
        get { return m_CurrentOutfit; }
    }

    public string CharacterName
    {
        get
        {
            // Null until a character has been created.
            return m_CurrentCharacter != null ? m_CurrentCharacter.m_Name : null;
        }
    }

    public string AssetName
    {
        get
        {
            return m_CurrentCharacter != null ? m_CurrentCharacter.m_AssetName : null;
        }
    }

    public Transform HipBoneTransform
    {
        get { return m_HipBoneTransform; }
    }

    public int MaxTokens
    {
        get
        {
            // Reads the current character without a null check, so it may only be used once a
            // character exists.
            return m_CurrentCharacter.m_MaxTokens;
        }
    }

    public string TokenGraphicName
    {
        get
        {
            // For a character named "Hero" this gives "HUD_Hero_TokenIcon".
            return string.Format("HUD_{0}_TokenIcon", CharacterName);
        }
    }

    public bool IsCamraWindowActive
    {
        get
        {
            return m_CharacterWindowActive;
        }
    }

    /// <summary>
    /// Creates the avatar render texture at a size chosen from the detected performance level,
    /// binds it to the avatar camera and material, and registers the face debug toggle.
    /// RenderAvatar and the clothing material both depend on this having run.
    /// </summary>
    public void Start()
    {
        m_AvatarCameraGameObject = m_AvatarCamera.gameObject;

        switch (PerformanceDetector.Instance.performanceLevel)
        {
            case PerformanceDetector.PerformanceLevel.HIGH:
                {
                    // 1024 square with a 16-bit depth buffer; only LOW drops to 512 square.
                    m_RenderTexture = new RenderTexture(1024, 1024, 16);
                    break;
                }
            case PerformanceDetector.PerformanceLevel.MEDIUM:
                {
                    m_RenderTexture = new RenderTexture(1024, 1024, 16);
                    break;
                }
            case PerformanceDetector.PerformanceLevel.LOW:
                {
                    m_RenderTexture = new RenderTexture(512, 512, 16);
                    break;
                }
            case PerformanceDetector.PerformanceLevel.UNKNOWN:
                {
                    m_RenderTexture = new RenderTexture(1024, 1024, 16); // Unknown, set to highest rendering quality (can always scale back).
                    break;
                }
        }

        m_RenderTexture.Create();
        m_RenderTexture.name = "CharacterRenderTexture";
        m_AvatarMaterial.mainTexture = m_RenderTexture;
        // The camera stays disabled so it renders only when RenderAvatar calls it.
        m_AvatarCamera.enabled = false;
        m_AvatarCamera.targetTexture = m_RenderTexture;

        // Clothing objects are tracked from here on; RemoveCharacter and _ChangeItem both read
        // this dictionary.
        m_ClothingObject = new Dictionary<string, GameObject>();

        ClearCharacterItems();

        // A debug toggle can switch face animation on and off at runtime by writing
        // m_FaceChangeEnabled.
        MoonBug.AddToggle(-1, "Character Faces", m_FaceChangeEnabled, (bool v) =>
        {
            m_FaceChangeEnabled = v;
        });
    }

    /// <summary>
    /// Empties the outfit map in place when it exists, so anything holding the CurrentOutfit
    /// reference sees the cleared state.
    /// </summary>
    protected void ClearCharacterItems()
    {
        if(m_CurrentOutfit == null)
        {
            m_CurrentOutfit = new Dictionary<string, string>();
        }
        else
        {
            m_CurrentOutfit.Clear();
        }
    }

    /// <summary>
    /// Rebuilds only when the name differs or nothing is loaded yet, so asking for the current
    /// character again does nothing. With bRefresh false the outfit is not loaded here and the
    /// caller must do it, as LoadCharacter does.
    /// </summary>
    public void InitCharacter(string characterName, bool bRefresh = true)
    {
        if(characterName != CharacterName || m_CurrentCharacter == null)
        {
            // Removal runs first so the old rig and clothing are gone before the new ones are
            // attached under the same player transforms.
            RemoveCharacter();
            CreateCharacter(characterName, bRefresh);
        }
    }

    /// <summary>
    /// The chosen name is persisted under "Character" so GetSavedCharacter returns it next time.
    /// </summary>
    public void ChangeCharacter(string characterName)
    {
        InitCharacter(characterName);

        if(m_CurrentCharacter != null)
        {
            User.Instance.SetSetting("Character", m_CurrentCharacter.m_Name);            
        }
    }

    public void RemoveCharacter()
    {
        if(m_CurrentCharacter != null)
        {
            RemoveCharacter(m_CurrentCharacter);
        }
    }

    /// <summary>
    /// Creates without removing an existing character first, unlike ResetCharacter.
    /// </summary>
    public void CreateBootCharacter()
    {
        CreateCharacter(GetSavedCharacter(), true);
    }

    public void ResetCharacter()
    {
        RemoveCharacter();
        CreateCharacter(GetSavedCharacter(), true);
    }

    /// <summary>
    /// Returns the saved name when it matches an entry in m_CharacterList. An unknown saved name is
    /// replaced by m_DefaultCharacter and the setting is rewritten, while a missing setting yields
    /// the default without saving it.
    /// </summary>
    public string GetSavedCharacter()
    {
        string _characterName = null;
        if (User.Instance.GetSetting("Character", out _characterName))
        {
            if(Array.Find(m_CharacterList, match => match.m_Name == _characterName) == null)
            {
                _characterName = m_DefaultCharacter;
                User.Instance.SetSetting("Character", _characterName);
            }
        }
        else
        {
            _characterName = m_DefaultCharacter;
        }

        return _characterName;
    }

    public void LoadCharacter(string characterName)
    {
        LoadCharacter(characterName, new KeyValuePair<string, string>[0]);
    }

    /// <summary>
    /// Loads a character with an explicit outfit: each category takes the item paired with it in
    /// outfit, and any category absent from outfit, or paired with a null item, gets the
    /// character's default. When a category appears twice, the first pair wins.
    /// </summary>
    public void LoadCharacter(string characterName, KeyValuePair<string, string>[] outfit)
    {
        // Outfit items are requested by the loop below instead of through a refresh.
        InitCharacter(characterName, false);

        CharacterData.OutfitCategory[] outfitCategories = m_CurrentCharacter.m_OutfitCategories;

        for (int j = 0; j < outfitCategories.Length; j++)
        {
            bool bFound = false;
            for (int i = 0; i < outfit.Length; i++)
            {
                if (outfitCategories[j].m_Category == outfit[i].Key)
                {
                    // A null value leaves bFound false, so the category default is applied below
                    // instead.
                    if (outfit[i].Value == null)
                    {
                        break;
                    }
                    // This resolves to the overload with bRegister true and no callback.
                    ChangeItem(outfitCategories[j].m_Category, outfit[i].Value, true, null);
                    bFound = true;
                    break;
                }
            }

            if (bFound == false)
            {
                ChangeItem(outfitCategories[j].m_Category, m_CurrentCharacter.GetDefault(outfitCategories[j].m_Category), true, null);
            }
        }
    }

    /// <summary>
    /// Runs after animation, so the bone positions read here are this frame's final pose.
    /// </summary>
    public void LateUpdate()
    {
        if (m_CurrentCharacter != null)
        {
            if (ShouldDoFootstepSFX())
            {
                DoFootsteps();
            }
            else
            {
                // The shadow follows the shadow bone on x and z but stays at the character
                // transform's height, which keeps it on the ground plane.
                if (m_ShadowBone != null)
                {
                    m_ShadowPos.x = m_ShadowBone.position.x;
                    m_ShadowPos.y = PlayerController.Instance.m_MiderelTransform.position.y;
                    m_ShadowPos.z = m_ShadowBone.position.z;

                    PlayerController.Instance.m_FloorTransform.position = m_ShadowPos;
                }
            }            

            // Face animation runs only at HIGH performance level unless the subclass forces it. It
            // also needs a face bone, which CreateCharacter leaves null for characters whose face
            // type is None.
            if (ShouldForceFaceAnimation() || PerformanceDetector.Instance.performanceLevel == PerformanceDetector.PerformanceLevel.HIGH)
            {
                if (m_FaceChangeEnabled && m_FaceBoneTransform != null)
                {
                    DetectFaceChange();
                }
            }

            // A store request also renders, so the copy taken in StoreRenderTexture holds the
            // current pose.
            if (m_RenderAvatar || m_StoreRenderAvatar)
            {
                RenderAvatar();

                if (m_StoreRenderAvatar)
                {
                    m_StoreRenderAvatar = false;
                    StoreRenderTexture();
                }
            }
        }
    }

    /// <summary>
    /// Re-enables the floor shadow, clears its rotation and moves the cached shadow position to the
    /// character's position.
    /// </summary>
    public void ResetShadow()
    {
        PlayerController.Instance.m_FloorTransform.gameObject.SetActive(true);
        PlayerController.Instance.m_FloorTransform.rotation = Quaternion.identity;
        m_ShadowPos = PlayerController.Instance.m_MiderelTransform.position;
    }

    /// <summary>
    /// Tears down the current character. It cancels pending outfit loads, destroys the clothing
    /// objects tied to filled texture slots, destroys the animation manager and rig, and clears the
    /// outfit map. The current character's category count decides which load queues are cancelled.
    /// </summary>
    protected void RemoveCharacter(CharacterData data)
    {
        //Cancel all the loading!
        
        for (int j = 0; j < m_CurrentCharacter.m_OutfitCategories.Length; j++)
        {
            // Category queues are index + 1, the same numbering ChangeItem uses when it loads each
            // category.
            AssetBundleManager.Instance.CancelAllInQueue(j + 1);
        }

        for (int j = 0; j < m_AvatarTextures.Length; j++)
        {
            if (m_AvatarTextures[j] != null)
            {
                string clothingName = m_AvatarTextures[j].name;
                m_HeadMeshes = null;
                m_AvatarTextures[j] = null;

                if (m_ClothingObject.ContainsKey(clothingName))
                {
                    Destroy(m_ClothingObject[clothingName]);
                    m_ClothingObject.Remove(clothingName);
                }
            }
        }

        Resources.UnloadUnusedAssets();

        // PlayerController references are nulled after Destroy so CreateCharacter can assign the
        // new rig.
        Destroy(PlayerController.Instance.m_MiderelAnimationManager.gameObject);
        PlayerController.Instance.m_MiderelAnimationManager = null;
        PlayerController.Instance.m_MiderelRigTransformRoot = null;

        Destroy(PlayerController.Instance.m_MiderelAnimationTransform.gameObject);
        PlayerController.Instance.m_MiderelAnimationTransform = null;

        ClearCharacterItems();
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Picks the named character and corrects its saved outfit settings. It then instantiates the
    /// base rig under the player transform, resolves the named bones, builds the skinning bone list
    /// and creates the animation manager. Last, it resets blink and shadow state and, if asked,
    /// loads the outfit.
    /// </summary>
    protected void CreateCharacter(string characterName, bool bRefresh)
    {
        Debug.Log(string.Format("[CharacterManager.CreateCharacter] Character: {0}, CharacterList: {1}", characterName, m_CharacterList.Length));

        for (int i = 0; i < m_CharacterList.Length; i++)
        {
            Debug.Log(string.Format("[CharacterManager.CreateCharacter] m_CharacterList[i].m_Name: {0}", m_CharacterList[i].m_Name));

            if (m_CharacterList[i].m_Name == characterName)
            {
                m_CurrentCharacter = m_CharacterList[i];
                break;
            }
        }

        // RemoveCharacter does not clear m_CurrentCharacter, so an unknown name keeps the previous
        // character; the first list entry is used only when none was set before.
        if (m_CurrentCharacter == null && m_CharacterList.Length > 0)
        {
            m_CurrentCharacter = m_CharacterList[0];
        }

        // Runs before any item loads, so unusable saved items are already replaced by defaults
        // when RefreshCharacter reads the settings.
        CheckCharacterClothing();

        //Characters
        var _characterBaseGO = Instantiate(m_CurrentCharacter.m_CharacterBase);
        var _characterBase = _characterBaseGO.transform;
        Generic.ObjectAttach(_characterBase, PlayerController.Instance.m_MiderelTransform);
        PlayerController.Instance.m_MiderelAnimationTransform = _characterBase;
        // The base prefab must contain "Root/Hips", since the next line reads its children.
        PlayerController.Instance.m_MiderelRigTransformRoot = _characterBase.Find("Root/Hips");
        m_RigTransforms = PlayerController.Instance.m_MiderelRigTransformRoot.GetComponentsInChildren<Transform>();

        m_HeadBoneTransform = _characterBase.Find(m_HeadBone);

        if (m_CurrentCharacter.m_UpdatedFace != eFaceRenderType.None)
        {
            m_FaceBoneTransform = _characterBase.Find(m_FaceBone);
            // Ten times one differs from a normal face bone scale, so the DetectFaceChange call
            // below sees a change and computes fresh eye and mouth indices, unless the bone itself
            // sits at scale 10.
            m_OldFaceBoneScale = Vector3.one * 10;

            DetectFaceChange();
        }
        else
        {
            m_FaceBoneTransform = null;
        }

        // Bone names come from the inspector fields; a name not found leaves a null transform,
        // which the footstep and shadow code check for.
        m_RootBoneTransform = _characterBase.Find(m_RootBone);
        m_MeshTransform = _characterBase.Find(m_MeshBone);
        m_LeftFootBoneTransform = _characterBase.Find(m_LeftFootBone);
        m_RightFootBoneTransform = _characterBase.Find(m_RightFootBone);
        m_HipBoneTransform = _characterBase.Find(m_HipBone);

        OutfitItem outfitItem = _characterBaseGO.GetComponent<OutfitItem>();

        if (outfitItem != null)
        {
            // Each slot gets the rig transform whose name equals the bone name at the same
            // position; a name not found leaves that slot null.
            m_BoneList = new Transform[outfitItem.bones.Length];

            for (int i = 0; i < m_BoneList.Length; i++)
            {
                for (int j = 0; j < m_RigTransforms.Length; j++)
                {
                    if (m_RigTransforms[j].name == outfitItem.bones[i])
                    {
                        m_BoneList[i] = m_RigTransforms[j];
                        break;
                    }
                }
            }
        }

        //Animations
        var _animationManagerGO = Instantiate(m_CurrentCharacter.m_AnimationManager);
        
        var _animationManager = _animationManagerGO.transform;
        Generic.ObjectAttach(_animationManager, PlayerController.Instance.m_MiderelTransformRoot);
        PlayerController.Instance.m_MiderelAnimationManager = _animationManagerGO.GetComponent<AnimationManager>();
        // The new animation manager drives the Animation component on the freshly instantiated
        // rig.
        PlayerController.Instance.m_MiderelAnimationManager.m_Animation = PlayerController.Instance.m_MiderelAnimationTransform.GetComponent<Animation>();
        PlayerController.Instance.m_MiderelAnimationManager.PreLoadAnimation();
        
        m_Blink = false;
        // The first blink waits a random open-eye time between the character's minimum and
        // maximum.
        m_BlinkTimer = UnityEngine.Random.Range(m_CurrentCharacter.m_EyesOpenMin, m_CurrentCharacter.m_EyesOpenMax);
        m_OldMouthIndex = 0;
        m_ShadowBone = m_HipBoneTransform;

        //Additional Stuff
        ResetShadow();

        CreateCharacterPostProcess(_characterBaseGO);

        // A refresh loads each category from saved settings and registers the outfit with
        // OutfitPowerManager.
        if (bRefresh)
        {
            RefreshCharacter(false);
        }

        if(CharacterCreated != null)
        {
            // A failing listener is logged instead of propagating, so the rest of creation is not
            // cut short.
            try
            {
                CharacterCreated((characterName), PlayerController.Instance.m_MiderelAnimationTransform);
            }
            catch(Exception ex)
            {
                Debug.LogError(string.Format("[CharacterManager.CreateCharacter] Error: {0}, StackTrace: {1}", ex.Message, ex.StackTrace));
            }
        }
    }

    protected virtual void CreateCharacterPostProcess(GameObject characterBase)
    {

    }

    /// <summary>
    /// Loads every outfit category from saved settings, then registers the whole outfit map with
    /// OutfitPowerManager.
    /// </summary>
    public void RefreshCharacter(bool bRegister = true)
    {
        for (int j = 0; j < m_CurrentCharacter.m_OutfitCategories.Length; j++)
        {
            bool bForce = m_CurrentCharacter.m_OutfitCategories[j].m_Prefabs == null || m_CurrentCharacter.m_OutfitCategories[j].m_Prefabs.Length == 0;
            LoadItem(m_CurrentCharacter.m_OutfitCategories[j].m_Category, bRegister, bForce);
        }

        // m_CurrentOutfit already holds every category here, because ChangeItem records items when
        // the load is queued, not when it completes.
        OutfitPowerManager.Instance.RegisterOutfit(m_CurrentOutfit);
    }

    /// <summary>
    /// Reads the saved item for a category under "&lt;character name&gt;_&lt;category&gt;", first
    /// saving the category default when no setting exists, then requests that item.
    /// </summary>
    public void LoadItem(string category, bool bRegister = true, bool bForce = false)
    {
        string item = string.Empty;
        string cacheName = string.Empty;
        cacheName = string.Format("{0}_{1}", m_CurrentCharacter.m_Name, category);

        if (!User.Instance.GetSetting(cacheName, out item))
        {
            item = m_CurrentCharacter.GetDefault(category);
            User.Instance.SetSetting(cacheName, item);
        }

        ChangeItem(category, item, bRegister, bForce);
    }

    /// <summary>
    /// Requests each default wingsuit texture asynchronously on queue 1; m_DefaultWingsuit[k] goes
    /// into m_WingsuitTextures[k + 1], so slot 0 is not written here.
    /// </summary>
    public void LoadWingsuit()
    {
        string clothingName = string.Empty;
        for (int j = 1; j < m_CurrentCharacter.m_DefaultWingsuit.Length + 1; j++)
        {
            clothingName = m_CurrentCharacter.m_DefaultWingsuit[j - 1];
            // The lambda captures a per-iteration copy of j, so each callback writes its own
            // wingsuit texture slot.
            int index = j;
            AssetBundleManager.Instance.LoadAssetAsync(AssetBundleNames.CharacterResources, clothingName, typeof(Texture2D), 1, (args) =>
               {
                   if (args.IsLoaded)
                   {
                        if (!args.IsSuccess)
                       {
                           Debug.LogError(args.Error);
                           return;
                       }

                       // LoadTextureResource keeps the existing texture when its name already
                       // matches and otherwise loads the asset from Resources.
                       m_WingsuitTextures[index] = LoadTextureResource(args.operation.loadedAssets[0].name, m_WingsuitTextures[index] as Texture2D, false);
                   }
               });
        }
    }

    /// <summary>
    /// Renders the avatar camera once into m_RenderTexture, shows the UV reference object only for
    /// the length of that render, and clears the pending-render flag.
    /// </summary>
    public void RenderAvatar()
    {
        m_RenderAvatar = false;
        // Tells the GPU the previous contents are not needed before the camera draws over them.
        m_RenderTexture.DiscardContents();
        m_CurrentCharacter.m_UVRefrence.SetActive(true);
        m_AvatarCamera.enabled = true;
        m_AvatarCamera.Render();
        m_AvatarCamera.enabled = false;
        m_CurrentCharacter.m_UVRefrence.SetActive(false);
    }

    /// <summary>
    /// Restores open eyes and the first mouth texture at once and requests a render; the blink
    /// cycle restarts with one second of open eyes. m_EyeIndex becomes 1, the Eyes segment value,
    /// which here also selects eye texture 1.
    /// </summary>
    public void ResetFace()
    {
        m_BlinkTimer = 1f;
        m_Blink = false;
        m_EyeIndex = (int)eAvatarSegments.Eyes;
        m_MouthIndex = 0;
        m_SegmentMaterial[(int)eAvatarSegments.Eyes].mainTexture = m_CurrentCharacter.m_EyeTexture[m_EyeIndex];
        m_SegmentMaterial[(int)eAvatarSegments.Mouth].mainTexture = m_CurrentCharacter.m_MouthTexture[m_MouthIndex];
        m_RenderAvatar = true;
    }

    /// <summary>
    /// Linear search by character name; returns null for null, empty or unknown names.
    /// </summary>
    public string GetCharacterAssetName(string characterName)
    {
        if (!string.IsNullOrEmpty(characterName))
        {
            for (int i = 0; i < m_CharacterList.Length; ++i)
            {
                if (string.Equals(m_CharacterList[i].m_Name, characterName))
                {
                    return m_CharacterList[i].m_AssetName;
                }
            }
        }

        return null;
    }
    /// <summary>
    /// Returns -1 when no character is loaded or the category is unknown.
    /// </summary>
    public int GetCategoryIndex(string category)
    {
        if (m_CurrentCharacter == null) return -1;

        return m_CurrentCharacter.GetCategoryIndex(category);
    }

    /// <summary>
    /// Stores the result of converting m_RenderTexture in m_Texture; LateUpdate calls it right
    /// after a render.
    /// </summary>
    protected void StoreRenderTexture()
    {
        m_Texture = FFUtils.RenderTextureToTexture2D(m_RenderTexture);
    }

    /// <summary>
    /// Maps a face bone scale to texture indices: each axis is multiplied by ten, rounded, reduced
    /// by one and clamped to the texture array, with z selecting eyes and y the mouth. A z of 0.3
    /// gives eye index 2.
    /// </summary>
    protected void ChangeFace(Vector3 scale)
    {
        m_EyeIndex = Mathf.Clamp(Mathf.RoundToInt(scale.z * 10) - 1, 0, m_CurrentCharacter.m_EyeTexture.Length - 1);
        m_MouthIndex = Mathf.Clamp(Mathf.RoundToInt(scale.y * 10) - 1, 0, m_CurrentCharacter.m_MouthTexture.Length - 1);
        m_OldFaceBoneScale = scale;
    }
    
    /// <summary>
    /// Copies textures[i] onto segment material FaceSkin + i, so the array must not be longer than
    /// the segment materials from FaceSkin on.
    /// </summary>
    protected void UpdatedTeuxtures(Texture[] textures)
    {
        int offset = (int)eAvatarSegments.FaceSkin;
		for (int i = 0; i < textures.Length; i++)
		{
            m_SegmentMaterial[i + offset].mainTexture = textures[i];
		}
    }

    /// <summary>
    /// Switches the outfit segments between the normal and wingsuit texture sets, decides whether
    /// the hat is shown, and requests a render.
    /// </summary>
    public void WingSuit(bool value)
    {
        m_Wingsuit = value;
        if (!value)
        {
            // A headgear texture narrower than 64 pixels hides the hat renderer; with no headgear
            // texture at all, the hat stays shown.
            if(m_AvatarTextures[(int)eAvatarSegments.Headgear - kOutfitIndexOffset] != null && m_AvatarTextures[(int)eAvatarSegments.Headgear - kOutfitIndexOffset].width < 64)
            {
                m_CurrentCharacter.m_HatRender.SetActive(false);
            }
            else
            {
                m_CurrentCharacter.m_HatRender.SetActive(true);
            }
            UpdatedTeuxtures(m_AvatarTextures);
        }
        else
        {
            m_CurrentCharacter.m_HatRender.SetActive(true);
            UpdatedTeuxtures(m_WingsuitTextures);
        }

        m_RenderAvatar = true;
    }

    /// <summary>
    /// Per-frame face update: runs the blink timer, then turns changes in the face bone's local
    /// scale into eye and mouth indices and applies them once the scale stops changing. An index is
    /// pending while it is non-negative and goes back to -1 once applied, so each pose is written
    /// and rendered once.
    /// </summary>
    protected void DetectFaceChange()
    {
        m_BlinkTimer -= Time.deltaTime;

        if (m_BlinkTimer <= 0)
        {
            // Each expiry flips between closed eyes (texture 0) for a blink duration and open eyes
            // for an open duration.
            m_Blink = !m_Blink;
            if (m_Blink == true)
            {
                m_BlinkTimer = UnityEngine.Random.Range(m_CurrentCharacter.m_EyesBlinkMin, m_CurrentCharacter.m_EyesBlinkMax);
                m_SegmentMaterial[(int)eAvatarSegments.Eyes].mainTexture = m_CurrentCharacter.m_EyeTexture[0];
                m_RenderAvatar = true;
            }
            else
            {
                m_BlinkTimer = UnityEngine.Random.Range(m_CurrentCharacter.m_EyesOpenMin, m_CurrentCharacter.m_EyesOpenMax);

                // When the eyes reopen with nothing pending, the last applied eye index is queued
                // again so the open-eye texture returns below.
                if (m_EyeIndex < 0)
                {
                    m_EyeIndex = m_OldEyeIndex;
                }
            }
        }


        // While z keeps moving by 0.01 or more per frame only the index is updated; the texture is
        // written on the first frame the scale holds still. For z = 0.5 the index becomes 4.
        if (Mathf.Abs(m_OldFaceBoneScale.z - m_FaceBoneTransform.localScale.z) >= 0.01f)
        {
            m_EyeIndex = Mathf.Clamp(Mathf.RoundToInt(m_FaceBoneTransform.localScale.z * 10) - 1, 0, m_CurrentCharacter.m_EyeTexture.Length - 1);
        }
        else if (m_Blink == false)
        {
            if (m_EyeIndex >= 0)
            {
                m_SegmentMaterial[(int)eAvatarSegments.Eyes].mainTexture = m_CurrentCharacter.m_EyeTexture[m_EyeIndex];
                m_OldEyeIndex = m_EyeIndex;
                m_EyeIndex = -1;
                m_RenderAvatar = true;
            }
        }

        // The mouth follows the same rule on the y axis and is applied whether or not the eyes are
        // blinking.
        if (Mathf.Abs(m_OldFaceBoneScale.y - m_FaceBoneTransform.localScale.y) >= 0.01f)
        {
            m_MouthIndex = Mathf.Clamp(Mathf.RoundToInt(m_FaceBoneTransform.localScale.y * 10) - 1, 0, m_CurrentCharacter.m_MouthTexture.Length - 1);
        }
        else
        {
            if (m_MouthIndex >= 0)
            {
                if (m_MouthIndex < m_CurrentCharacter.m_MouthTexture.Length)
                {
                    m_SegmentMaterial[(int)eAvatarSegments.Mouth].mainTexture = m_CurrentCharacter.m_MouthTexture[m_MouthIndex];

                    // In Mesh mode the head mesh for the previous mouth is hidden and the one for
                    // the new mouth is shown, alongside the texture swap.
                    if (m_CurrentCharacter.m_UpdatedFace == eFaceRenderType.Mesh)
                    {
                        if (m_HeadMeshes != null)
                        {
                            if (m_OldMouthIndex < m_HeadMeshes.Length && m_HeadMeshes[m_OldMouthIndex] != null)
                            {
                                m_HeadMeshes[m_OldMouthIndex].SetActive(false);
                            }
                            if (m_MouthIndex < m_HeadMeshes.Length && m_HeadMeshes[m_MouthIndex] != null)
                            {
                                m_HeadMeshes[m_MouthIndex].SetActive(true);
                            }
                        }
                    }
                }

                m_OldMouthIndex = m_MouthIndex;
                m_MouthIndex = -1;
                m_RenderAvatar = true;
            }
        }
        m_OldFaceBoneScale = m_FaceBoneTransform.localScale;
    }

    /// <summary>
    /// This overload always requests with bForced false.
    /// </summary>
    [Obsolete]
    public bool ChangeItem(string itemCategory, string itemName, bool bRegister = true, System.Action _callback = null)
    {
        return ChangeItem(itemCategory, itemName, false, bRegister, _callback);
    }

    /// <summary>
    /// Checks that the category exists and may fall back to the default item. It then cancels
    /// pending loads on the category's queue and starts an async load of the item's bundle; the
    /// textures and meshes are applied later in _ChangeItemMulti. Returns true when the bundle was
    /// Unloaded before this request, and false when it was not or when the category is unknown.
    /// </summary>
    public bool ChangeItem(string itemCategory, string itemName, bool bForced, bool bRegister = true, System.Action _callback = null)
    {
        var categories = m_CurrentCharacter.m_OutfitCategories;

        bool _foundCategory = false;

        for (int i = 0; i < categories.Length; ++i)
        {
            if (categories[i].m_Category == itemCategory)
            {
                _foundCategory = true;
                break;
            }
        }

        if (!_foundCategory)
        {
            Debug.LogError("No Category Found! : " + itemCategory);
            return false;
        }

        // The bundle name has the form Outfit_<asset>_<category>_<item>, for example
        // Outfit_Miderel_Torso_Default.
        string assetString = string.Format("Outfit_{0}_{1}_{2}", m_CurrentCharacter.m_AssetName, itemCategory, itemName);

        // When neither forced nor registering, an item whose bundle is Unloaded is replaced by the
        // category default, and the default is saved under "<asset name>_<category>".
        if (!bForced && !_CheckItem(assetString) && !bRegister)
        {
            string characterOutfit = string.Format("{0}_{1}", m_CurrentCharacter.m_AssetName, itemCategory);
            User.Instance.SetSetting(characterOutfit, m_CurrentCharacter.GetDefault(itemCategory));
            itemName = m_CurrentCharacter.GetDefault(itemCategory);
        }
        // Built again because itemName may have changed to the default above.
        assetString = string.Format("Outfit_{0}_{1}_{2}", m_CurrentCharacter.m_AssetName, itemCategory, itemName);

        for (int i = 0; i < categories.Length; i++)
        {
            if (categories[i].m_Category == itemCategory)
            {
                // These copies are what the load callback below captures.
                string category = string.Copy(itemCategory);
                System.Action callback = _callback;

                int queue = m_CurrentCharacter.GetCategoryIndex(itemCategory) + 1;

                // A newer request for a category supersedes any still queued for it, so only the
                // latest item is applied.
                AssetBundleManager.Instance.CancelAllInQueue(queue);

                bool bCallbackEarly = AssetBundleManager.Instance.GetLoadedState(assetString) == AssetBundleManager.LoadedState.Unloaded;

                AssetBundleManager.Instance.LoadAllAssetsAsync(assetString, typeof(GameObject), queue, (args) =>
                {
                    if (args.IsLoaded)
                    {
                        if (!args.IsSuccess)
                        {
                            Debug.LogError(args.Error);
                            return;
                        }

                        _ChangeItemMulti(args, category, callback);
                    }
                });

                // Recorded immediately, before the load finishes.
                m_CurrentOutfit[itemCategory] = itemName;

                if (ChangingItemCallback != null)
                {
                    ChangingItemCallback(itemCategory, itemName, queue);
                }

                return bCallbackEarly;
            }
        }

        return false;
    }

    /// <summary>
    /// True unless the bundle for assetString is in the Unloaded state.
    /// </summary>
    protected bool _CheckItem(string assetString)
    {
        if (AssetBundleManager.Instance.GetLoadedState(assetString) == AssetBundleManager.LoadedState.Unloaded)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Load completion handler: applies every prefab listed for the category from the loaded
    /// bundle, then invokes the caller's callback. Any result other than an
    /// AssetBundleLoadAllAssetsOperationFull is ignored. Outside editor simulation, a missing
    /// bundle logs its download error and returns before the callback.
    /// </summary>
    protected void _ChangeItemMulti(AssetBundleLoadedArgs args, string category, System.Action _callback)
    {
        var op = args.operation as AssetBundleLoadAllAssetsOperationFull;
        if (op != null)
        {
            if (args.loadedBundle == null && !AssetBundleManager.Instance.SimulateAssetBundleInEditor)
            {
                string _error = AssetBundleManager.Instance.GetDownloadError(args.bundleName);
                Debug.LogError(_error);
                return;
            }

            var categories = m_CurrentCharacter.m_OutfitCategories;

            for (int j = 0; j < categories.Length; j++)
            {
                if (categories[j].m_Category != category)
                {
                    continue;
                }

                for (int i = 0; i < categories[j].m_Prefabs.Length; i++)
                {
                    _ChangeItem(args, categories[j].m_Prefabs[i], op);
                }

                break;
            }

            // The callback runs even when no category matched.
            if (_callback != null)
            {
                _callback.Invoke();
            }
        }
    }

    /// <summary>
    /// Applies one prefab of a loaded outfit bundle. It finds the prefab's segment slot, destroys
    /// the clothing currently in that slot, loads the prefab's texture and reapplies the textures.
    /// It then instantiates the mesh under the mesh bone and rebinds it to the character rig and
    /// the shared material.
    /// </summary>
    protected void _ChangeItem(AssetBundleLoadedArgs args, string prefab, AssetBundleLoadAllAssetsOperationFull op)
    {
        // Name given to the texture and used as the m_ClothingObject key, for example
        // "Outfit_Torso_<bundle name>".
        string itemName = string.Format("Outfit_{0}_{1}", prefab, args.bundleName);

        int index = -1;

        for (int i = 0; i < m_SegmentMaterial.Length; i++)
        {
            if (m_SegmentMaterial[i].name == m_OutfitPrefix + prefab)
            {
                // Segment material index minus the offset gives the avatar texture slot.
                index = i - kOutfitIndexOffset;
                break;
            }
        }

        if (index == -1)
        {
            Debug.LogError("No Outfit Found! : " + prefab);
            return;
        }

        string currentMaterial = string.Empty;
        if (index < m_AvatarTextures.Length && m_AvatarTextures[index] != null)
        {
            currentMaterial = m_AvatarTextures[index].name;

            // The old object is destroyed before the new texture is found, so a missing texture
            // below leaves the slot without a clothing object.
            if (m_ClothingObject.ContainsKey(currentMaterial))
            {
                Destroy(m_ClothingObject[currentMaterial]);
                m_ClothingObject.Remove(currentMaterial);
            }
        }

        if (currentMaterial != prefab && index < m_AvatarTextures.Length)
        {
            var _tex = AssetBundleManager.Instance.LoadAssetSync(args.bundleName, prefab, typeof(Texture2D)) as Texture2D;

            //As we aren't using bundles run from the hard disk, we need to cache them manually (Load from disk).
            if(_tex == null)
            {
                // For bundle "outfits/torso" and prefab "Torso" this reads
                // "<persistentDataPath>/outfits_torso.Torso.png".
                string _texPath = string.Format("{0}/{1}.{2}.png", Application.persistentDataPath, args.bundleName.Replace('/', '_'), prefab);
                
                if (File.Exists(_texPath))
                {
                    var _data = File.ReadAllBytes(_texPath);
                    // LoadImage replaces the 2x2 size with the decoded image's dimensions.
                    _tex = new Texture2D(2, 2);
                    _tex.LoadImage(_data);
                }
                else if (_tex == null)
                {
                    Debug.LogError(string.Format("[ChangeClothing] MISSING TEXTURE: {0}: {1}: {2}", prefab, args.bundleName, _texPath));
                    return;
                }
            }


            m_AvatarTextures[index] = _tex;
            m_AvatarTextures[index].name = itemName;

            // Re-runs WingSuit in the current mode, so the new texture reaches the segment
            // materials (or waits behind the wingsuit set) and a render is requested.
            WingSuit(m_Wingsuit);

            var assets = op.GetAssets<GameObject>();

            // Picks the first asset whose name contains the prefab name.
            GameObject _prefab = assets.FirstOrDefault(match => match.name.Contains(prefab));



            if (_prefab == null)
            {
                Debug.LogError("[CharacterManager._ChangeItem] GameObject namespace: " + prefab + ", not found at path: " + args.bundleName);
            }
            
            // An empty GameObject is created when the mesh is missing, so the slot still gets a
            // tracked object.
            GameObject go = (_prefab == null) ? new GameObject() : Instantiate(_prefab) as GameObject;
            go.name = prefab;

            if (!m_ClothingObject.ContainsKey(itemName))
            {
                m_ClothingObject.Add(itemName, go);
            }

            Generic.ObjectAttach(go.transform, m_MeshTransform);



            SkinnedMeshRenderer[] meshRenderer = go.GetComponentsInChildren<SkinnedMeshRenderer>(true);

            if (meshRenderer != null)
            {
                for (int j = 0; j < meshRenderer.Length; j++)
                {
                    // Clothing meshes are reskinned onto the character's own bones so they follow
                    // its animation.
                    meshRenderer[j].rootBone = m_RootBoneTransform;
                    meshRenderer[j].bones = m_BoneList;
                    meshRenderer[j].material = m_AvatarMaterial;
                }
            }

            _ChangeItemPostProcess(args, prefab, index, go);
        }

    }

    /// <summary>
    /// Subclass hook called after each clothing object is attached, with its texture slot.
    /// </summary>
    protected virtual void _ChangeItemPostProcess(AssetBundleLoadedArgs args, string prefab, int index, GameObject go)
    {

    }

    /// <summary>
    /// Returns curTexture when assetName ends with its name; otherwise loads assetName from
    /// Resources as a Texture2D, unloading the old texture first when unload is set. With
    /// curTexture named "Wing_A", the name "Textures/Wing_A" reuses it. Returns null when Resources
    /// finds nothing.
    /// </summary>
    public Texture2D LoadTextureResource(string assetName, Texture2D curTexture, bool unload)
    {
        if (curTexture == null || !assetName.EndsWith(curTexture.name))
        {
            if (curTexture != null)
            {
                if (unload)
                {
                    Resources.UnloadAsset(curTexture);
                }
            }

            var _loaded = Resources.Load(assetName, typeof(Texture2D));

            return _loaded as Texture2D;
        }

        return curTexture;
    }

    /// <summary>
    /// Creates a new window render texture, sized by performance level the same way as in Start,
    /// and returns it.
    /// </summary>
    public RenderTexture OpenCharacterRenderWindow(Vector2 size)
    {
        switch (PerformanceDetector.Instance.performanceLevel)
        {
            case PerformanceDetector.PerformanceLevel.HIGH:
                {
                    m_WindowRenderTexture = new RenderTexture(1024, 1024, 16);
                    break;
                }
            case PerformanceDetector.PerformanceLevel.MEDIUM:
                {
                    m_WindowRenderTexture = new RenderTexture(1024, 1024, 16);
                    break;
                }
            case PerformanceDetector.PerformanceLevel.LOW:
                {
                    m_WindowRenderTexture = new RenderTexture(512, 512, 16);
                    break;
                }
            case PerformanceDetector.PerformanceLevel.UNKNOWN:
                {
                    m_WindowRenderTexture = new RenderTexture(1024, 1024, 16); // Unknown, set to highest rendering quality (can always scale back).
                    break;
                }
        }

        m_WindowRenderTexture.Create();

        m_WindowRenderTexture.name = "CharacterWindowRenderTexture";

        return m_WindowRenderTexture;
    }

    /// <summary>
    /// Must follow OpenCharacterRenderWindow, since it releases the texture that call created.
    /// </summary>
    public void CloseCharacterRenderWindow()
    {
        m_WindowRenderTexture.Release();
        m_WindowRenderTexture = null;
    }

    /// <summary>
    /// Looks up the name in the "characters" store front and returns that item's ItemEnabled flag;
    /// false for an empty name, a missing store front or no matching item.
    /// </summary>
    public bool IsCharacterEnabled(string characterEnableName)
    {
        if (!string.IsNullOrEmpty(characterEnableName))
        {
            var _storeFront = StoreManager.instance.GetStoreFront("characters");

            if (_storeFront != null && _storeFront.Items != null)
            {
                for (int j = 0; j < _storeFront.Items.Length; j++)
                {
                    if (string.Equals(_storeFront.Items[j].Name, characterEnableName))
                    {
                        return _storeFront.Items[j].ItemEnabled;
                    }
                }
            }
        }

        return false;
    }

    public bool IsCharacterUnlocked(string characterName)
    {
        return true;
    }

    public StoreItem GetCharacterItem(string characterUnlockName)
    {
        return StoreManager.instance.GetStoreItem("characters", characterUnlockName);
    }

    public void SetBonusCharacterUnlocked()
    {
        User.Instance.Purchase(490);
    }

    /// <summary>
    /// Returns the outfits for which at least tier consecutive outfit power entries are usable by
    /// the character and none disqualifies the outfit. An entry disqualifies its outfit when its
    /// store item is missing or not for this character, or when it has costs and is unpurchased;
    /// items without costs count without purchase. The m_DefaultFilter outfit is never returned.
    /// </summary>
    public string[] FindFullOwnedOutfits(string characterName, int tier = 2, bool prefix = true)
    {
        var _pingMachineUnlocks = new List<string>();

        string lastOutfit = null;
        bool bFirst = false;
        int lastCount = 0;
        for (int i = 0; i < OutfitPowerManager.Instance.m_OutfitPowers.Count; i++)
        {
            var op = OutfitPowerManager.Instance.m_OutfitPowers[i];

            // Names need at least three underscore-separated parts; part 1 groups entries and part
            // 2 names the store front that holds the item.
            var _split = op.m_Name.Split('_');

            string outfit = _split[1];

            string searchName = _split[2];

            // Groups are runs of adjacent entries, so one outfit's entries must be consecutive in
            // m_OutfitPowers. With tier 2, two usable entries for outfit A followed by one for B
            // add A when B starts.
            if (outfit != lastOutfit)
            {
                if (bFirst && lastCount >= tier)
                {
                    _pingMachineUnlocks.Add(lastOutfit);
                }

                lastOutfit = outfit;
                lastCount = 0;
                bFirst = true;
            }

            if (lastOutfit == CharacterManager.Instance.m_DefaultFilter)
            {
                bFirst = false;
                continue;
            }

            var _outfitStoreFront = StoreManager.instance.GetStoreFront(searchName);
            StoreItem _item = null;
            if (_outfitStoreFront != null)
            {
                // The item is matched by the full power name within that store front.
                _item = System.Linq.Enumerable.FirstOrDefault(_outfitStoreFront.Items, match => string.Equals(match.Name, op.m_Name));
            }

            if (_item != null && _item.CheckCharacter(characterName))
            {
                // Disqualifies the whole outfit; with tier 2, a single unowned paid piece rules
                // out the set.
                if (!User.Instance.CheckPurchase(_item.ItemId) && _item.Costs.Length != 0)
                {
                    bFirst = false;
                    continue;
                }

                lastCount++;
            }
            else
            {
                // A missing item, or one not for this character, disqualifies the outfit.
                bFirst = false;
            }
        }

        // The final group has no following entry to close it, so it is checked here.
        if (bFirst && lastCount >= tier)
        {
            _pingMachineUnlocks.Add(lastOutfit);
        }

        return _pingMachineUnlocks.ToArray();
    }

    /// <summary>
    /// Returns the cheapest remaining token unlock for the current character, or null when none
    /// remain.
    /// </summary>
    public StoreItem GetNextTokenUnlock()
    {
        int curTokens;
        User.Instance.GetSetting(string.Format("{0}_Tokens", SingletonMonoBehaviour<CharacterManager>.Instance.CharacterName), out curTokens);
        var _itemArray = GetRemainingTokenUnlocksOrdered();
        if (_itemArray.Length > 0)
        {
            return _itemArray[0];
        }

        return null;
    }

    /// <summary>
    /// Collects every enabled, unpurchased item across all store fronts whose first cost is a
    /// TokenPackage and that applies to the current character, ordered by required tokens
    /// ascending.
    /// </summary>
    protected StoreItem[] GetRemainingTokenUnlocksOrdered()
    {
        var _allItems = StoreManager.instance.StoreFrontCollection.StoreFronts;

        var _tokenItems = _allItems.SelectMany(match => match.Items)
            .Where(match => match.ItemEnabled
            && match.Costs.Length > 0
            && match.Costs[0] is TokenPackage
            && match.CheckCharacter(SingletonMonoBehaviour<CharacterManager>.Instance.CharacterName)
            && !User.Instance.CheckPurchase(match.ItemId));

        var _tokenList = _tokenItems.OrderBy(match => ((TokenPackage)match.Costs[0]).decryptedTokens).ToArray();
        return _tokenList;
    }

    /// <summary>
    /// Grants every remaining token unlock whose requirement is at most the current character's
    /// saved token count ("&lt;name&gt;_Tokens"), and queues a localized toast for each one.
    /// </summary>
    public void CheckForTokenUnlocks()
    {
        int curTokens;
        User.Instance.GetSetting(string.Format("{0}_Tokens", SingletonMonoBehaviour<CharacterManager>.Instance.CharacterName), out curTokens);

        var _tokenList = GetRemainingTokenUnlocksOrdered();

        for (int i = 0; i < _tokenList.Length; ++i)
        {
            int reqTokens = ((TokenPackage)_tokenList[i].Costs[0]).decryptedTokens;

            // Each qualifying unlock in the list is granted, not only the next one.
            if (curTokens >= reqTokens)
            {
                var currentUnlock = _tokenList[i];
                StoreManager.instance.ProcessPurchasedItem(currentUnlock, true);

                string message = string.Format(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Toast_TokenUnlocked), SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(currentUnlock.Name));

                SingletonMonoBehaviour<ToastManager>.Instance.QueueToast(ToastMessageData.CreateStoreItem(message, currentUnlock, null));
            }
        }
    }

    /// <summary>
    /// True when any reward is an ObjectTagRewardPackage tagged "PingMachine".
    /// </summary>
    public bool CheckGift(StoreItem item)
    {
        if (item.Rewards == null || item.Rewards.Length == 0)
        {
            return false;
        }

        for (int i = 0; i < item.Rewards.Length; i++)
        {
            var tagPackage = item.Rewards[i] as ObjectTagRewardPackage;

            if (tagPackage != null && tagPackage.decryptedTag == "PingMachine")
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// The first reward tagged "HiddenItem" decides: the item is hidden while unpurchased and
    /// visible once purchased. Items without that tag are not hidden.
    /// </summary>
    public static bool CheckHidden(StoreItem item)
    {
        if (item.Rewards == null || item.Rewards.Length == 0)
        {
            return false;
        }

        for (int i = 0; i < item.Rewards.Length; i++)
        {
            if (item.Rewards[i] is ObjectTagRewardPackage && ((ObjectTagRewardPackage)item.Rewards[i]).decryptedTag == "HiddenItem")
            {
                if (User.Instance.CheckPurchase(item.ItemId))
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Plays one footstep per touchdown: a foot counts as down while its height above m_Floor is
    /// below the character's threshold, and the sound plays only on the frame it goes from up to
    /// down. With a threshold of 0.05, a foot at 0.03 plays once and then stays silent until it
    /// rises to 0.05 or more.
    /// </summary>
    protected void DoFootsteps()
    {
        if (m_CurrentCharacter != null)
        {
            if (m_LeftFootBoneTransform != null && m_RightFootBoneTransform != null)
            {
                var _leftPos = m_LeftFootBoneTransform.position;

                if (_leftPos.y - m_Floor.position.y < m_CurrentCharacter.m_FoostepThreshold)
                {
                    if (m_LeftFootDown == false)
                    {
                        m_LeftFootDown = true;

                        m_CurrentCharacter.m_FootSound.PlayClip();
                    }
                }
                else
                {
                    m_LeftFootDown = false;
                }

                var _rightPos = m_RightFootBoneTransform.position;

                if (_rightPos.y - m_Floor.position.y < m_CurrentCharacter.m_FoostepThreshold)
                {
                    if (m_RightFootDown == false)
                    {
                        m_RightFootDown = true;

                        m_CurrentCharacter.m_FootSound.PlayClip();
                    }
                }
                else
                {
                    m_RightFootDown = false;
                }
            }
        }
    }

    //Characterw Items CHecking

    protected bool CheckCharacterClothing()
    {
        // Rewrites saved outfit settings that can no longer be used. For each category with a
        // saved item under "<name>_<category>", unless its store item's MetaTag contains "Local",
        // the item is replaced when its bundle is Unloaded or when it is neither owned nor free.
        // Returns true when any setting was rewritten.
        bool _reset = true;

        if (m_CurrentOutfit == null || m_CurrentCharacter == null)
        {
            return false;
        }

        StoreItem item;
        bool bReset = false;

        for (int i = 0; i < m_CurrentCharacter.m_OutfitCategories.Length; i++)
        {
            string categoryName = m_CurrentCharacter.m_OutfitCategories[i].m_Category;
            string itemName = string.Empty;

            string characterOutfit = string.Format("{0}_{1}", m_CurrentCharacter.m_Name, categoryName);

            if (User.Instance.GetSetting(characterOutfit, out itemName))
            {
                item = StoreManager.instance.GetStoreItem(categoryName, itemName);
                string assetString = string.Format("Outfit_{0}_{1}_{2}", m_CurrentCharacter.m_AssetName, categoryName, itemName);
                var _assetState = AssetBundleManager.Instance.GetLoadedState(assetString);

                if (item == null || string.IsNullOrEmpty(item.MetaTag) || item.MetaTag.Contains("Local") == false)
                {

                    // _reset is true, so this is true exactly when the user owns the item.
                    bool _isFree = item != null && User.Instance.CheckPurchase(item.ItemId) == _reset;
                    // Free means enabled, without costs and not hidden.
                    bool bFree = item != null && item.ItemEnabled && item.Costs.Length == 0 && !CheckHidden(item);

                    if (_assetState == AssetBundleManager.LoadedState.Unloaded || (bFree == false && _isFree == false))
                    {
                        // Decorations reset to m_DefaultFilter instead of the category default.
                        if (categoryName == "Decorations")
                        {
                            itemName = m_DefaultFilter;
                        }
                        else
                        {
                            itemName = m_CurrentCharacter.GetDefault(categoryName);
                        }

                        characterOutfit = string.Format("{0}_{1}", m_CurrentCharacter.m_Name, categoryName);
                        User.Instance.SetSetting(characterOutfit, itemName);
                        bReset = true;
                    }
                }
            }
        }

        return bReset;
    }

    public void CharacterAdditiveColour(Color color)
    {
        // Sets the "_Color2" shader property on the shared avatar material, which tints every
        // clothing mesh at once.
        m_AvatarMaterial.SetColor("_Color2", color);
    }

    /// <summary>
    /// Per-character configuration set in the inspector: rig and animation prefabs, outfit
    /// categories, face textures and timings, footstep settings and window placement.
    /// </summary>
    [System.Serializable]
    public class CharacterData
    {
        public GameObject m_CharacterBase;
        public GameObject m_AnimationManager;
        public OutfitCategory[] m_OutfitCategories;

        /// <summary>
        /// Eye texture 0 is the closed-eye frame shown during blinks.
        /// </summary>
        public Texture2D[] m_EyeTexture;
        public Texture2D[] m_MouthTexture;
        public string[] m_EyeTextureNames;
        public string[] m_MouthTextureNames;
        public string[] m_DefaultWingsuit;

        public List<List<string>> m_Items;
        public eFaceRenderType m_UpdatedFace;
        public GameObject m_UVRefrence;

        /// <summary>
        /// Ranges in seconds for the closed and open phases of the blink cycle.
        /// </summary>
        public float m_EyesBlinkMin;
        public float m_EyesBlinkMax;
        public float m_EyesOpenMin;
        public float m_EyesOpenMax;

        /// <summary>
        /// Greatest height above the floor at which a foot still counts as down.
        /// </summary>
        public float m_FoostepThreshold;
        public AudioPoolRandomClip m_FootSound;

        public GameObject m_HatRender;

        public int m_MaxTokens;

        public string m_Name = string.Empty;
        public string m_AssetName = string.Empty;

        public Transform m_CharacterWindowPosition; //This is the position the avatar needs to be to show up in Character Windows

        //  - Loading - Selecting
        public string GetDefault(string category)
        {
            // Returns the category's default item, or "Default" with a logged error for an unknown
            // category.
            for (int j = 0; j < m_OutfitCategories.Length; j++)
            {
                if (m_OutfitCategories[j].m_Category == category)
                {
                    return m_OutfitCategories[j].m_Default;
                }
            }
            Debug.LogError("Category Under Item Not Found! : " + category);
            return "Default";
        }

        public int GetCategoryIndex(string category)
        {
            // Returns the index within m_OutfitCategories, or -1; ChangeItem adds one to get the
            // load queue.
            for (int i = 0; i < m_OutfitCategories.Length; ++i)
            {
                if (m_OutfitCategories[i].m_Category == category)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// One outfit category: its name, its default item, and the prefab names applied when an
        /// item of the category loads.
        /// </summary>
        [System.Serializable]
        public struct OutfitCategory
        {
            public string m_Category;
            public string m_Default;
            public string[] m_Prefabs;
        }
    }

    /// <summary>
    /// Inspector-set framing for the character window, exposed through getters only.
    /// </summary>
    [System.Serializable]
    public class WindowDisplayData
    {
        [SerializeField]
        protected Vector2 m_FocalPoint;
        [SerializeField]
        protected float m_Scale;
        [SerializeField]
        protected float m_Rotation;

        public Vector2 FocalPoint
        {
            get { return m_FocalPoint; }
        }

        public float Scale
        {
            get { return m_Scale; }
        }

        public float Rotation
        {
            get { return m_Rotation; }
        }
    }

    /// <summary>
    /// Indexes m_SegmentMaterial; values from FaceSkin on also map to avatar texture slots by
    /// subtracting kOutfitIndexOffset, so Torso 6 is slot 3.
    /// </summary>
    public enum eAvatarSegments
    {
        FullVU = 0, // the full character texture
        Eyes = 1,
        Mouth = 2,
        FaceSkin = 3,
        Feet = 4,
        Legs = 5,
        Torso = 6,
        Headgear = 7,
        Accessory = 8,
        Hands = 9,
    }

    /// <summary>
    /// None skips the face bone lookup and face animation; Mesh also swaps head meshes per mouth.
    /// </summary>
    public enum eFaceRenderType
    {
        None,
        Texture,
        Mesh,
    }

    //Displaying the camera


    public void DisplayCharacterWindow(WindowDisplayData displayData)
    {
        DisplayCharacterWindow(displayData.FocalPoint, displayData.Scale, displayData.Rotation);
    }

    /// <summary>
    /// Saves the character's transform, moves it into window position, resets the shadow and marks
    /// the window active; StopDisplayCharacterWindow undoes the move, so the two calls must be
    /// paired.
    /// </summary>
    public void DisplayCharacterWindow(Vector2 focalPoint, float scale, float rotation)
    {
        m_OldCharacterPos = PlayerController.Instance.m_MiderelTransform.position;
        m_OldCharacterRot = PlayerController.Instance.m_MiderelTransform.rotation;

        DisplayCharacterPosition(focalPoint, scale, rotation);

        ResetShadow();

        m_CharacterWindowActive = true;
    }

    public void StopDisplayCharacterWindow()
    {
        PlayerController.Instance.m_MiderelTransform.position = m_OldCharacterPos;
        PlayerController.Instance.m_MiderelTransform.rotation = m_OldCharacterRot;

        ResetShadow();

        m_CharacterWindowActive = false;
    }

    public void DisplayCharacterPosition(WindowDisplayData displayData)
    {
        DisplayCharacterPosition(displayData.FocalPoint, displayData.Scale, displayData.Rotation);
    }

    /// <summary>
    /// Places the character at the current character's window position, pushed along z by scale,
    /// and turns it by rotation degrees about y. With scale 2 the character sits 2 units further
    /// along z.
    /// </summary>
    public void DisplayCharacterPosition(Vector2 focalPoint, float scale, float rotation)
    {
        PlayerController.Instance.m_MiderelTransform.position = new Vector3(m_CurrentCharacter.m_CharacterWindowPosition.position.x, m_CurrentCharacter.m_CharacterWindowPosition.position.y, m_CurrentCharacter.m_CharacterWindowPosition.position.z + scale);
        PlayerController.Instance.m_MiderelTransform.rotation = Quaternion.Euler(0f, rotation, 0f);
    }

    public bool IsValidCharacter(string characterName)
    {
        if (!string.IsNullOrEmpty(characterName) && m_CharacterList != null)
        {
            for (int i = 0; i < m_CharacterList.Length; ++i)
            {
                if (string.Equals(m_CharacterList[i].m_Name, characterName))
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Asset names of all characters in list order, not their display names.
    /// </summary>
    public string[] Characters
    {
        get
        {
            return m_CharacterList.Select(match => match.m_AssetName).ToArray();
        }
    }
}
