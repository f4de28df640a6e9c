// Stand-in for the game-server client's cost in character tokens.
using SelnoRelClient.Store.Core;

namespace SelnoRelClient.MiderelTrollRace2.StoreItems
{
    public class TokenPackage : StoreCostPackage
    {
        public int Tokens;

        int m_Key;

        public int decryptedTokens
        {
            get { return StoreDataEncrypter.Decrypt(Tokens, m_Key); }
            set { Tokens = StoreDataEncrypter.Encrypt(value, m_Key); }
        }

        public override void Encrypt()
        {
            int amount = decryptedTokens;
            m_Key = StoreDataEncrypter.RandomKey_Int();
            decryptedTokens = amount;
        }
    }
}
