// Stand-in for the game-server client's cost in kudos; one class for both the Welrovio and the Daybrook callers.
using SelnoRelClient.Store.Core;

namespace SelnoRelClient.Welrovio.StoreItems
{
    public class KudosCostPackage : StoreCostPackage
    {
        public int Kudos;

        int m_Key;

        public int decryptedKudos
        {
            get { return StoreDataEncrypter.Decrypt(Kudos, m_Key); }
            set { Kudos = StoreDataEncrypter.Encrypt(value, m_Key); }
        }

        public override void Encrypt()
        {
            int amount = decryptedKudos;
            m_Key = StoreDataEncrypter.RandomKey_Int();
            decryptedKudos = amount;
        }
    }
}
