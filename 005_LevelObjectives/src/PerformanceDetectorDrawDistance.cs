/*
 * Sets fog distances and the camera far clip for each level. On GameController's OnLevelWillStart,
 * it uses the detector's level as an index into m_Settings, whose entries must follow enum order:
 * UNKNOWN, LOW, MEDIUM, HIGH (0 to 3). PerformanceResult draws one IMGUI row of a name and its
 * values.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PerformanceDetectorDrawDistance : MonoBehaviour
{
	
	[SerializeField]
	private DrawDistanceSettings[] m_Settings;

	private bool m_Initalized = false;

	private int m_CurrentQualityLevel = (int)PerformanceDetector.PerformanceLevel.MEDIUM;

	void Start( )
	{
		SingletonMonoBehaviour<GameController>.Instance.OnLevelWillStart += this.OnLevelWillStart;
	}

	private void OnLevelWillStart( )
	{
		m_CurrentQualityLevel = (int)SingletonMonoBehaviour<PerformanceDetector>.Instance.performanceLevel;
		SingletonMonoBehaviour<CameraController>.Instance.CurvedWorldController._Fog_2_Start_GLOBAL = m_Settings[m_CurrentQualityLevel].FogNear;
		SingletonMonoBehaviour<CameraController>.Instance.CurvedWorldController._Fog_2_End_GLOBAL = m_Settings[m_CurrentQualityLevel].FogFar;
		// The far clip equals the fog end, so nothing past full fog is rendered.
		SingletonMonoBehaviour<CameraController>.Instance.mainCamera.farClipPlane = m_Settings[m_CurrentQualityLevel].FogFar;
		SingletonMonoBehaviour<CameraController>.Instance.CurvedWorldController.UpdateShaderValues( );
	}

	[Serializable]
	private struct DrawDistanceSettings
	{
		public string Name;
		public float FogNear;
		public float FogFar;
	}
}

public class PerformanceResult
{
	public string Name;
	public List<double> Values = new List<double>();

    public void OnGUI()
    {
        GUILayout.BeginHorizontal();
        GUILayout.Label( Name, GUILayout.Width( 400 ) );

        foreach (double value in Values)
        {
            // "0.###" keeps at most three decimals: 1.23456 shows as "1.235" and 2.0 as "2".
            GUILayout.Label(String.Format("{0:0.###}", value), GUILayout.Width(120));
        }
        
        GUILayout.EndHorizontal();
    }
}
