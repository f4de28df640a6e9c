// Stand-in for the engine's Resources: assets the host registers under a path, and the files of the data folder (text as TextAsset, JSON with "$type" as a ScriptableObject).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly string[] s_TextExtensions = { ".txt", ".bytes", ".csv", ".xml", ".html", ".htm", ".yaml", ".fnt" };
        static readonly Dictionary<string, Object> s_Registered = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();
        static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();

        static Resources()
        {
            DataFolder = Environment.GetEnvironmentVariable("UNITY_RESOURCES");
            Engine.OnReset += Clear;
        }

        /// <summary>The folder whose files load by their path without extension; UNITY_RESOURCES when unset.</summary>
        public static string DataFolder { get; set; }

        /// <summary>Serves an asset under a path ('/' separated, no extension); a later one replaces an earlier one, null removes it.</summary>
        public static void Register(string path, Object asset)
        {
            string key = Clean(path);
            if (ReferenceEquals(asset, null))
            {
                s_Registered.Remove(key);
                return;
            }
            if (string.IsNullOrEmpty(asset.name))
            {
                asset.name = key.Substring(key.LastIndexOf('/') + 1);
            }
            if (asset is GameObject)
            {
                Engine.MarkPrefab((GameObject)asset);
            }
            s_Registered[key] = asset;
        }

        static void Clear()
        {
            s_Registered.Clear();
            s_Cache.Clear();
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null)
            {
                return null;
            }
            Type type = systemTypeInstance ?? typeof(Object);
            string key = Clean(path);
            Object asset;
            if (s_Registered.TryGetValue(key, out asset) && asset != null)
            {
                Object match = Match(asset, type);
                if (match != null)
                {
                    return match;
                }
            }
            foreach (string file in FilesAt(key))
            {
                Object match = Match(LoadFile(file, type == typeof(TextAsset)), type);
                if (match != null)
                {
                    return match;
                }
            }
            return null;
        }

        public static Object[] LoadAll(string path)
        {
            return LoadAll(path, typeof(Object));
        }

        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            List<Object> list = new List<Object>();
            foreach (string key in Paths(path))
            {
                Object asset = Load(key, systemTypeInstance);
                if (asset != null)
                {
                    list.Add(asset);
                }
            }
            return list.ToArray();
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            Object[] all = LoadAll(path, typeof(T));
            T[] result = new T[all.Length];
            Array.Copy(all, result, all.Length);
            return result;
        }

        public static ResourceRequest LoadAsync(string path)
        {
            return LoadAsync(path, typeof(Object));
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            return LoadAsync(path, typeof(T));
        }

        public static ResourceRequest LoadAsync(string path, Type type)
        {
            ResourceRequest request = new ResourceRequest(path, type);
            LoadQueue.Add(request.Finish);
            return request;
        }

        /// <summary>
        /// Unity frees the asset's memory here; this stub does nothing, so a loaded asset stays in
        /// the cache.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload)
        {
        }

        /// <summary>
        /// Unity frees assets nothing refers to; this stub frees nothing and only completes the
        /// operation the frame after.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation op = new AsyncOperation();
            LoadQueue.Add(op.Complete);
            return op;
        }

        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            Object[] found = Object.FindObjectsOfTypeAll(type);
            if (!typeof(Object).IsAssignableFrom(type))
            {
                return found;
            }
            // As in the engine, the array is of the type asked for, so `as T[]` works.
            Object[] typed = (Object[])Array.CreateInstance(type, found.Length);
            Array.Copy(found, typed, found.Length);
            return typed;
        }

        /// <summary>The paths of the assets at or under a path, registered ones and files, sorted.</summary>
        internal static List<string> Paths(string path)
        {
            string key = Clean(path ?? "");
            string prefix = key.Length == 0 ? "" : key + "/";
            SortedSet<string> paths = new SortedSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (KeyValuePair<string, Object> pair in s_Registered)
            {
                if (pair.Value != null && (key.Length == 0 || string.Equals(pair.Key, key, StringComparison.OrdinalIgnoreCase) || pair.Key.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)))
                {
                    paths.Add(pair.Key);
                }
            }
            if (key.Length > 0 && FilesAt(key).Count > 0)
            {
                paths.Add(key);
            }
            string dir = ResolveDir(key);
            if (dir != null)
            {
                foreach (string file in Directory.EnumerateFiles(dir, "*", SearchOption.AllDirectories))
                {
                    if (IsAssetFile(file))
                    {
                        string rel = Path.GetRelativePath(dir, file).Replace('\\', '/');
                        paths.Add(prefix + rel.Substring(0, rel.Length - Path.GetExtension(rel).Length));
                    }
                }
            }
            return new List<string>(paths);
        }

        static Object Match(Object asset, Type type)
        {
            if (asset == null)
            {
                return null;
            }
            if (type.IsInstanceOfType(asset))
            {
                return asset;
            }
            GameObject go = asset as GameObject;
            if (go != null && (typeof(Component).IsAssignableFrom(type) || type.IsInterface))
            {
                return go.GetComponent(type);
            }
            return null;
        }

        static string Clean(string path)
        {
            return path.Replace('\\', '/').Trim().Trim('/');
        }

        // ---- the data folder ----

        static bool IsAssetFile(string file)
        {
            string ext = Path.GetExtension(file).ToLowerInvariant();
            return ext == ".json" || Array.IndexOf(s_TextExtensions, ext) >= 0;
        }

        /// <summary>The folder of the data folder at a path, its names matched without regard to case as the engine does.</summary>
        static string ResolveDir(string relDir)
        {
            string dir = DataFolder;
            if (string.IsNullOrEmpty(dir) || !Directory.Exists(dir))
            {
                return null;
            }
            if (relDir.Length == 0)
            {
                return dir;
            }
            foreach (string part in relDir.Split('/'))
            {
                string next = Path.Combine(dir, part);
                if (!Directory.Exists(next))
                {
                    next = null;
                    foreach (string d in Directory.GetDirectories(dir))
                    {
                        if (string.Equals(Path.GetFileName(d), part, StringComparison.OrdinalIgnoreCase))
                        {
                            next = d;
                            break;
                        }
                    }
                    if (next == null)
                    {
                        return null;
                    }
                }
                dir = next;
            }
            return dir;
        }

        static List<string> FilesAt(string key)
        {
            List<string> files = new List<string>();
            int slash = key.LastIndexOf('/');
            string dir = ResolveDir(slash < 0 ? "" : key.Substring(0, slash));
            if (dir == null || key.Length == 0)
            {
                return files;
            }
            string name = key.Substring(slash + 1);
            foreach (string file in Directory.GetFiles(dir))
            {
                if (IsAssetFile(file) && string.Equals(Path.GetFileNameWithoutExtension(file), name, StringComparison.OrdinalIgnoreCase))
                {
                    files.Add(file);
                }
            }
            files.Sort(StringComparer.Ordinal);
            return files;
        }

        /// <summary>The asset a file holds, once per file: a TextAsset, or for JSON naming a "$type" (unless text is asked for) a ScriptableObject.</summary>
        static Object LoadFile(string file, bool asText)
        {
            bool json = Path.GetExtension(file).ToLowerInvariant() == ".json";
            string cacheKey = Path.GetFullPath(file) + (json && asText ? "#text" : "");
            Object asset;
            if (s_Cache.TryGetValue(cacheKey, out asset) && asset != null)
            {
                return asset;
            }
            byte[] bytes = File.ReadAllBytes(file);
            string name = Path.GetFileNameWithoutExtension(file);
            TextAsset text = new TextAsset(bytes);
            text.name = name;
            string typeName = json && !asText ? TypeNameOf(text.text) : null;
            if (typeName == null)
            {
                s_Cache[cacheKey] = text;
                return text;
            }
            Type type = FindType(typeName);
            if (type == null)
            {
                Debug.LogError("Resources: no ScriptableObject type named '" + typeName + "' for " + file);
                return null;
            }
            // Filled before Awake and OnEnable, as a loaded asset is; cached first so assets may refer to each other.
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = name;
            Cloner.Normalize(so);
            s_Cache[cacheKey] = so;
            JsonUtility.FromJsonOverwrite(text.text, so);
            Engine.CallMessage(so, "Awake", null);
            Engine.CallMessage(so, "OnEnable", null);
            return so;
        }

        static string TypeNameOf(string json)
        {
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(json))
                {
                    JsonElement type;
                    if (doc.RootElement.ValueKind == JsonValueKind.Object && doc.RootElement.TryGetProperty("$type", out type) && type.ValueKind == JsonValueKind.String)
                    {
                        return type.GetString();
                    }
                }
            }
            catch (JsonException)
            {
            }
            return null;
        }

        static Type FindType(string name)
        {
            Type found;
            if (s_Types.TryGetValue(name, out found))
            {
                return found;
            }
            foreach (System.Reflection.Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                foreach (Type t in Engine.TypesOf(a))
                {
                    if (!typeof(ScriptableObject).IsAssignableFrom(t) || t.IsAbstract)
                    {
                        continue;
                    }
                    if (t.FullName == name || (t.FullName != null && t.FullName.Replace('+', '.') == name))
                    {
                        s_Types[name] = t;
                        return t;
                    }
                    if (found == null && t.Name == name)
                    {
                        found = t;
                    }
                }
            }
            if (found != null)
            {
                s_Types[name] = found;
            }
            return found;
        }
    }
}
