// Stand-in for the game-server client's tag reward: the item unlocks the object (character, outfit, setting) the tag names.
namespace SelnoRelClient.Store.Core
{
    public class ObjectTagRewardPackage : StoreRewardPackage
    {
        public string Tag;

        string m_Key = string.Empty;

        public string decryptedTag
        {
            get { return StoreDataEncrypter.Decrypt(Tag, m_Key); }
            set { Tag = StoreDataEncrypter.Encrypt(value, m_Key); }
        }

        public override void Encrypt()
        {
            string tag = decryptedTag;
            m_Key = StoreDataEncrypter.RandomKey_String(tag == null ? 0 : tag.Length);
            decryptedTag = tag;
        }
    }
}
