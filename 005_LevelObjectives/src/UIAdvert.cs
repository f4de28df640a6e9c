using UnityEngine;
using System.Collections;

/// <summary>
/// Ad callback with no parameters, used for adverts where we only want to display a 'leaving the app' prompt
/// </summary>
public class UIAdvert : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
    }

    /// <summary>
    /// The adcolony callback.
    /// </summary>
    public void AdColonyCallback()
    {
    }
    /// <summary>
    /// The chartboost callback.
    /// </summary>
    public void ChartboostCallback()
    {
    }
    /// <summary>
    /// The flurry banner callback.
    /// </summary>
    public void FlurryBannerCallback()
    {
    }
    /// <summary>
    /// The flurry full callback.
    /// </summary>
    public void FlurryFullCallback()
    {
    }
    /// <summary>
    /// The tap joy callback.
    /// </summary>
    public void TapJoyCallback()
    {
    }

    /// <summary>
    /// The vungle callback.
    /// </summary>
    public void VungleCallback()
    {
    }

    void VungleEvents(string eventName)
    {
    }

    /// <summary>
    /// Only used to update internal variables
    /// </summary>
    /// <returns>The callback home.</returns>
    IEnumerator VungleCallback_Home()
    {
        // The wait only happens if the coroutine is started with StartCoroutine. Calling the
        // method directly just creates the iterator and nothing runs.
        yield return new WaitForSeconds(6f);
    }

    /// <summary>
    /// Only used to update internal variables
    /// </summary>
    /// <returns>The callback store.</returns>
    IEnumerator VungleCallback_Store()
    {
        // Same six-second wait as the home variant. It has to be run through StartCoroutine.
        yield return new WaitForSeconds(6f);
    }
}
