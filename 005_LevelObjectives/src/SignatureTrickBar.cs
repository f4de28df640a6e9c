/*
 * Shows signature-trick progress as a bar with an animated card. It subscribes in Start to
 * SignatureTrickController and TrickController events. Each event sets the bar value and alpha,
 * then calls SetState, which fires one Animator trigger per state change. A failed trick starts a
 * short cooldown, during which requests to switch to the no-glow state are dropped, so the flash
 * animation is not cut off.
 */
using UnityEngine;
using System.Collections;
using FFPooledAudio;

public class SignatureTrickBar : MonoBehaviour
{
    [SerializeField]
    private UIProgressBar m_TrickBar;

    [SerializeField]
    private SignatureTrickController m_SignatureController;

    [SerializeField]
    private Animator m_Animator;

    [SerializeField]
    private FFSoundMarker m_EmptySignatureBarAudio;
    [SerializeField]
    private FFSoundMarker m_SuccessfulSignatureAudio;

    /// <summary>
    /// Starts at 0, which matches no state constant, so the first SetState in Start always fires
    /// the Hide trigger.
    /// </summary>
    private int m_CurrentState;
    private float m_StateTime;
    /// <summary>
    /// Length in seconds of the window after a failed trick during which no-glow requests are
    /// ignored.
    /// </summary>
    private float m_GreenCooldown = 0.3f;

    void Start()
    {
        m_SignatureController.OnSignatureProgressChanged += HandleProgressChange;
        m_SignatureController.OnSignatureAvailable += HandleReady;
        m_SignatureController.OnSignatureProgressLost += HandleProgressLost;
        m_SignatureController.OnSignatureCompleted += EndSuccessfulSignature;
        m_SignatureController.OnRestart += HandleRestart;
        SingletonMonoBehaviour<TrickController>.Instance.OnSignatureTrickFailed += TrickFailed;

        SetState(CARD_NO_SIG_STATE, true);
    }

    void OnEnable()
    {
        // After a short delay, re-applies the glossy or no-glow state that matches the bar's
        // current fill.
        StartCoroutine(ClearFlash());
    }

    void OnDisable()
    {
        SetState(CARD_NO_SIG_STATE, true);
    }

    void Update()
    {
        if (m_StateTime > 0)
        {
            m_StateTime -= Time.deltaTime;
        }
    }

    private IEnumerator ClearFlash()
    {
        yield return new WaitForSeconds(0.05f);

        if (m_TrickBar.value == 1f)
        {
            SetState(CARD_GLOSSY_STATE, true);
        }
        else
        {
            SetState(CARD_NO_GLOW_STATE, true);
        }
    }

    private void HandleProgressChange(float newProgress)
    {
        m_TrickBar.value = Mathf.Clamp01(newProgress);
        // Alpha reaches full at 10% progress; for example, progress 0.05 gives alpha 0.5.
        m_TrickBar.alpha = Mathf.Clamp01(newProgress / 0.1f);

        // Only an exactly full bar shows glossy; any other value requests no-glow, which is
        // suppressed during the failure cooldown.
        if (newProgress == 1f)
        {
            SetState(CARD_GLOSSY_STATE, true);

        }
        else {
            SetState(CARD_NO_GLOW_STATE, true);

        }
    }

    private void HandleReady()
    {
        SetState(CARD_GLOSSY_STATE, true);
    }

    private void HandleProgressLost(float previousProgress)
    {
        m_TrickBar.value = 0f;
        m_TrickBar.alpha = 0f;
        SetState(CARD_EMPTY_STATE, false);
        m_EmptySignatureBarAudio.Play();
    }

    private void EndSuccessfulSignature()
    {
        m_TrickBar.value = 0;
        m_TrickBar.alpha = 0;


        SetState(CARD_CLEAR_STATE, false);
        m_SuccessfulSignatureAudio.Play();
    }

    private void HandleRestart()
    {
        m_TrickBar.value = 0;
        m_TrickBar.alpha = 0;
        SetState(CARD_NO_GLOW_STATE, true);
    }

    private void TrickFailed(TrickController.TrickDef trick)
    {
        SetState(CARD_FLASH_STATE, false);
        // Starts the cooldown after triggering the flash; Update counts it down.
        m_StateTime = m_GreenCooldown;
    }

    private void SetState(int state, bool clearStateTime)
    {
        // Repeated requests for the current state are ignored, except the flash, which replays on
        // every failed trick.
        if (m_CurrentState != state || state == CARD_FLASH_STATE)
        {
            if (m_StateTime > 0f && state == CARD_NO_GLOW_STATE)
            {
                return;
            }

            m_CurrentState = state;
            switch (state)
            {
                case CARD_GLOSSY_STATE:
                    m_Animator.SetTrigger("Ready");
                    break;

                case CARD_EMPTY_STATE:
                    m_Animator.SetTrigger("Empty");
                    break;

                case CARD_FLASH_STATE:
                    m_Animator.SetTrigger("Trick");
                    break;

                case CARD_CLEAR_STATE:
                    m_Animator.SetTrigger("Clear");
                    break;

                case CARD_NO_GLOW_STATE:
                    m_Animator.SetTrigger("Deactivate");
                    break;

                // CARD_NO_SIG_STATE and any unknown value fall through to the Hide trigger.
                default:
                    m_Animator.SetTrigger("Hide");
                    break;
            }
        }
    }

    const int CARD_NO_SIG_STATE = -1;
    const int CARD_GLOSSY_STATE = 500;
    const int CARD_EMPTY_STATE = 510;
    const int CARD_FLASH_STATE = 520;
    const int CARD_CLEAR_STATE = 530;
    const int CARD_NO_GLOW_STATE = 540;
}
