// Stand-in for AntiCheat's ObscuredBool: a bool kept XOR-masked with its own key, converting to and from bool.
using System;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    [Serializable]
    public struct ObscuredBool : IEquatable<ObscuredBool>
    {
        [SerializeField] int currentCryptoKey;
        [SerializeField] int hiddenValue;

        ObscuredBool(bool value)
        {
            currentCryptoKey = ObscuredKey.Next();
            hiddenValue = Encrypt(value, currentCryptoKey);
        }

        public static int Encrypt(bool value, int key)
        {
            return (value ? 1 : 0) ^ key;
        }

        public static bool Decrypt(int value, int key)
        {
            return (value ^ key) != 0;
        }

        bool InternalDecrypt()
        {
            return Decrypt(hiddenValue, currentCryptoKey);
        }

        public static implicit operator ObscuredBool(bool value)
        {
            return new ObscuredBool(value);
        }

        public static implicit operator bool(ObscuredBool value)
        {
            return value.InternalDecrypt();
        }

        public bool Equals(ObscuredBool other)
        {
            return InternalDecrypt() == other.InternalDecrypt();
        }

        public override bool Equals(object obj)
        {
            return obj is ObscuredBool && Equals((ObscuredBool)obj);
        }

        public override int GetHashCode()
        {
            return InternalDecrypt().GetHashCode();
        }

        public override string ToString()
        {
            return InternalDecrypt().ToString();
        }
    }
}
