/*
 * Plays a camera tour of the level's open objectives: each objective's intro cameras are shown in
 * turn while an intro screen displays that objective, then the screen is hidden and a callback
 * runs. Begin starts one coroutine and keeps its handle, which the wrapped callback clears, so
 * only one tour can run at a time. A tap ends the current objective's cameras, and holding past a
 * threshold ends the whole tour. Missing cameras are logged before the tour starts and skipped
 * while it plays.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BrivaRo.DesignPatterns.ServiceLocators;

public class CameraObjectiveIntroController : SingletonMonoBehaviour<CameraObjectiveIntroController>
{
    Coroutine m_coroutine;
    [SerializeField]
    float m_CameraTime = 2f;

    [SerializeField]
    float m_HoldToSkipAllTime = 1f;

    public void Begin(System.Action onComplete)
    {
        // A second call while the handle is set throws; only the completion wrapper below clears
        // the handle.
        if (m_coroutine != null)
            throw new System.Exception("A objective intro sequence has already begun");

        m_coroutine = StartCoroutine(Sequence(() =>
        {
            m_coroutine = null;
            if (onComplete != null)
                onComplete();
        }));
    }

    IEnumerator Sequence(System.Action onComplete)
    {
        // Starts on the next frame, so Begin has stored the handle before a sequence with no
        // camera to show completes and clears it.
        yield return null;
        UISingletonScreen<CameraObjectiveIntroScreen>.Instance.ShowMenu();
        SingletonMonoBehaviour<GameController>.Instance.SetCameraBehaviour("Cinematic", false);

        // The behaviour is read back after the switch above, and the loop drives its position,
        // rotation and field of view directly each frame.
        var cam = SingletonMonoBehaviour<CameraController>.Instance.CurrentBehaviour as CameraBehaviourLevelIntro;

        var objectiveMgr = (LevelObjectives.LevelObjectiveMgr)ServiceLocator.Instance.GetService<LevelObjectives.LevelObjectiveMgr>();
        // The objectives are copied into a new list, so the tour iterates its own snapshot.
        var objectives = new List<LevelObjectives.LevelObjectiveInstance>(objectiveMgr.GetLoadedObjectives());

        // This only logs missing cameras and leaves the list unchanged.
        ProcessAndCacheCameraTrackObjectData(ref objectives);

        bool skipped = false;
        for (int i = 0; i < objectives.Count; i++)
        {
            if (skipped)
                break;
            var objective = objectives[i];
            if (objective.IsComplete || objective.IsHidden) // If an objective is already complete, skip it by default to not have overlap
            {
                continue;
            }

            // Reset for each objective; the release handler sets it, which ends this objective's
            // remaining cameras at the next check.
            bool skippedCurrent = false;
            if (objective.Definition.IntroCameras.Length == 0)
                continue;
            var cameras = objective.GetIntroCameras();
            for (int c = 0; c < cameras.Count; c++)
            {
                if (skipped || skippedCurrent)
                    break;

                var camInfo = cameras[c];
                float waitTime = m_CameraTime;
                var ctov = SingletonMonoBehaviour<CameraTrackObjectMgr>.Instance.FindCamera(camInfo.CameraIdentifier);

                if (ctov == null)
                {
                    Debug.LogError(string.Format("Cannot find intro camera={0} for objective={1}", camInfo.CameraIdentifier, objective.Definition.name), objective.Definition);
                    continue;
                }

                // A new handler is made for each camera, and its release subscription is removed
                // after the wait loop, even when that loop ends through a skip.
                var touchPress = new TouchPressHandler();
                TouchPressHandler.TouchReleased onReleased = (sender, timeHeld, distMoved) => skippedCurrent = true;
                touchPress.OnTouchReleased += onReleased;

                while (waitTime > 0f)
                {
                    // Time counts down only while the intro screen is on top and no UI transition
                    // is running; otherwise the handler's CancelHold is called.
                    bool isCorrectScreen = UIScreenBase.TopScreen == UISingletonScreen<CameraObjectiveIntroScreen>.Instance && !SingletonMonoBehaviour<UI>.Instance.IsAnyTransitionActive;
                    if (isCorrectScreen)
                    {
                        // ShowObjective runs only when the displayed objective changes, not on
                        // every frame.
                        if (UISingletonScreen<CameraObjectiveIntroScreen>.Instance.CurrentObjective != objective)
                            UISingletonScreen<CameraObjectiveIntroScreen>.Instance.ShowObjective(objective);

                        waitTime -= Time.deltaTime;

                        // A hold longer than m_HoldToSkipAllTime sets skipped, which also breaks
                        // the camera and objective loops.
                        if (touchPress.IsPressed && touchPress.HeldTime > m_HoldToSkipAllTime)
                        {
                            skipped = true;
                            break;
                        }

                        if (skippedCurrent)
                            break;
                    }
                    else
                    {
                        touchPress.CancelHold();
                    }

                    // This runs on every frame, even while the screen is covered, so the view
                    // stays pinned to the track camera and the shake gets the remaining time.
                    cam.PerformShake(waitTime);

                    cam.position = ctov.transform.position;
                    cam.rotation = ctov.transform.rotation;
                    cam.fieldOfView = ctov.Data.FieldOfView;

                    touchPress.Update();

                    yield return null;
                }
                touchPress.OnTouchReleased -= onReleased;
            }
        }

        // The completion callback here is the wrapper from Begin, which clears the handle before
        // it calls the caller's callback.
        UISingletonScreen<CameraObjectiveIntroScreen>.Instance.ClearObjective();
        UISingletonScreen<CameraObjectiveIntroScreen>.Instance.HideMenu();
        if (onComplete != null)
        {
            onComplete();
        }
    }

    /// <summary>
    /// Returns nothing and changes nothing; it only logs each intro camera that FindCamera cannot
    /// find, with the loaded level's name.
    /// </summary>
    void ProcessAndCacheCameraTrackObjectData(ref List<LevelObjectives.LevelObjectiveInstance> objectives)
    {
        //
        // Checks that every intro camera of the loaded objectives can be found in the level, and logs an error for each missing one
        //
        for (int i = 0; i < objectives.Count; i++)
        {
            var cameras = objectives[i].Definition.IntroCameras;
            for (int c = 0; c < cameras.Length; c++)
            {
                var camInfo = cameras[c];
                var ctov = SingletonMonoBehaviour<CameraTrackObjectMgr>.Instance.FindCamera(camInfo.CameraIdentifier);

                if (ctov == null)
                {
                    Debug.LogError(string.Format("Cannot find intro camera={0} in level={1} for objective={2}", camInfo.CameraIdentifier, SingletonMonoBehaviour<GameController>.Instance.TrackController.LoadedLevel.name, objectives[i].Definition.name), objectives[i].Definition);
                }
            }           
        }
    }
}
