// Stand-in for AntiCheat's ObscuredFloat: a float's bits kept XOR-masked with its own key, converting to and from float.
using System;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    [Serializable]
    public struct ObscuredFloat : IEquatable<ObscuredFloat>, IFormattable
    {
        [SerializeField] int currentCryptoKey;
        [SerializeField] int hiddenValue;

        ObscuredFloat(float value)
        {
            currentCryptoKey = ObscuredKey.Next();
            hiddenValue = Encrypt(value, currentCryptoKey);
        }

        /// <summary>The float's bits masked with the key; Decrypt with the same key gives the value back.</summary>
        public static int Encrypt(float value, int key)
        {
            return BitConverter.SingleToInt32Bits(value) ^ key;
        }

        public static float Decrypt(int value, int key)
        {
            return BitConverter.Int32BitsToSingle(value ^ key);
        }

        float InternalDecrypt()
        {
            return Decrypt(hiddenValue, currentCryptoKey);
        }

        public static implicit operator ObscuredFloat(float value)
        {
            return new ObscuredFloat(value);
        }

        public static implicit operator float(ObscuredFloat value)
        {
            return value.InternalDecrypt();
        }

        public static ObscuredFloat operator ++(ObscuredFloat input)
        {
            return new ObscuredFloat(input.InternalDecrypt() + 1f);
        }

        public static ObscuredFloat operator --(ObscuredFloat input)
        {
            return new ObscuredFloat(input.InternalDecrypt() - 1f);
        }

        public bool Equals(ObscuredFloat other)
        {
            return InternalDecrypt().Equals(other.InternalDecrypt());
        }

        public override bool Equals(object obj)
        {
            return obj is ObscuredFloat && Equals((ObscuredFloat)obj);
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
