using UnityEngine;
using FFTutorial;
using Competitions;

///
/// When a tutorial is extended this sets the next track to run after the tutorial is over
///
public class TutCompetitionSetPending : TutorialState
{
    [HybridAssetPath(null, false, ".level", HybridAssetPath.ShowMode.BothThemes)]
    [SerializeField] string m_TrackLevelPath;
	[Tooltip("If -1 the default for the player's XP level will be used")]
	[SerializeField] int m_ObjectiveSetIndex = -1;
	
	
	public override void OnEnable()
	{
		// Without a path no competition is created and pending state stays as it was.
		if( string.IsNullOrEmpty( m_TrackLevelPath ) )
		{
			Debug.LogError( "Tutorial trying to set pending track with no track level set", gameObject );
			return;
		}
		
		try
		{
			// Throws TrackLevelDataException for bad level data; the catch below logs it and
			// leaves pending untouched.
			CompetitionInstance comp = CompetitionController.Instance.CreateInfiniteCompetition( m_TrackLevelPath, m_ObjectiveSetIndex );			
			// the player is probably going to play the comp that the tutorial registered as the current comp
			// so just set it up that the pending track is not set but only if the current competition has already been set
			
			CompetitionInstance curComp;
			if( CompetitionController.Instance.CurrentCompetition == null )
			{
				// Falls back to the saved competition when none is loaded in memory.
				curComp = CompetitionController.Instance.LoadCurrentCompetition();
			}
			else
			{
				curComp = CompetitionController.Instance.CurrentCompetition;
			}
			
			// don't compare the values only compare the reference to avoid issues if the player goes to a competition and changes skills out makes
			// comp objective track instance objective id different then the loaded comp objective track instances. They would be the same logically
			// just not in the comparison check here.
			if( curComp == null || curComp.TrackLevel != comp.TrackLevel )
			{
				Debug.Log( "Setting up pending track to " + m_TrackLevelPath );
				CompetitionController.Instance.SetPendingCompetition( comp );
			}
			else
			{
				Debug.Log( "Clearing pending track" );
				CompetitionController.Instance.SetPendingCompetition( null );
			}
		}
		catch( TrackLevelDataException exception )
		{
			Debug.LogError( string.Format( "Tutorial trying to set pending track id:{0} exception:{1}" , m_TrackLevelPath, exception.ToString() ), gameObject );
		}
		
	}

    public override void OnDisable()
    {
    }

    public override bool IsComplete()
    {
        return true;
    }

    public override string GetDefaultName()
    {
        return "TutCompetitionSetPending";
    }

    protected override void Update()
    {
    }
}
