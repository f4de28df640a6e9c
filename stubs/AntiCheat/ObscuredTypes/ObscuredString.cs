// Stand-in for AntiCheat's ObscuredString: a string kept with each character XOR-masked by its own key, converting to and from string.
using System;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    [Serializable]
    public struct ObscuredString : IEquatable<ObscuredString>
    {
        [SerializeField] int currentCryptoKey;
        [SerializeField] string hiddenValue;

        ObscuredString(string value)
        {
            currentCryptoKey = ObscuredKey.Next();
            hiddenValue = EncryptDecrypt(value, currentCryptoKey);
        }

        /// <summary>
        /// Masks the low byte of each character with one byte of the key, so surrogate pairs stay
        /// valid; applying it twice gives the text back.
        /// </summary>
        public static string EncryptDecrypt(string value, int key)
        {
            if (value == null)
            {
                return null;
            }
            char[] chars = value.ToCharArray();
            for (int i = 0; i < chars.Length; i++)
            {
                chars[i] = (char)(chars[i] ^ ((key >> (8 * (i & 3))) & 0xFF));
            }
            return new string(chars);
        }

        string InternalDecrypt()
        {
            return EncryptDecrypt(hiddenValue, currentCryptoKey);
        }

        public static implicit operator ObscuredString(string value)
        {
            return new ObscuredString(value);
        }

        public static implicit operator string(ObscuredString value)
        {
            return value.InternalDecrypt();
        }

        public bool Equals(ObscuredString other)
        {
            return string.Equals(InternalDecrypt(), other.InternalDecrypt());
        }

        public override bool Equals(object obj)
        {
            return obj is ObscuredString && Equals((ObscuredString)obj);
        }

        public override int GetHashCode()
        {
            string value = InternalDecrypt();
            return value == null ? 0 : value.GetHashCode();
        }

        public override string ToString()
        {
            return InternalDecrypt();
        }
    }
}
