// Stand-in for Unity IAP's ProductCollection: the loaded products.
namespace UnityEngine.Purchasing
{
    public class ProductCollection
    {
        readonly Product[] m_Products;

        internal ProductCollection(Product[] products)
        {
            m_Products = products;
        }

        public Product[] all
        {
            get { return m_Products; }
        }

        /// <summary>The product with that id, or null.</summary>
        public Product WithID(string id)
        {
            foreach (Product product in m_Products)
            {
                if (product.definition.id == id)
                {
                    return product;
                }
            }
            return null;
        }
    }
}
