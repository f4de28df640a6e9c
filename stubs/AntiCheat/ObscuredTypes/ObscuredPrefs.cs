// Stand-in for AntiCheat's ObscuredPrefs: typed values kept in the engine's PlayerPrefs under a masked key, masked with CryptoKey.
using System;
using System.Text;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    public static class ObscuredPrefs
    {
        const byte kInt = 1;
        const byte kFloat = 2;
        const byte kString = 3;
        const byte kBool = 4;
        const byte kLong = 5;
        const byte kDouble = 6;

        static string s_CryptoKey = "e806f6";

        /// <summary>The key that masks names and values; values stored under another key can't be read back.</summary>
        public static string CryptoKey
        {
            get { return s_CryptoKey; }
            set { s_CryptoKey = value ?? string.Empty; }
        }

        public static void SetInt(string key, int value)
        {
            Write(key, kInt, BitConverter.GetBytes(value));
        }

        public static int GetInt(string key)
        {
            return GetInt(key, 0);
        }

        public static int GetInt(string key, int defaultValue)
        {
            byte[] data = Read(key, kInt);
            return data == null ? defaultValue : BitConverter.ToInt32(data, 0);
        }

        public static void SetLong(string key, long value)
        {
            Write(key, kLong, BitConverter.GetBytes(value));
        }

        public static long GetLong(string key)
        {
            return GetLong(key, 0L);
        }

        public static long GetLong(string key, long defaultValue)
        {
            byte[] data = Read(key, kLong);
            return data == null ? defaultValue : BitConverter.ToInt64(data, 0);
        }

        public static void SetFloat(string key, float value)
        {
            Write(key, kFloat, BitConverter.GetBytes(value));
        }

        public static float GetFloat(string key)
        {
            return GetFloat(key, 0f);
        }

        public static float GetFloat(string key, float defaultValue)
        {
            byte[] data = Read(key, kFloat);
            return data == null ? defaultValue : BitConverter.ToSingle(data, 0);
        }

        public static void SetDouble(string key, double value)
        {
            Write(key, kDouble, BitConverter.GetBytes(value));
        }

        public static double GetDouble(string key)
        {
            return GetDouble(key, 0.0);
        }

        public static double GetDouble(string key, double defaultValue)
        {
            byte[] data = Read(key, kDouble);
            return data == null ? defaultValue : BitConverter.ToDouble(data, 0);
        }

        public static void SetBool(string key, bool value)
        {
            Write(key, kBool, new byte[] { (byte)(value ? 1 : 0) });
        }

        public static bool GetBool(string key)
        {
            return GetBool(key, false);
        }

        public static bool GetBool(string key, bool defaultValue)
        {
            byte[] data = Read(key, kBool);
            return data == null ? defaultValue : data[0] != 0;
        }

        public static void SetString(string key, string value)
        {
            Write(key, kString, Encoding.UTF8.GetBytes(value ?? string.Empty));
        }

        public static string GetString(string key)
        {
            return GetString(key, string.Empty);
        }

        public static string GetString(string key, string defaultValue)
        {
            byte[] data = Read(key, kString);
            return data == null ? defaultValue : Encoding.UTF8.GetString(data);
        }

        public static bool HasKey(string key)
        {
            return PlayerPrefs.HasKey(EncryptKey(key));
        }

        public static void DeleteKey(string key)
        {
            PlayerPrefs.DeleteKey(EncryptKey(key));
        }

        public static void DeleteAll()
        {
            PlayerPrefs.DeleteAll();
        }

        public static void Save()
        {
            PlayerPrefs.Save();
        }

        static string EncryptKey(string key)
        {
            return Convert.ToBase64String(Mask(Encoding.UTF8.GetBytes(key), s_CryptoKey));
        }

        /// <summary>Stores the type tag and the value's bytes, masked with the name and CryptoKey, as base64 text.</summary>
        static void Write(string key, byte type, byte[] payload)
        {
            byte[] data = new byte[payload.Length + 1];
            data[0] = type;
            Buffer.BlockCopy(payload, 0, data, 1, payload.Length);
            PlayerPrefs.SetString(EncryptKey(key), Convert.ToBase64String(Mask(data, key + s_CryptoKey)));
        }

        /// <summary>The value's bytes, or null when the key is missing, unreadable or holds another type.</summary>
        static byte[] Read(string key, byte type)
        {
            string storedKey = EncryptKey(key);
            if (!PlayerPrefs.HasKey(storedKey))
            {
                return null;
            }
            byte[] data;
            try
            {
                data = Mask(Convert.FromBase64String(PlayerPrefs.GetString(storedKey)), key + s_CryptoKey);
            }
            catch (FormatException)
            {
                // Data that can't be decoded gives the default here and nothing is reported, while
                // AntiCheat's ObscuredPrefs can notify a callback when saved data has been
                // altered.
                return null;
            }
            if (data.Length == 0 || data[0] != type)
            {
                return null;
            }
            byte[] payload = new byte[data.Length - 1];
            Buffer.BlockCopy(data, 1, payload, 0, payload.Length);
            return payload;
        }

        static byte[] Mask(byte[] data, string key)
        {
            byte[] mask = Encoding.UTF8.GetBytes(key);
            if (mask.Length > 0)
            {
                for (int i = 0; i < data.Length; i++)
                {
                    data[i] ^= mask[i % mask.Length];
                }
            }
            return data;
        }
    }
}
