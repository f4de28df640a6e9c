/*
 * Tutorial step that, on enable, sets the main menu's click blocker active or inactive according
 * to m_TurnOn, then reports itself complete at once.
 */
using UnityEngine;
using FFTutorial;

public class TutClickBlocker : TutorialState {

    [SerializeField] bool m_TurnOn = true;

    public override string GetDefaultName()
    {
        return "TutClickBlocker";
    }

    public override bool IsComplete()
    {
        return true;
    }

    public override void OnDisable()
    {
    }

    public override void OnEnable()
    {
        UISingletonScreen<SwipeMainMenu>.Instance.ClickBlocker.SetActive(m_TurnOn);
    }

    protected override void Update()
    {
    }

}
