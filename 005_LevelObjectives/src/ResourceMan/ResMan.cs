using System;
using System.Collections.Generic;
using System.IO;
using BrivaRo.TalnoDex;
using UnityEngine;

namespace ResourceMan
{
    /// <summary>
    /// Loads assets by theme. A theme T is the Resources folder "T/"; its file index is the list of
    /// paths under it, read from the text asset "T/index" (one path a line) when there is one, and
    /// otherwise made of the names of the assets the folder holds. Paths keep their file endings
    /// (".prefab"); the last one is dropped to load. A theme must have its index loaded before its
    /// files are found.
    /// </summary>
    public class ResMan
    {
        private const string kIndexName = "index";

        /// <summary>
        /// A loaded theme: the adapter that loads from its folder, and its index.
        /// </summary>
        private class Theme
        {
            public string Name;
            public IResourceAdapter Adapter;
            public string[] Files;
            public HashSet<string> Keys = new HashSet<string>();
        }

        private bool m_UseEditorAdapters;
        private List<Theme> m_Themes = new List<Theme>();

        public static ResMan Instance { get; set; }

        /// <summary>
        /// With editor adapters a theme's folder is read by the editor's Resources emulator; without
        /// them, and wherever the emulator is missing, through Resources.
        /// </summary>
        public ResMan(bool useEditorAdapters)
        {
            m_UseEditorAdapters = useEditorAdapters;
        }

        /// <summary>
        /// The file name without its folders and endings: "Levels/Beach.level.asset" gives "Beach".
        /// </summary>
        public static string PrettyAssetName(string path)
        {
            if (path == null)
            {
                return null;
            }
            string name = path.Replace('\\', '/').TrimEnd('/');
            name = name.Substring(name.LastIndexOf('/') + 1);
            int dot = name.IndexOf('.');
            return dot > 0 ? name.Substring(0, dot) : name;
        }

        /// <summary>
        /// Reads the theme's index, again if it was loaded before.
        /// </summary>
        public void LoadThemeIndex(string themeName)
        {
            Theme theme = FindTheme(themeName);
            if (theme == null)
            {
                theme = new Theme { Name = themeName };
                theme.Adapter = m_UseEditorAdapters ? EditorAdaptersInterface.CreateResourceEmulatorAdapter(themeName) : null;
                if (theme.Adapter == null)
                {
                    theme.Adapter = new ResourceAdapterCustomRoot(themeName);
                }
                m_Themes.Add(theme);
            }

            List<string> files = new List<string>();
            TextAsset index = Resources.Load<TextAsset>(themeName + "/" + kIndexName);
            if (index != null)
            {
                foreach (string line in index.text.Split('\n'))
                {
                    string file = line.Trim();
                    if (file.Length > 0)
                    {
                        files.Add(file);
                    }
                }
            }
            else
            {
                foreach (UnityEngine.Object asset in Resources.LoadAll(themeName))
                {
                    files.Add(asset.name);
                }
            }

            theme.Files = files.ToArray();
            theme.Keys.Clear();
            foreach (string file in files)
            {
                theme.Keys.Add(Key(file));
            }
        }

        public bool IsThemeLoaded(string themeName)
        {
            return FindTheme(themeName) != null;
        }

        /// <summary>
        /// In the order they were loaded.
        /// </summary>
        public string[] GetListOfLoadedThemes()
        {
            string[] names = new string[m_Themes.Count];
            for (int i = 0; i < m_Themes.Count; i++)
            {
                names[i] = m_Themes[i].Name;
            }
            return names;
        }

        /// <summary>
        /// The theme's index as it was written; false and null when the theme is not loaded.
        /// </summary>
        public bool TryGetLoadedThemeFiles(string themeName, out string[] files)
        {
            Theme theme = FindTheme(themeName);
            files = theme != null ? (string[])theme.Files.Clone() : null;
            return theme != null;
        }

        /// <summary>
        /// Paths match without regard to case, with or without their last ending.
        /// </summary>
        public bool HasFile(string themeName, string path)
        {
            Theme theme = FindTheme(themeName);
            return theme != null && path != null && theme.Keys.Contains(Key(path));
        }

        public bool HasFile(Context context, string path)
        {
            return FindThemeWithFile(context, path) != null;
        }

        /// <summary>
        /// A path ending in "/", or one that a loaded theme has files under.
        /// </summary>
        public bool IsFolder(string path)
        {
            if (path.EndsWith("/"))
            {
                return true;
            }
            string folder = Clean(path) + "/";
            foreach (Theme theme in m_Themes)
            {
                foreach (string key in theme.Keys)
                {
                    if (key.StartsWith(folder, StringComparison.Ordinal))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Loads from the theme's folder whether or not its index lists the path; null when the
        /// theme is not loaded or holds no such asset.
        /// </summary>
        public T LoadObjectWithTheme<T>(string themeName, string path) where T : UnityEngine.Object
        {
            return LoadObjectWithTheme(themeName, path, typeof(T)) as T;
        }

        internal UnityEngine.Object LoadObjectWithTheme(string themeName, string path, Type type)
        {
            Theme theme = FindTheme(themeName);
            return theme != null ? theme.Adapter.Load(ResourcePath(path), type) : null;
        }

        /// <summary>
        /// For a theme that is not loaded the request is done at once, with no asset.
        /// </summary>
        public IResourceAdapterRequest LoadObjectWithThemeAsync(string themeName, string path, Type type)
        {
            Theme theme = FindTheme(themeName);
            if (theme == null)
            {
                return new InstantResourceRequest(null);
            }
            return theme.Adapter.LoadAsync(ResourcePath(path), type);
        }

        /// <summary>
        /// Loads from the last theme of the context whose index lists the path; null when none
        /// does.
        /// </summary>
        public T LoadObjectWithContext<T>(Context context, string path) where T : UnityEngine.Object
        {
            T asset;
            TryLoadObjectWithContext<T>(context, path, out asset);
            return asset;
        }

        public bool TryLoadObjectWithContext<T>(Context context, string path, out T asset) where T : UnityEngine.Object
        {
            string themeName = FindThemeWithFile(context, path);
            asset = themeName != null ? LoadObjectWithTheme<T>(themeName, path) : null;
            return asset != null;
        }

        /// <summary>
        /// False, with no request, when no theme of the context lists the path.
        /// </summary>
        public bool TryLoadObjectWithContextAsync(Context context, string path, Type type, out IResourceAdapterRequest request)
        {
            string themeName = FindThemeWithFile(context, path);
            request = themeName != null ? LoadObjectWithThemeAsync(themeName, path, type) : null;
            return request != null;
        }

        /// <summary>
        /// The last theme of the context whose index lists the path, or null.
        /// </summary>
        internal string FindThemeWithFile(Context context, string path)
        {
            if (Context.IsNullOrEmpty(context))
            {
                return null;
            }
            for (int i = context.count - 1; i >= 0; i--)
            {
                if (HasFile(context[i], path))
                {
                    return context[i];
                }
            }
            return null;
        }

        private Theme FindTheme(string themeName)
        {
            return m_Themes.Find(theme => theme.Name == themeName);
        }

        private static string Clean(string path)
        {
            return path.Replace('\\', '/').Trim().Trim('/').ToLowerInvariant();
        }

        private static string Key(string path)
        {
            return path.EndsWith("/") ? Clean(path) + "/" : Clean(ResourcePath(path));
        }

        /// <summary>
        /// The path as Resources names it: without its last ending.
        /// </summary>
        private static string ResourcePath(string path)
        {
            path = path.Replace('\\', '/');
            int slash = path.LastIndexOf('/');
            int dot = path.LastIndexOf('.');
            return dot > slash ? path.Substring(0, dot) : path;
        }
    }
}
