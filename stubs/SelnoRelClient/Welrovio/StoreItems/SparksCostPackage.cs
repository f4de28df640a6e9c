// Stand-in for the game-server client's cost in sparks (the soft currency); one class for both the Welrovio and the Daybrook callers.
using SelnoRelClient.Store.Core;

namespace SelnoRelClient.Welrovio.StoreItems
{
    public class SparksCostPackage : StoreCostPackage
    {
        public int Sparks;

        int m_Key;

        public int decryptedSparks
        {
            get { return StoreDataEncrypter.Decrypt(Sparks, m_Key); }
            set { Sparks = StoreDataEncrypter.Encrypt(value, m_Key); }
        }

        public override void Encrypt()
        {
            int amount = decryptedSparks;
            m_Key = StoreDataEncrypter.RandomKey_Int();
            decryptedSparks = amount;
        }
    }
}
