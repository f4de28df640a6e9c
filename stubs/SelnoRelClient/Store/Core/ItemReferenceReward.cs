// Stand-in for the game-server client's item reference reward: buying the item gives another item, named by its store front and name.
namespace SelnoRelClient.Store.Core
{
    public class ItemReferenceReward : StoreRewardPackage
    {
        public string StoreRef;
        public string ItemRef;

        string m_StoreKey = string.Empty;
        string m_ItemKey = string.Empty;

        public string decryptedStoreRef
        {
            get { return StoreDataEncrypter.Decrypt(StoreRef, m_StoreKey); }
            set { StoreRef = StoreDataEncrypter.Encrypt(value, m_StoreKey); }
        }

        public string decryptedItemRef
        {
            get { return StoreDataEncrypter.Decrypt(ItemRef, m_ItemKey); }
            set { ItemRef = StoreDataEncrypter.Encrypt(value, m_ItemKey); }
        }

        public override void Encrypt()
        {
            string storeRef = decryptedStoreRef;
            string itemRef = decryptedItemRef;
            m_StoreKey = StoreDataEncrypter.RandomKey_String(storeRef == null ? 0 : storeRef.Length);
            m_ItemKey = StoreDataEncrypter.RandomKey_String(itemRef == null ? 0 : itemRef.Length);
            decryptedStoreRef = storeRef;
            decryptedItemRef = itemRef;
        }
    }
}
