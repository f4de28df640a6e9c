// Stand-in for the engine's PhysicMaterial: a named surface asset with friction and bounce settings.
namespace UnityEngine
{
    public class PhysicMaterial : Object
    {
        [SerializeField] float m_DynamicFriction = 0.6f;
        [SerializeField] float m_StaticFriction = 0.6f;
        [SerializeField] float m_Bounciness;
        [SerializeField] PhysicMaterialCombine m_FrictionCombine;
        [SerializeField] PhysicMaterialCombine m_BounceCombine;

        public PhysicMaterial()
        {
        }

        public PhysicMaterial(string name)
        {
            this.name = name;
        }

        public float dynamicFriction
        {
            get { return m_DynamicFriction; }
            set { m_DynamicFriction = value; }
        }

        public float staticFriction
        {
            get { return m_StaticFriction; }
            set { m_StaticFriction = value; }
        }

        public float bounciness
        {
            get { return m_Bounciness; }
            set { m_Bounciness = value; }
        }

        public PhysicMaterialCombine frictionCombine
        {
            get { return m_FrictionCombine; }
            set { m_FrictionCombine = value; }
        }

        public PhysicMaterialCombine bounceCombine
        {
            get { return m_BounceCombine; }
            set { m_BounceCombine = value; }
        }

        internal PhysicMaterial CopyAsInstance()
        {
            PhysicMaterial copy = new PhysicMaterial(name + " (Instance)");
            copy.m_DynamicFriction = m_DynamicFriction;
            copy.m_StaticFriction = m_StaticFriction;
            copy.m_Bounciness = m_Bounciness;
            copy.m_FrictionCombine = m_FrictionCombine;
            copy.m_BounceCombine = m_BounceCombine;
            return copy;
        }
    }
}
