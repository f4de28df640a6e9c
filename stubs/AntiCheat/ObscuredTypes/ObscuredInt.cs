// Stand-in for AntiCheat's ObscuredInt: an int kept XOR-masked with its own key, converting to and from int.
using System;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    /// <summary>
    /// Unlike AntiCheat's ObscuredInt, this stub keeps no fake value, so it never reports tampering
    /// to a cheating detector.
    /// </summary>
    [Serializable]
    public struct ObscuredInt : IEquatable<ObscuredInt>, IFormattable
    {
        [SerializeField] int currentCryptoKey;
        [SerializeField] int hiddenValue;

        ObscuredInt(int value)
        {
            currentCryptoKey = ObscuredKey.Next();
            hiddenValue = Encrypt(value, currentCryptoKey);
        }

        public static int Encrypt(int value, int key)
        {
            return value ^ key;
        }

        public static int Decrypt(int value, int key)
        {
            return value ^ key;
        }

        int InternalDecrypt()
        {
            return Decrypt(hiddenValue, currentCryptoKey);
        }

        public static implicit operator ObscuredInt(int value)
        {
            return new ObscuredInt(value);
        }

        public static implicit operator int(ObscuredInt value)
        {
            return value.InternalDecrypt();
        }

        public static ObscuredInt operator ++(ObscuredInt input)
        {
            return new ObscuredInt(input.InternalDecrypt() + 1);
        }

        public static ObscuredInt operator --(ObscuredInt input)
        {
            return new ObscuredInt(input.InternalDecrypt() - 1);
        }

        public bool Equals(ObscuredInt other)
        {
            return InternalDecrypt() == other.InternalDecrypt();
        }

        public override bool Equals(object obj)
        {
            return obj is ObscuredInt && Equals((ObscuredInt)obj);
        }

        public override int GetHashCode()
        {
            return InternalDecrypt().GetHashCode();
        }

        public override string ToString()
        {
            return InternalDecrypt().ToString();
        }

        public string ToString(string format)
        {
            return InternalDecrypt().ToString(format);
        }

        public string ToString(IFormatProvider provider)
        {
            return InternalDecrypt().ToString(provider);
        }

        public string ToString(string format, IFormatProvider provider)
        {
            return InternalDecrypt().ToString(format, provider);
        }
    }
}
