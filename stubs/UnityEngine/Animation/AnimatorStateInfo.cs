// Stand-in for the engine's AnimatorStateInfo: a snapshot of the state an Animator layer plays.
namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        int m_Name;
        int m_FullPath;
        float m_NormalizedTime;
        float m_Length;
        float m_Speed;
        bool m_Loop;

        internal AnimatorStateInfo(int shortNameHash, int fullPathHash, float normalizedTime, float length, float speed, bool loop)
        {
            m_Name = shortNameHash;
            m_FullPath = fullPathHash;
            m_NormalizedTime = normalizedTime;
            m_Length = length;
            m_Speed = speed;
            m_Loop = loop;
        }

        public int shortNameHash
        {
            get { return m_Name; }
        }

        public int fullPathHash
        {
            get { return m_FullPath; }
        }

        public int nameHash
        {
            get { return m_FullPath; }
        }

        /// <summary>Time in loops of the state: the integer part counts the loops done.</summary>
        public float normalizedTime
        {
            get { return m_NormalizedTime; }
        }

        public float length
        {
            get { return m_Length; }
        }

        public float speed
        {
            get { return m_Speed; }
        }

        public bool loop
        {
            get { return m_Loop; }
        }

        /// <summary>True for the state's name, alone or with its layer ("Base Layer.Name").</summary>
        public bool IsName(string name)
        {
            int hash = Animator.StringToHash(name);
            return hash == m_FullPath || hash == m_Name;
        }
    }
}
