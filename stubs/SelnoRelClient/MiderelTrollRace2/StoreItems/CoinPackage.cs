// Stand-in for the game-server client's cost in coins.
using SelnoRelClient.Store.Core;

namespace SelnoRelClient.MiderelTrollRace2.StoreItems
{
    public class CoinPackage : StoreCostPackage
    {
        public int Coins;

        int m_Key;

        public int decryptedCoins
        {
            get { return StoreDataEncrypter.Decrypt(Coins, m_Key); }
            set { Coins = StoreDataEncrypter.Encrypt(value, m_Key); }
        }

        public override void Encrypt()
        {
            int amount = decryptedCoins;
            m_Key = StoreDataEncrypter.RandomKey_Int();
            decryptedCoins = amount;
        }
    }
}
