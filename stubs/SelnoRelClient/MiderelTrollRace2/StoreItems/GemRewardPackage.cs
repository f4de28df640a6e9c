// Stand-in for the game-server client's reward of gems.
using SelnoRelClient.Store.Core;

namespace SelnoRelClient.MiderelTrollRace2.StoreItems
{
    public class GemRewardPackage : StoreRewardPackage
    {
        public int Gems;

        int m_Key;

        public int decryptedGems
        {
            get { return StoreDataEncrypter.Decrypt(Gems, m_Key); }
            set { Gems = StoreDataEncrypter.Encrypt(value, m_Key); }
        }

        public override void Encrypt()
        {
            int amount = decryptedGems;
            m_Key = StoreDataEncrypter.RandomKey_Int();
            decryptedGems = amount;
        }
    }
}
