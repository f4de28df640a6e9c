/*
 * A one-shot tutorial step that writes m_Value into the named tutorial flag when enabled and
 * always reports complete, so the tutorial moves on immediately.
 */
using UnityEngine;

namespace FFTutorial
{
    public class TutSetFlag : TutorialState
    {
        [TutorialFlag()]
        [SerializeField] private string m_Flag;
        [SerializeField] private bool m_Value;

        public override void OnEnable()
        {
            // If the name is not in the flag data, SetFlag only logs an error and no flag changes.
            SingletonMonoBehaviour<TutorialFlagMgr>.Instance.SetFlag(m_Flag, m_Value);
        }
        public override void OnDisable()
        {
        }
        protected override void Update()
        {
        }

        public override bool IsComplete()
        {
            return(true);
        }


        public override string GetDefaultName()
        {
            return("|Set Flag|");
        }
    }
}
