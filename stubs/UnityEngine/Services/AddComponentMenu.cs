// Stand-in for the engine's AddComponentMenu: where a component sits in the editor's component menu.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        private readonly string m_AddComponentMenu;
        private readonly int m_Ordering;

        public AddComponentMenu(string menuName)
        {
            this.m_AddComponentMenu = menuName;
            this.m_Ordering = 0;
        }

        public AddComponentMenu(string menuName, int order)
        {
            this.m_AddComponentMenu = menuName;
            this.m_Ordering = order;
        }

        public string componentMenu
        {
            get { return this.m_AddComponentMenu; }
        }

        public int componentOrder
        {
            get { return this.m_Ordering; }
        }
    }
}
