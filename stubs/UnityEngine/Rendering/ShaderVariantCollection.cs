// Stand-in for the engine's ShaderVariantCollection: warming up only records that it happened.
namespace UnityEngine
{
    public sealed class ShaderVariantCollection : Object
    {
        [System.NonSerialized] bool m_WarmedUp;

        public ShaderVariantCollection()
        {
        }

        public bool isWarmedUp
        {
            get { return m_WarmedUp; }
        }

        public int shaderCount
        {
            get { return 0; }
        }

        public int variantCount
        {
            get { return 0; }
        }

        public void WarmUp()
        {
            m_WarmedUp = true;
        }
    }
}
