// Stand-in for AntiCheat's ObscuredDouble: a double's bits kept XOR-masked with its own key, converting to and from double.
using System;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    [Serializable]
    public struct ObscuredDouble : IEquatable<ObscuredDouble>, IFormattable
    {
        [SerializeField] long currentCryptoKey;
        [SerializeField] long hiddenValue;

        ObscuredDouble(double value)
        {
            currentCryptoKey = ObscuredKey.NextLong();
            hiddenValue = Encrypt(value, currentCryptoKey);
        }

        /// <summary>The double's bits masked with the key; Decrypt with the same key gives the value back.</summary>
        public static long Encrypt(double value, long key)
        {
            return BitConverter.DoubleToInt64Bits(value) ^ key;
        }

        public static double Decrypt(long value, long key)
        {
            return BitConverter.Int64BitsToDouble(value ^ key);
        }

        double InternalDecrypt()
        {
            return Decrypt(hiddenValue, currentCryptoKey);
        }

        public static implicit operator ObscuredDouble(double value)
        {
            return new ObscuredDouble(value);
        }

        public static implicit operator double(ObscuredDouble value)
        {
            return value.InternalDecrypt();
        }

        public static ObscuredDouble operator ++(ObscuredDouble input)
        {
            return new ObscuredDouble(input.InternalDecrypt() + 1.0);
        }

        public static ObscuredDouble operator --(ObscuredDouble input)
        {
            return new ObscuredDouble(input.InternalDecrypt() - 1.0);
        }

        public bool Equals(ObscuredDouble other)
        {
            return InternalDecrypt().Equals(other.InternalDecrypt());
        }

        public override bool Equals(object obj)
        {
            return obj is ObscuredDouble && Equals((ObscuredDouble)obj);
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
