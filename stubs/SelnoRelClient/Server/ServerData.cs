// Stand-in for the studio's game server: its data folder (stubs/SelnoRelClient/data, or SELNOREL_DATA) and the JSON documents in it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using SelnoRelClient.MiniJSON;

namespace SelnoRelClient.Server
{
    internal static class ServerData
    {
        const string kDataSetting = "SELNOREL_DATA";
        const string kSettingsFile = "server";

        static string s_FoundFolder;

        /// <summary>SELNOREL_DATA when set; otherwise the first folder up from the program's that holds stubs/SelnoRelClient/data.</summary>
        public static string Folder
        {
            get
            {
                string setting = Environment.GetEnvironmentVariable(kDataSetting);
                if (!string.IsNullOrEmpty(setting))
                {
                    return setting;
                }
                if (s_FoundFolder == null)
                {
                    for (DirectoryInfo directory = new DirectoryInfo(AppContext.BaseDirectory); directory != null; directory = directory.Parent)
                    {
                        string candidate = Path.Combine(directory.FullName, "stubs", "SelnoRelClient", "data");
                        if (Directory.Exists(candidate))
                        {
                            s_FoundFolder = candidate;
                            break;
                        }
                    }
                    if (s_FoundFolder == null)
                    {
                        throw new DirectoryNotFoundException("No stubs/SelnoRelClient/data above " + AppContext.BaseDirectory + "; set " + kDataSetting + ".");
                    }
                }
                return s_FoundFolder;
            }
        }

        /// <summary>The document in data/&lt;name&gt;.json and its version (a hash of the file); false when there is no such file.</summary>
        public static bool TryRead(string name, out Dictionary<string, object> document, out string version)
        {
            document = null;
            version = null;
            string path = Path.Combine(Folder, name + ".json");
            if (!File.Exists(path))
            {
                return false;
            }
            byte[] bytes = File.ReadAllBytes(path);
            document = Json.Deserialize(Encoding.UTF8.GetString(bytes)) as Dictionary<string, object>;
            if (document == null)
            {
                throw new InvalidDataException(path + " is not a JSON object.");
            }
            version = Convert.ToHexString(SHA256.HashData(bytes), 0, 8);
            return true;
        }

        /// <summary>data/server.json: the server's own settings.</summary>
        public static Dictionary<string, object> Settings
        {
            get
            {
                Dictionary<string, object> settings;
                string version;
                return TryRead(kSettingsFile, out settings, out version) ? settings : new Dictionary<string, object>();
            }
        }

        public static T Setting<T>(string key, T defaultValue)
        {
            object value;
            if (!Settings.TryGetValue(key, out value) || value == null)
            {
                return defaultValue;
            }
            return (T)SelnoRelClient.StaticDataAPI.DataCruncher.DocumentCruncher.ConvertTo(value, typeof(T));
        }
    }
}
