// Stand-in for the engine's AssetBundle: nothing is downloaded; the bundle named N is the Resources folder "AssetBundles/N".
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        static readonly List<AssetBundle> s_Loaded = new List<AssetBundle>();

        static AssetBundle()
        {
            Engine.OnReset += s_Loaded.Clear;
        }

        AssetBundle()
        {
        }

        string Folder
        {
            get { return "AssetBundles/" + name; }
        }

        public static AssetBundle LoadFromFile(string path)
        {
            return LoadFromFile(path, 0u);
        }

        public static AssetBundle LoadFromFile(string path, uint crc)
        {
            // The crc is never checked here; Unity fails the load when a nonzero crc doesn't match
            // the bundle.
            string bundleName = path.Replace('\\', '/').TrimEnd('/');
            bundleName = bundleName.Substring(bundleName.LastIndexOf('/') + 1);
            foreach (AssetBundle loaded in s_Loaded)
            {
                if (string.Equals(loaded.name, bundleName, StringComparison.OrdinalIgnoreCase))
                {
                    Debug.LogError("The AssetBundle '" + path + "' can't be loaded because another AssetBundle with the same files is already loaded.");
                    return null;
                }
            }
            if (Resources.Paths("AssetBundles/" + bundleName).Count == 0)
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            AssetBundle bundle = new AssetBundle();
            bundle.name = bundleName;
            s_Loaded.Add(bundle);
            return bundle;
        }

        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            AssetBundleCreateRequest request = new AssetBundleCreateRequest(path);
            LoadQueue.Add(request.Finish);
            return request;
        }

        public static AssetBundleCreateRequest LoadFromFileAsync(string path, uint crc)
        {
            return LoadFromFileAsync(path);
        }

        public static IEnumerable<AssetBundle> GetAllLoadedAssetBundles()
        {
            return s_Loaded.ToArray();
        }

        /// <summary>An asset is named by its file name, with or without extension, or by its path inside the bundle.</summary>
        static bool IsNamed(string path, string assetName)
        {
            string asked = assetName.Replace('\\', '/');
            asked = asked.Substring(asked.LastIndexOf('/') + 1);
            string own = path.Substring(path.LastIndexOf('/') + 1);
            int dot = asked.LastIndexOf('.');
            return string.Equals(own, asked, StringComparison.OrdinalIgnoreCase)
                || (dot > 0 && string.Equals(own, asked.Substring(0, dot), StringComparison.OrdinalIgnoreCase));
        }

        public bool Contains(string name)
        {
            foreach (string path in Resources.Paths(Folder))
            {
                if (IsNamed(path, name))
                {
                    return true;
                }
            }
            return false;
        }

        public string[] GetAllAssetNames()
        {
            List<string> names = new List<string>();
            foreach (string path in Resources.Paths(Folder))
            {
                names.Add(path.Substring(Folder.Length + 1).ToLowerInvariant());
            }
            return names.ToArray();
        }

        public Object LoadAsset(string name)
        {
            return LoadAsset(name, typeof(Object));
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            return (T)LoadAsset(name, typeof(T));
        }

        public Object LoadAsset(string name, Type type)
        {
            foreach (string path in Resources.Paths(Folder))
            {
                if (IsNamed(path, name))
                {
                    Object asset = Resources.Load(path, type);
                    if (asset != null)
                    {
                        return asset;
                    }
                }
            }
            return null;
        }

        public AssetBundleRequest LoadAssetAsync(string name)
        {
            return LoadAssetAsync(name, typeof(Object));
        }

        public AssetBundleRequest LoadAssetAsync<T>(string name)
        {
            return LoadAssetAsync(name, typeof(T));
        }

        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            AssetBundleRequest request = new AssetBundleRequest(() =>
            {
                Object asset = LoadAsset(name, type);
                return asset != null ? new Object[] { asset } : new Object[0];
            });
            LoadQueue.Add(request.Finish);
            return request;
        }

        public Object[] LoadAllAssets()
        {
            return LoadAllAssets(typeof(Object));
        }

        public T[] LoadAllAssets<T>() where T : Object
        {
            return Resources.LoadAll<T>(Folder);
        }

        public Object[] LoadAllAssets(Type type)
        {
            return Resources.LoadAll(Folder, type);
        }

        public AssetBundleRequest LoadAllAssetsAsync()
        {
            return LoadAllAssetsAsync(typeof(Object));
        }

        public AssetBundleRequest LoadAllAssetsAsync<T>()
        {
            return LoadAllAssetsAsync(typeof(T));
        }

        public AssetBundleRequest LoadAllAssetsAsync(Type type)
        {
            AssetBundleRequest request = new AssetBundleRequest(() => LoadAllAssets(type));
            LoadQueue.Add(request.Finish);
            return request;
        }

        /// <summary>Closes the bundle; the assets loaded from it stay, being the Resources assets.</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            // unloadAllLoadedObjects is ignored; with true, Unity also destroys the assets loaded
            // from the bundle.
            s_Loaded.Remove(this);
            DestroyImmediate(this);
        }
    }
}
