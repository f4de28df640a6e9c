// Stand-in for the game-server client's reward of sparks, an amount drawn between a least and a most; one class for both the Welrovio and the Daybrook callers.
using SelnoRelClient.Store.Core;

namespace SelnoRelClient.Welrovio.StoreItems
{
    public class SparksRewardPackage : StoreRewardPackage
    {
        public int MinSparks;
        public int MaxSparks;

        int m_Key;

        public int decryptedMinSparks
        {
            get { return StoreDataEncrypter.Decrypt(MinSparks, m_Key); }
            set { MinSparks = StoreDataEncrypter.Encrypt(value, m_Key); }
        }

        public int decryptedMaxSparks
        {
            get { return StoreDataEncrypter.Decrypt(MaxSparks, m_Key); }
            set { MaxSparks = StoreDataEncrypter.Encrypt(value, m_Key); }
        }

        public override void Encrypt()
        {
            int min = decryptedMinSparks;
            int max = decryptedMaxSparks;
            m_Key = StoreDataEncrypter.RandomKey_Int();
            decryptedMinSparks = min;
            decryptedMaxSparks = max;
        }
    }
}
