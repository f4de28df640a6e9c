using System;

namespace ResourceMan
{
    /// <summary>
    /// An ordered list of theme names. A file is taken from the last theme in the list that has
    /// it, so later themes override earlier ones. Two contexts are equal when they list the same
    /// themes in the same order.
    /// </summary>
    [Serializable]
    public class Context
    {
        [UnityEngine.SerializeField]
        private string[] m_Themes;

        private Context() : this(new string[0])
        {
        }

        public Context(string[] themes)
        {
            m_Themes = themes ?? new string[0];
        }

        public int count
        {
            get { return m_Themes.Length; }
        }

        public string this[int index]
        {
            get { return m_Themes[index]; }
        }

        public static bool IsNullOrEmpty(Context context)
        {
            return context == null || context.count == 0;
        }

        public override bool Equals(object obj)
        {
            Context other = obj as Context;
            if (other == null || other.count != count)
            {
                return false;
            }
            for (int i = 0; i < count; i++)
            {
                if (!string.Equals(this[i], other[i]))
                {
                    return false;
                }
            }
            return true;
        }

        public override int GetHashCode()
        {
            int hash = 17;
            for (int i = 0; i < count; i++)
            {
                hash = hash * 31 + (this[i] != null ? this[i].GetHashCode() : 0);
            }
            return hash;
        }

        /// <summary>
        /// The themes in order, e.g. "[Base, Night]".
        /// </summary>
        public override string ToString()
        {
            return "[" + string.Join(", ", m_Themes) + "]";
        }
    }
}
