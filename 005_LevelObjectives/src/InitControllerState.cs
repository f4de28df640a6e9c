using EndlessTrack.Controller;
using System.Collections;

public partial class InitControllerState : TrackControllerState
{
    protected new InitControllerStateData Data
    {
        get
        {
            return base.Data as InitControllerStateData;
        }
    }

    protected new TrackController TrackController
    {
        get
        {
            return base.TrackController as TrackController;
        }
    }

	System.Action completeAction;

	System.Action<float> progressAction;


	TrackLevelData trackLevelData;

	/// <summary>
	/// Set up before the push so the coroutine sees the callbacks and the level data.
	/// </summary>
	public static InitControllerState Create( TrackController stateMachine, InitControllerStateData initData, TrackLevelData trackLevelData, System.Action<float> onProgress, System.Action onComplete )
	{
		var state = CreateState<InitControllerState>( stateMachine, initData );
		state.completeAction = onComplete;
		state.progressAction = onProgress;

		state.trackLevelData = trackLevelData;
		return state;
	}

	public override void OnPush()
	{
		base.OnPush();

		StartCoroutine( SequenceCoroutine() );
	}

	private IEnumerator SequenceCoroutine()
	{
		var yieldTimer = new YieldTimer( Data.YieldMaxProcessTime );

		// Both stages share one timer, so work is spread across frames within YieldMaxProcessTime
		// per frame.
		var request = TrackController.InitialiseTrackBuilder( OnProgressFunc, yieldTimer );	// provide the builder with a yield time
		while ( request.MoveNext() )
		{
			object result = request.Current;
			yield return result;
			// Resets the timer budget after each frame boundary.
			yieldTimer.ResumedFromYield();
		}

		//Load the card data we'll be using for the specific level
		var request_level = TrackController.LoadLevel( trackLevelData, OnProgressFunc, yieldTimer );	// provide the track with a yield time
		while ( request_level.MoveNext() )
		{
			object result = request_level.Current;
			yield return result;
			yieldTimer.ResumedFromYield();
		}


		PopState(); // need to pop out before complete call to avoid double processing in MonoBehaviour Update
		if ( completeAction != null )
		{
			completeAction();
		}
	}
}
