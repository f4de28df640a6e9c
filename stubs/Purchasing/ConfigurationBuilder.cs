// Stand-in for Unity IAP's ConfigurationBuilder: the products to load, each with its id for this store.
using System.Collections.Generic;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing
{
    public class ConfigurationBuilder
    {
        readonly HashSet<ProductDefinition> m_Products = new HashSet<ProductDefinition>();

        ConfigurationBuilder()
        {
        }

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            // The modules are ignored here. Unity IAP builds the store setup from them.
            return new ConfigurationBuilder();
        }

        public HashSet<ProductDefinition> products
        {
            get { return m_Products; }
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            string storeSpecificId = storeIDs != null ? storeIDs.SpecificIDForStore(StandardPurchasingModule.kStoreName, id) : id;
            m_Products.Add(new ProductDefinition(id, storeSpecificId, type));
            return this;
        }
    }
}
