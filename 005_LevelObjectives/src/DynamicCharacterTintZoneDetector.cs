using System.Collections;
using UnityEngine;


/// <summary>
/// Detects when the player goes into a DynamicTintZone and changes the color accordingly.
/// </summary>
[RequireComponent(typeof(SphereCollider))]
public class DynamicCharacterTintZoneDetector : MonoBehaviour
{
    #region Editor Data
    /// <summary>
    /// The DynamicTintZone.TintName that will be used when the player is not in any TintZones.
    /// </summary>
    [SerializeField]
    string m_DefaultName = "Default";

    /// <summary>
    /// The MaterialTintColours will gradually change over this many seconds, when transitioning from one color to another.
    /// </summary>
    [SerializeField]
    float m_TransitionTime = 0.25f;
    #endregion

    #region Data
    /// <summary>
    /// This counts the tint zones the player is currently inside. Overlapping zones keep the first
    /// zone's tint until all of them are left.
    /// </summary>
    int numColourHooks = 0;
    SphereCollider m_Collider;
    // current colour on the material tint
    Color m_MyColour = Color.red;

    Coroutine m_CoTintingRoutine;
    #endregion

    #region Lifecycle
    void Start()
    {
        m_Collider = GetComponent<SphereCollider>();

        // Start subscribes to GameController events and nothing here unsubscribes.
        GameController.Instance.OnLevelDidEnd += ResetTint;
        GameController.Instance.OnLevelWillStart += HandleOnLevelWillStart;
    }

    void HandleOnLevelWillStart()
    {
        // If a level starts while the player is already inside a zone, that zone's tint is kept
        // instead of resetting to the default.
        if(numColourHooks == 0)
        {
            SetColourByName(m_DefaultName, false);
        }
    }
    #endregion

    #region Private
    /// <summary>
    /// Set the tint colour based on its name
    /// default is used if name is not found
    /// </summary>
    /// <param name="name">Name of the material tint</param>
    /// <param name="animate">if true, interpolate to it</param>
    void SetColourByName(string name, bool animate)
    {
        MaterialTint tint;
        if (SingletonMonoBehaviour<EffectsManager>.Instance.CurrentEffect.GetMaterialTint(name, out tint))
        {
            SetColour(tint.Color, animate ? m_TransitionTime : 0f);
        }
        else
        {
            // On a lookup failure the tint is left unchanged, and the error is only logged.
            MoonBug.LogError (string.Format("MaterialTint {0} not found in {1}", name, SingletonMonoBehaviour<EffectsManager>.Instance.CurrentEffect.effectName), Application.isEditor);
        }
    }

    void SetColour(Color color, float transitionTime)
    {
        // interrupt any coroutine that is already running
        if (m_CoTintingRoutine != null)
        {
            StopCoroutine(m_CoTintingRoutine);
            m_CoTintingRoutine = null;
        }

        if (transitionTime > 0f)
            m_CoTintingRoutine = StartCoroutine(CoTransition(m_MyColour, color, transitionTime));
        else
            SetColour(color);
    }

    /// <summary>
    /// Lerp from current colour to the target colour over time
    /// </summary>
    /// <param name="from">From.</param>
    /// <param name="to">To.</param>
    /// <param name="time">Time.</param>
    IEnumerator CoTransition(Color from, Color to, float time)
    {
        float startTime = Time.time;
        // Timing uses Time.time, so it scales with timeScale. A timeScale of 0 stalls the fade.
        yield return new WaitForEndOfFrame();

        while(true)
        {
            var runTime = Time.time - startTime;
            // With a 0.25 s transition, 0.1 s elapsed gives a 40% blend.
            var percent = Mathf.Clamp01(runTime / time);
            SetColour(EffectsState.LerpColour(from, to, percent, true));

            if(runTime >= time)
            {
                // The exact target colour is applied at the end, whatever the last lerp step
                // produced.
                SetColour(to);
                yield break;
            }
            yield return new WaitForEndOfFrame();
        }
    }

    void SetColour(Color color)
    {
        m_MyColour = color;
        CharacterManager_Valteria.Instance.SetTints(m_MyColour, m_MyColour);
    }
    #endregion

    #region Event Handlers
    public void OnTriggerEnter(Collider collider)
    {
        if (collider.CompareTag(Utility.TagEvent))
        {
            var tintZone = collider.GetComponent<DynamicCharacterTintZone>();
            if (tintZone)
            {
                numColourHooks++;
                if (numColourHooks == 1)
                {
                    // Only the transition from 0 to 1 zones changes the colour. Entering a second
                    // zone while inside one does nothing.
                    SetColourByName(tintZone.TintName, true);
                }
            }
            else
            {
                MoonBug.LogError("DynamicTintZone missing for event trigger" + collider.name, Application.isEditor);
            }
        }
    }
    public void OnTriggerExit(Collider collider)
    {
        if (collider.CompareTag(Utility.TagEvent))
        {
            var tintZone = collider.GetComponent<DynamicCharacterTintZone>();
            if (tintZone)
            {
                numColourHooks = Mathf.Max(0, numColourHooks - 1);
                // Only leaving the last zone restores the default colour.
                if (numColourHooks == 0)
                {
                    SetColourByName(m_DefaultName, true);
                }
            }
            else
            {
                MoonBug.LogError("DynamicTintZone missing for event trigger" + collider.name, Application.isEditor);
            }
        }
    }
    #endregion

    #region Public
    public void ResetTint()
    {
        // The count is forced to 0; exit events for zones entered before the reset cannot take it
        // below 0.
        numColourHooks = 0;
        SetColourByName(m_DefaultName, false);
    }
    #endregion
}
