/*
 * Shows the competition intro screen, waits five seconds of scaled game time in a coroutine, hides
 * the screen, then runs the optional completion callback.
 */
using System.Collections;
using UnityEngine;

public class CameraCompetitionIntroController : SingletonMonoBehaviour<CameraCompetitionIntroController>
{
    public void Begin(System.Action onComplete)
    {
        StartCoroutine(Sequence(onComplete));
    }

    IEnumerator Sequence(System.Action onComplete)
    {
        UISingletonScreen<CameraCompetitionIntroScreen>.Instance.ShowMenu();
        yield return new WaitForSeconds(5);
        UISingletonScreen<CameraCompetitionIntroScreen>.Instance.HideMenu();
        if (onComplete != null)
        {
            onComplete();
        }
    }
}
