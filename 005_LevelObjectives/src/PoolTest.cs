/*
 * Inspector test harness for pooled audio. Start registers each pool in m_AddOnStart with the
 * FFAudioPoolManager. Each frame, Update plays the named sound from the named pool for every
 * Tester whose play box is ticked.
 */
using System;
using UnityEngine;

public class PoolTest : MonoBehaviour
{
    [Serializable]
    public class Tester
    {
        public string pool;
        public string sound;
        /// <summary>
        /// Acts as a one-shot trigger set from the inspector.
        /// </summary>
        public bool play;
    }

    [SerializeField]
    private Tester[] m_Testers;

    // Attrib
    public FFPooledAudio.FFSoundMarker attribTest2;
    public FFPooledAudio.FFSoundMarker attribTest3;
    public FFPooledAudio.FFSoundMarker attribTest1;

    [SerializeField]
    private FFPooledAudio.FFAudioPool[] m_AddOnStart;

	// Use this for initialization
    void Start()
    {
        for (int loop = 0; loop < this.m_AddOnStart.Length; loop++)
        {
            SingletonMonoBehaviour<FFPooledAudio.FFAudioPoolManager>.Instance.AddPool(this.m_AddOnStart[loop]);
        }
    }
	
	// Update is called once per frame
	void Update ()
	{
	    for (int loop = 0; loop < this.m_Testers.Length; loop++)
	    {
	        if (this.m_Testers[loop].play)
	        {
	            // Cleared before playing, so each tick of the box plays the sound once.
	            this.m_Testers[loop].play = false;

	            SingletonMonoBehaviour<FFPooledAudio.FFAudioPoolManager>.Instance.Play(this.m_Testers[loop].pool,
                    this.m_Testers[loop].sound);
	        }
	    }
	}
}
