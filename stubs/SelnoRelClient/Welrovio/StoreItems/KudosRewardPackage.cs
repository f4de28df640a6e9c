// Stand-in for the game-server client's reward of kudos, an amount drawn between a least and a most; one class for both the Welrovio and the Daybrook callers.
using SelnoRelClient.Store.Core;

namespace SelnoRelClient.Welrovio.StoreItems
{
    public class KudosRewardPackage : StoreRewardPackage
    {
        public int MinKudos;
        public int MaxKudos;

        int m_Key;

        public int decryptedMinKudos
        {
            get { return StoreDataEncrypter.Decrypt(MinKudos, m_Key); }
            set { MinKudos = StoreDataEncrypter.Encrypt(value, m_Key); }
        }

        public int decryptedMaxKudos
        {
            get { return StoreDataEncrypter.Decrypt(MaxKudos, m_Key); }
            set { MaxKudos = StoreDataEncrypter.Encrypt(value, m_Key); }
        }

        public override void Encrypt()
        {
            int min = decryptedMinKudos;
            int max = decryptedMaxKudos;
            m_Key = StoreDataEncrypter.RandomKey_Int();
            decryptedMinKudos = min;
            decryptedMaxKudos = max;
        }
    }
}
