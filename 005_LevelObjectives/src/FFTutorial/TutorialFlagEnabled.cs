/*
 * Shows one of two GameObjects depending on a tutorial flag. Each time this component is enabled
 * it waits, frame by frame, until TutorialFlagMgr has loaded its flags, then reads the flag once
 * and activates m_ShowIfTrue or m_ShowIfFalse to match.
 */
using UnityEngine;

namespace FFTutorial
{
    public class TutorialFlagEnabled : MonoBehaviour
    {
        [TutorialFlag()]
        [SerializeField] private string m_TutorialFlag;
        [SerializeField] private GameObject m_ShowIfTrue;
        [SerializeField] private GameObject m_ShowIfFalse;

        void UpdateFlagState()
        {
            bool flagState;
            // An unknown flag name is logged, and both objects keep whatever active state they
            // had.
            if(SingletonMonoBehaviour<TutorialFlagMgr>.Instance.TryGetFlag(m_TutorialFlag, out flagState))
            {
                m_ShowIfTrue.SetActive(flagState);
                m_ShowIfFalse.SetActive(!flagState);
            }
            else
            {
                Debug.LogError("Failed to Find TutorialFlag: " + m_TutorialFlag, gameObject);
            }
        }

        void OnEnable()
        {
            // The flag is read once per enable; later SetFlag calls only show after the object is
            // enabled again.
            StartCoroutine(UpdateFlagStateWhenLoaded());
        }

        private System.Collections.IEnumerator UpdateFlagStateWhenLoaded()
        {
            while(!SingletonMonoBehaviour<TutorialFlagMgr>.Instance.FlagsLoaded)
            {
                yield return null;
            }
            UpdateFlagState();
        }
    }
}
