// Stand-in for Unity IAP's IDs: a product's id in each store.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        readonly Dictionary<string, string> m_IDs = new Dictionary<string, string>();

        public void Add(string id, params string[] stores)
        {
            foreach (string store in stores)
            {
                m_IDs[store] = id;
            }
        }

        internal string SpecificIDForStore(string store, string defaultValue)
        {
            string id;
            return m_IDs.TryGetValue(store, out id) ? id : defaultValue;
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            return m_IDs.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
