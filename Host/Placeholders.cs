using UnityEngine;

namespace Host
{
    /// <summary>
    /// Blank stand-ins for the art that is not in the repository (clips, meshes, prefabs),
    /// registered under the resource paths the data names.
    /// </summary>
    public static class Placeholders
    {
        public static void Register()
        {
            // Lengths are in seconds and decide each clip's sample count.
            Clip("Audio/Clips/Jump", 0.4f);
            Clip("Audio/Clips/Land", 0.3f);
            Clip("Audio/Clips/Click", 0.1f);
            Clip("Audio/Clips/Whoosh", 0.8f);
            Clip("Audio/Clips/Coin1", 0.2f);
            Clip("Audio/Clips/Coin2", 0.25f);
            Clip("Audio/Clips/Upgrade", 0.5f);
            Clip("Audio/Clips/LevelUp", 1f);

            Mesh("AssetBundles/Characters/Separated/BoardMesh");
            Mesh("AssetBundles/Characters/Separated/SkaterMesh");
            AnimationClip clip = new AnimationClip();
            clip.name = "Skater_Idle";
            // The clip's name is set to the last path segment, the same as the clips, meshes and
            // prefabs here.
            Resources.Register("AssetBundles/Characters/Separated/Skater_Idle", clip);

            GameObject board = Prefab("Characters/Board");
            board.AddComponent<MeshFilter>();
            board.AddComponent<MeshRenderer>();
            GameObject skater = Prefab("Characters/Skater");
            GameObject body = new GameObject("Body", typeof(MeshFilter), typeof(MeshRenderer));
            // worldPositionStays false keeps the body at its local origin under the skater.
            body.transform.SetParent(skater.transform, false);
            skater.AddComponent<Animation>();
            Prefab("Player/Effects/FX_Perk").AddComponent<ParticleSystem>();
        }

        private static void Clip(string path, float seconds)
        {
            // Mono at 44100 Hz. 0.4 s gives (int)(0.4 * 44100) = 17640 samples. The clip name is
            // the last path segment, "Jump".
            Resources.Register(path, AudioClip.Create(path.Substring(path.LastIndexOf('/') + 1), (int)(seconds * 44100), 1, 44100, false));
        }

        private static void Mesh(string path)
        {
            Mesh mesh = new Mesh();
            mesh.name = path.Substring(path.LastIndexOf('/') + 1);
            Resources.Register(path, mesh);
        }

        private static GameObject Prefab(string path)
        {
            // Named after the last path segment: "Player/Effects/FX_Perk" gives "FX_Perk".
            GameObject go = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
            // Marked as a prefab before it is registered, so loading the path gives back a marked
            // object.
            Engine.MarkPrefab(go);
            Resources.Register(path, go);
            return go;
        }
    }
}
