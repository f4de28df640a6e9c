/*
 * On enable, builds a key-value dictionary from the inspector parameters and sends the event
 * through MetricsManager, then completes at once.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using FFTutorial;

///
/// Log a metric. Can handle simple named events or advanced ones with parameters.
///
public class TutLogMetric : TutorialState {
	
	[Serializable]
	private sealed class Parameter
	{
		public string Key;
		public string Value;
	}
	
	[Header( "Raw Event Data" )]
	[SerializeField] string m_Event;
	[SerializeField] Parameter[] m_Parameters;

	public override void OnEnable()
	{
		if( string.IsNullOrEmpty( m_Event ) )
		{
			Debug.LogError( "Missing event name on " + name, gameObject );
			// Without an event name nothing is logged, though the state still reports itself
			// complete.
			return;
		}
		
		Dictionary<string, string> backendDict = new Dictionary<string, string>( m_Parameters.Length );
		
		for( int i = 0; i < m_Parameters.Length; ++i )
		{
			if( string.IsNullOrEmpty( m_Parameters[i].Key ) )
			{
				Debug.LogError( "Missing parameter key on metric " + name, gameObject );
				continue;
			}
			else if( backendDict.ContainsKey( m_Parameters[i].Key ) )
			{
				Debug.LogError( "Parameter key already used on metric " + name, gameObject );
				continue;
			}
			
			backendDict.Add( m_Parameters[i].Key, m_Parameters[i].Value );
		}
		
		// If every parameter was skipped or none were set, the plain event is logged instead, as
		// happens with a single entry whose key is empty.
		if( backendDict.Count == 0 )
		{
			MetricsManager.LogEvent( m_Event );
		}
		else
		{
			MetricsManager.LogEventWithParameters( m_Event, backendDict );
		}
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
        return "TutLogMetric";
    }
}
