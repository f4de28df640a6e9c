// Stand-in for the game-server client's store encrypter: keeps store values masked in memory with a key (exclusive or), reversibly.
using System.Text;

namespace SelnoRelClient.Store.Core
{
    public static class StoreDataEncrypter
    {
        const int kSeed = 0x5E1D0;

        static System.Random s_Random = new System.Random(kSeed);

        public static int RandomKey_Int()
        {
            return s_Random.Next(1, int.MaxValue);
        }

        /// <summary>A key of that many letters.</summary>
        public static string RandomKey_String(int length)
        {
            StringBuilder key = new StringBuilder(length);
            for (int i = 0; i < length; i++)
            {
                key.Append((char)('A' + s_Random.Next(26)));
            }
            return key.ToString();
        }

        public static int Encrypt(int value, int key)
        {
            return value ^ key;
        }

        public static int Decrypt(int value, int key)
        {
            return value ^ key;
        }

        /// <summary>Each character masked with the key's character at its place, the key repeating; an empty key leaves the text as it is.</summary>
        public static string Encrypt(string value, string key)
        {
            if (value == null || string.IsNullOrEmpty(key))
            {
                return value;
            }
            StringBuilder result = new StringBuilder(value.Length);
            for (int i = 0; i < value.Length; i++)
            {
                result.Append((char)(value[i] ^ key[i % key.Length]));
            }
            return result.ToString();
        }

        public static string Decrypt(string value, string key)
        {
            return Encrypt(value, key);
        }

        internal static void ResetState()
        {
            s_Random = new System.Random(kSeed);
        }
    }
}
