// Stand-in for AntiCheat's ObscuredLong: a long kept XOR-masked with its own key, converting to and from long.
using System;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    /// <summary>
    /// Unlike AntiCheat's ObscuredLong, this stub keeps no fake value, so it never reports
    /// tampering to a cheating detector.
    /// </summary>
    [Serializable]
    public struct ObscuredLong : IEquatable<ObscuredLong>, IFormattable
    {
        [SerializeField] long currentCryptoKey;
        [SerializeField] long hiddenValue;

        ObscuredLong(long value)
        {
            currentCryptoKey = ObscuredKey.NextLong();
            hiddenValue = Encrypt(value, currentCryptoKey);
        }

        public static long Encrypt(long value, long key)
        {
            return value ^ key;
        }

        public static long Decrypt(long value, long key)
        {
            return value ^ key;
        }

        long InternalDecrypt()
        {
            return Decrypt(hiddenValue, currentCryptoKey);
        }

        public static implicit operator ObscuredLong(long value)
        {
            return new ObscuredLong(value);
        }

        public static implicit operator long(ObscuredLong value)
        {
            return value.InternalDecrypt();
        }

        public static ObscuredLong operator ++(ObscuredLong input)
        {
            return new ObscuredLong(input.InternalDecrypt() + 1);
        }

        public static ObscuredLong operator --(ObscuredLong input)
        {
            return new ObscuredLong(input.InternalDecrypt() - 1);
        }

        public bool Equals(ObscuredLong other)
        {
            return InternalDecrypt() == other.InternalDecrypt();
        }

        public override bool Equals(object obj)
        {
            return obj is ObscuredLong && Equals((ObscuredLong)obj);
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
