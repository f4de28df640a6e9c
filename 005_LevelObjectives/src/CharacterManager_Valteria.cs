/*
 * Extends the shared character manager with item-specific setup that runs after an asset bundle
 * loads. A Boardslide item gets a new skateboard material and builds an idle board and a
 * destructable board under the player's skateboard roots. A Climber item loads face textures,
 * collects mouth meshes and applies the skin tint. Static board meshes are rebuilt as single-bone
 * skinned meshes so they follow the board bone. The skate material picked here is what SetTints
 * later recolours, and the game state decides footstep sounds and forced face animation.
 */
using BrivaRo.LorraNor;
using UnityEngine;

public class CharacterManager_Valteria : CharacterManager
{
    private GameObject m_SkateParentDestructable;

    private GameObject m_SkateParentIdle;

    private GameObject m_SkateParentIdleAttachment;

    private Material m_MatSkate;

    public AnchorMgr m_AnchorMgr;

    /// <summary>
    /// Reuses the base CharacterManager singleton and casts it, so this throws an
    /// InvalidCastException if the registered manager is a different subclass.
    /// </summary>
    public static CharacterManager_Valteria Instance
    {
        get
        {
            return (CharacterManager_Valteria)SingletonMonoBehaviour<CharacterManager>.Instance;
        }
    }

    public override void Awake()
    {
        base.Awake();
        // The anchor manager must sit on the same GameObject, because CreateCharacterPostProcess
        // relies on it; a missing one is only reported by this log.
        m_AnchorMgr = GetComponent<AnchorMgr>();

        if (m_AnchorMgr == null)
        {
            Debug.LogError("PlayerController_Boardslide::Awake> No AnchorMgr found on PlayerController GameObject");
        }
    }

    protected override void CreateCharacterPostProcess(GameObject bundle)
    {
        base.CreateCharacterPostProcess(bundle);

        // Runs after the base setup so the anchors are built against the freshly loaded character
        // root.
        m_AnchorMgr.InitialiseAnchorsForRoot(bundle.transform);
    }

    protected override void _ChangeItemPostProcess(AssetBundleLoadedArgs args, string name, int index, GameObject loaded)
    {
        // Dispatches on item name: "Climber" and "Boardslide" get their own setup, and a null or
        // any other name is ignored.
        if (name != null)
        {
            if (!(name == "Climber"))
            {
                if (name == "Boardslide")
                {
                    BoardslideItemPostProcess(args, name, index, loaded);
                }
            }
            else
            {
                ClimberItemPostProcess(args, name, index, loaded);
            }
        }
    }

    private void BoardslideItemPostProcess(AssetBundleLoadedArgs args, string name, int index, GameObject loaded)
    {
        // Clears the boards built by a previous Boardslide load; the idle and destructable boards
        // are removed together, keyed on the destructable one existing.
        if (m_SkateParentDestructable != null)
        {
            Object.Destroy(m_SkateParentDestructable);
            m_SkateParentDestructable = null;
            Object.Destroy(m_SkateParentIdle);
            m_SkateParentIdle = null;
            if (m_SkateParentIdleAttachment != null)
            {
                Object.Destroy(m_SkateParentIdleAttachment);
                m_SkateParentIdleAttachment = null;
            }
        }
        // Segment material slot index + 3 is paired with avatar texture slot index, e.g. index 1
        // uses material 4 and texture 1. This must come before BoardslidePostProcess, which
        // assigns m_MatSkate to the skinned board.
        m_MatSkate = m_SegmentMaterial[index + 3];
        m_MatSkate.mainTexture = m_AvatarTextures[index];
        // The destructable variant is a separate prefab in the same bundle, named after the item,
        // e.g. "Boardslide_Destructable", and is loaded synchronously.
        GameObject destructablePrefab = (GameObject)SingletonMonoBehaviour<AssetBundleManager>.Instance.LoadAssetSync(args.bundleName, name + "_Destructable", typeof(GameObject));
        m_SkateParentDestructable = Object.Instantiate(destructablePrefab);
        Generic.ObjectAttach(m_SkateParentDestructable.transform, SingletonMonoBehaviour<PlayerController>.Instance.SkateboardRootTransform);
        // A destructable board with child pieces keeps them as plain meshes using the skate
        // material; one without children is itself converted to a skinned mesh.
        if (m_SkateParentDestructable.transform.childCount > 0)
        {
            for (int i = 0; i < m_SkateParentDestructable.transform.childCount; i++)
            {
                MeshRenderer childRenderer = m_SkateParentDestructable.transform.GetChild(i).GetComponent<MeshRenderer>();
                childRenderer.receiveShadows = false;
                childRenderer.material = m_MatSkate;
            }
        }
        else
        {
            BoardslidePostProcess(m_SkateParentDestructable, SingletonMonoBehaviour<PlayerController>.Instance.SkateboardRootTransform);
        }
        // The loaded asset itself becomes the idle board, attached to the SkateboardRoot object
        // rather than to the destructable board's root transform.
        m_SkateParentIdle = loaded;
        Generic.ObjectAttach(m_SkateParentIdle.transform, SingletonMonoBehaviour<PlayerController>.Instance.SkateboardRoot.transform);
        BoardslidePostProcess(m_SkateParentIdle, SingletonMonoBehaviour<PlayerController>.Instance.SkateboardRoot.transform);
    }

    /// <summary>
    /// Rebuilds a static mesh as a skinned mesh tied wholly to one bone, with an identity bind pose
    /// and weight 1 on bone 0 for each vertex, so the board moves rigidly with boardBone. Does
    /// nothing if the MeshFilter or the MeshRenderer is missing.
    /// </summary>
    private void BoardslidePostProcess(GameObject skate, Transform boardBone)
    {
        MeshFilter meshFilter = skate.GetComponent<MeshFilter>();
        MeshRenderer meshRenderer = skate.GetComponent<MeshRenderer>();
        if (meshFilter != null && meshRenderer != null)
        {
            Mesh sharedMesh = meshFilter.sharedMesh;
            Material material = meshRenderer.material;
            Mesh skinnedMesh = new Mesh();
            skinnedMesh.vertices = sharedMesh.vertices;
            skinnedMesh.uv = sharedMesh.uv;
            skinnedMesh.colors = sharedMesh.colors;
            skinnedMesh.bindposes = new Matrix4x4[1] { Matrix4x4.identity };
            BoneWeight[] boneWeights = new BoneWeight[sharedMesh.vertexCount];
            for (int i = 0; i < boneWeights.Length; i++)
            {
                boneWeights[i].boneIndex0 = 0;
                boneWeights[i].weight0 = 1f;
            }
            skinnedMesh.boneWeights = boneWeights;
            // Triangles are assigned after vertices, since Unity checks triangle indices against
            // the current vertex count.
            skinnedMesh.triangles = sharedMesh.triangles;
            Object.Destroy(meshFilter);
            Object.Destroy(meshRenderer);
            SkinnedMeshRenderer skinnedMeshRenderer = skate.AddComponent<SkinnedMeshRenderer>();
            skinnedMeshRenderer.sharedMesh = skinnedMesh;
            skinnedMeshRenderer.receiveShadows = false;
            // Recomputes bounds every frame so culling follows the moving bone.
            skinnedMeshRenderer.updateWhenOffscreen = true;
            skinnedMeshRenderer.rootBone = m_RootBoneTransform;
            skinnedMeshRenderer.material = m_MatSkate;
            skinnedMeshRenderer.bones = new Transform[1] { boardBone };
        }
    }

    /// <summary>
    /// Resizes the eye and mouth texture arrays to match their name lists and fills each slot from
    /// the bundle or its disk fallback.
    /// </summary>
    private void ClimberItemPostProcess(AssetBundleLoadedArgs args, string name, int index, GameObject loaded)
    {
        m_CurrentCharacter.m_EyeTexture = new Texture2D[m_CurrentCharacter.m_EyeTextureNames.Length];
        for (int i = 0; i < m_CurrentCharacter.m_EyeTextureNames.Length; i++)
        {
            m_CurrentCharacter.m_EyeTexture[i] = LoadTextureFromBundle(args.bundleName, m_CurrentCharacter.m_EyeTextureNames[i]);
        }
        m_CurrentCharacter.m_MouthTexture = new Texture2D[m_CurrentCharacter.m_MouthTextureNames.Length];
        for (int j = 0; j < m_CurrentCharacter.m_MouthTextureNames.Length; j++)
        {
            m_CurrentCharacter.m_MouthTexture[j] = LoadTextureFromBundle(args.bundleName, m_CurrentCharacter.m_MouthTextureNames[j]);
        }
        // With mesh-based faces, mouth texture k pairs with child "Model_{k+1}" under Mouth, e.g.
        // three textures look up Model_1 to Model_3; a missing model leaves a null slot.
        if (m_CurrentCharacter.m_UpdatedFace == CharacterManager.eFaceRenderType.Mesh)
        {
            Transform mouthRoot = m_MeshTransform.Find("Mouth");
            if (mouthRoot != null)
            {
                m_HeadMeshes = new GameObject[m_CurrentCharacter.m_MouthTexture.Length];
                for (int k = 0; k < m_CurrentCharacter.m_MouthTexture.Length; k++)
                {
                    Transform mouthModel = mouthRoot.Find(string.Format("Model_{0}", (k + 1).ToString()));
                    if (mouthModel != null)
                    {
                        m_HeadMeshes[k] = mouthModel.gameObject;
                    }
                }
            }
        }
        CharacterSkinTint skinTint = loaded.GetComponent<CharacterSkinTint>();
        // Segment material 0 is left alone; the rest take the skin and shade colours from
        // CharacterSkinTint, or white when the loaded object has none.
        for (int l = 1; l < m_SegmentMaterial.Length; l++)
        {
            m_SegmentMaterial[l].color = ((!(skinTint == null)) ? skinTint.m_Colour : Color.white);
            m_SegmentMaterial[l].SetColor("_ShadeColor", (!(skinTint == null)) ? skinTint.m_ShadeColour : Color.white);
        }
        // Reapplies the face now that its textures have been replaced.
        ResetFace();
    }

    /// <summary>
    /// Loads a texture from the bundle, falling back to a PNG in persistentDataPath named from the
    /// bundle (slashes as underscores) and the texture: bundle "chars/climber" with texture "eye"
    /// gives "chars_climber_eye.png". Returns null if neither source yields one.
    /// </summary>
    private Texture2D LoadTextureFromBundle(string bundleName, string textureName)
    {
        Texture2D texture = (Texture2D)SingletonMonoBehaviour<AssetBundleManager>.Instance.LoadAssetSync(bundleName, textureName, typeof(Texture2D));
        if (texture == null)
        {
            string path = string.Format("{0}/{1}_{2}.png", Application.persistentDataPath, bundleName.Replace('/', '_'), textureName);
            if (System.IO.File.Exists(path))
            {
                byte[] data = System.IO.File.ReadAllBytes(path);
                // The 2x2 size is a placeholder; LoadImage resizes the texture to the image.
                texture = new Texture2D(2, 2);
                texture.LoadImage(data);
            }
        }
        return texture;
    }

    protected override bool ShouldDoFootstepSFX()
    {
        // Footsteps play only while the level is being played.
        return SingletonMonoBehaviour<GameController>.Instance.IsGameStateActive<GameStates.PlayLevelState>();
    }

    protected override bool ShouldForceFaceAnimation()
    {
        // Face animation is forced whenever the game is not in the play-level state.
        return !SingletonMonoBehaviour<GameController>.Instance.IsGameStateActive<GameStates.PlayLevelState>();
    }

    public void SetTints(Color avatarTint, Color skateTint)
    {
        // m_MatSkate is set only by a Boardslide load, so before one the skate tint is skipped
        // with a warning.
        m_AvatarMaterial.color = avatarTint;
        if ((bool)m_MatSkate)
        {
            m_MatSkate.color = skateTint;
        }
        else
        {
            MoonBugHelper.LogWarning("CharacterManager_Valteria SetTints: Material for Skate is null. Was a neon skate selected from the Style Shop?", null, false);
        }
    }
}
