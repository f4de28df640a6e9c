using UnityEngine;
using FFTutorial;
using Competitions;

///
/// When a tutorial is extended this clears any pending competition so the player does not
/// 	go into a comp after finishing the tutorial
///
public class TutCompetitionSetDefault : TutorialState
{
	
    public override void OnEnable()
    {
		// Runs on enable; IsComplete is always true, so the step finishes in the same pass.
		CompetitionController.Instance.EndCurrentCompetition();
    }

    public override void OnDisable()
    {
    }
    
    protected override void Update()
    {
    }

    public override bool IsComplete()
    {
        return true;
    }

    public override string GetDefaultName()
    {
        return "TutCompetitionSetDefault";
    }
}
