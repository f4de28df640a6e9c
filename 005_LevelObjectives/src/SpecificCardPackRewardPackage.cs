/*
 * Reward package naming specific cards and their quantities. Encrypt gives every entry a fresh
 * integer key and a string key as long as its CardName. The Decrypted properties pass the stored
 * fields through StoreDataEncrypter with those keys.
 */
using System;
using UnityEngine;

public class SpecificCardPackRewardPackage :CardPackRewardPackageBase
{
    [SerializeField] private CardEntry[] m_Cards;
    private int m_Key;
    [Serializable]
    public class CardEntry
    {
        [SerializeField] public string CardName;
        [SerializeField] public int Quantity;

        private int pKeyInt = 0;
        private string pKeyString = string.Empty;

        public void Encrypt()
        {
            pKeyInt = SelnoRelClient.Store.Core.StoreDataEncrypter.RandomKey_Int();
            // CardName must be non-null here, since its Length sets the key size.
            pKeyString = SelnoRelClient.Store.Core.StoreDataEncrypter.RandomKey_String( CardName.Length );
        }

        public string DecryptedCardName
        {
            // The setter stores the encrypted value in CardName, and the getter decrypts it with
            // the same key.
            get { return SelnoRelClient.Store.Core.StoreDataEncrypter.Decrypt( CardName, pKeyString ); }
            set { CardName = SelnoRelClient.Store.Core.StoreDataEncrypter.Encrypt( value, pKeyString ); }
        }

        public int DecryptedQuantity
        {
            get { return SelnoRelClient.Store.Core.StoreDataEncrypter.Decrypt( Quantity, pKeyInt ); }
            set { Quantity = SelnoRelClient.Store.Core.StoreDataEncrypter.Encrypt( value, pKeyInt ); }
        }
    }

    public CardEntry[] TargetCardPack{get { return m_Cards; }}

    public override void Encrypt()
    {
        for( int i = 0; i < m_Cards.Length; i++ )
        {
            
            m_Cards[i].Encrypt();
        }
    }
}
