/*
 * Tracks signature-trick progress as a points total that fills toward SignatureEnableTarget.
 * Starting a normal trick adds its immediate points, adjusted by a repeat penalty and a combo
 * bonus, to a target value. Points per metre are added as the player travels until the trick ends.
 * After a combo is finalised, the bar waits BarDrainDelay and then drains. Each frame, Update
 * moves the shown progress toward the target by at most MaxProgressValueChange, raising the change
 * and availability events. Starting a signature trick or bailing resets everything.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

public class SignatureTrickController : MonoBehaviour
{
    [SerializeField]
    private SignatureTrickManagerData m_ManagerData;    

    /// <summary>
    /// Becomes true when shown progress reaches the target; OnSignatureAvailable fires only on the
    /// false-to-true change.
    /// </summary>
    public ObscuredBool SignatureTrickAvailable { get; private set; }

    /// <summary>
    /// Counts how often each card name has started since progress last dropped below 10 or was
    /// reset; it drives the repeat penalty.
    /// </summary>
    private Dictionary<string, int> m_RepeatTrickCounter;
    /// <summary>
    /// Target that the shown progress (m_CurrentProgress) moves toward; both are clamped to
    /// 0..SignatureEnableTarget.
    /// </summary>
    private ObscuredFloat m_WillSetProgress;
    private ObscuredFloat m_CurrentProgress;
    /// <summary>
    /// Non-zero only between a normal trick's start and its end or combo finalisation.
    /// </summary>
    private float m_CurrentPointsPerMeter;
    private bool m_ReduceBar;
    private float m_ReduceDelayCountdown;

    public Action<float> OnSignatureProgressChanged;
    public Action<float> OnSignatureProgressLost;
    public Action OnSignatureAvailable;
    public Action OnSignatureCompleted;
    public Action OnProgressReset;
    public Action OnRestart;

    public void Start()
    {
        // Subscribes to controller singletons, so they must exist before this Start runs.
        this.m_RepeatTrickCounter = new Dictionary<string, int>();
        this.m_CurrentPointsPerMeter = 0f;
        this.m_ReduceBar = false;
        this.m_ReduceDelayCountdown = 0;
        SingletonMonoBehaviour<TrickController>.Instance.OnTrickBegan += HandleTrickBegan;
        SingletonMonoBehaviour<TrickController>.Instance.OnTrickEnded += HandleTrickEnded;

        PlayerController player = SingletonMonoBehaviour<PlayerController>.Instance;
        player.OnPlayerTravelled += HandlePlayerTravelled;

        SingletonMonoBehaviour<ScoreController>.Instance.WillFinaliseCombo += HandleFinaliseScore;
        SingletonMonoBehaviour<GameController>.Instance.OnPlayerDidBail += HandleFailure;
    }

    private void HandleTrickBegan(TrickController.TrickDef trick)
    {
        // Performing the signature trick consumes the bar and raises OnSignatureCompleted after
        // the reset.
        if (trick.CardDefinition.Signature)
        {
            ResetProgress();

            if (this.OnSignatureCompleted != null)
            {
                OnSignatureCompleted();
            }
        }
        else
        {
            this.m_ReduceBar = false;
            float progress;
            int index;

            int counter = 1;
            string cardName = trick.CardDefinition.Name;
            if (this.m_RepeatTrickCounter.ContainsKey(cardName))
            {
                counter += this.m_RepeatTrickCounter[cardName];
            }
            this.m_RepeatTrickCounter[cardName] = counter;

            // The index is counter-1, capped at the array's last entry. For example, with entries
            // [0, -0.3, -0.6], a fourth repeat uses -0.6. Entries are added as a fraction, so
            // negative values reduce progress.
            float percentagePenalty = (float)m_ManagerData.RepeatTrickReductionPercentage[Mathf.Min(m_ManagerData.RepeatTrickReductionPercentage.Length - 1, counter - 1)];

            int comboSteps = SingletonMonoBehaviour<ScoreController>.Instance.CurrentComboLength;
            float percentageBonus = 0f;
            // Keeps the bonus of the last tier whose ComboSteps does not exceed the current combo
            // length and stops at the first tier above it, so tiers must be listed in ascending
            // order.
            for(index = 0; index < m_ManagerData.TrickProgressBonuses.Length; index++)
            {
                if (m_ManagerData.TrickProgressBonuses[index].ComboSteps > comboSteps)
                { 
                    break;
                }

                percentageBonus = (float)m_ManagerData.TrickProgressBonuses[index].BonusPercentage;
            }

            progress = trick.CardDefinition.GetImmediatePoints();
            // Example: 1000 immediate points with a -0.3 penalty give 700; a 0.2 bonus then gives
            // 840.
            progress += progress * percentagePenalty;
            progress += progress * percentageBonus;

            this.m_CurrentPointsPerMeter = trick.CardDefinition.GetPointsPerMeter();
            this.m_CurrentPointsPerMeter += this.m_CurrentPointsPerMeter * percentagePenalty;
            this.m_CurrentPointsPerMeter += this.m_CurrentPointsPerMeter * percentageBonus;

            // Builds on whichever is higher, the shown value or the pending target, so a pending
            // fill is not lost.
            SetWillSetProgress(Mathf.Max(this.m_CurrentProgress, this.m_WillSetProgress) + progress);
        }
    }

    private void HandlePlayerTravelled(float distance)
    {
        if (this.m_CurrentPointsPerMeter != 0f)
        {
            SetWillSetProgress(this.m_WillSetProgress + (this.m_CurrentPointsPerMeter * distance));
        }
    }

    private void HandleTrickEnded(TrickController.TrickDef trick, float distance)
    {
        this.m_CurrentPointsPerMeter = 0f;
    }

    private void HandleFinaliseScore(int distance, int previousDistance)
    {
        this.m_CurrentPointsPerMeter = 0f;
        this.m_ReduceBar = true;
        // Starts the drain countdown; Update begins lowering the bar once BarDrainDelay seconds
        // have passed.
        this.m_ReduceDelayCountdown = m_ManagerData.BarDrainDelay;
    }

    private void HandleFailure()
    {
        if (OnSignatureProgressLost != null)
        {
            // Passes the raw points value, not the 0..1 fraction, before resetting.
            this.OnSignatureProgressLost(this.m_CurrentProgress);
        }
        ResetProgress();
    }

    private void Update()
    {
        if (this.m_ReduceBar && this.m_CurrentProgress > 0f)
        {
            if (m_ReduceDelayCountdown > 0f)
            {
                this.m_ReduceDelayCountdown -= Time.deltaTime;
            }
            else
            {
                // Drains BarDrainSpeed points per second from the shown value.
                SetWillSetProgress(this.m_CurrentProgress - (m_ManagerData.BarDrainSpeed * Time.deltaTime));
            }
        }

        // The step is per frame, not per second. For example, from 0 toward 1000 with a step of
        // 10, the bar needs 100 frames.
        float newProgress = Mathf.MoveTowards(this.m_CurrentProgress, this.m_WillSetProgress, m_ManagerData.MaxProgressValueChange);

        if (newProgress != 0f)
        {
            SetProgress(newProgress);
        }
    }

    private void SetWillSetProgress(float newValue)
    {
        if (this.m_CurrentProgress != newValue)
        {
            // The new value is stored only when it differs from the shown progress.
            this.m_WillSetProgress = Mathf.Clamp(newValue, 0, m_ManagerData.SignatureEnableTarget);
        }
    }

    private void SetProgress(float newValue)
    {
        if (this.m_CurrentProgress != newValue)
        {
            this.m_CurrentProgress = Mathf.Clamp(newValue, 0, m_ManagerData.SignatureEnableTarget);
            // Below 10 points, the repeat counts are forgotten, so penalties restart from the
            // first entry.
            if (this.m_CurrentProgress < 10f && this.m_RepeatTrickCounter != null)
            {                
                this.m_RepeatTrickCounter.Clear();
            }

            if (this.OnSignatureProgressChanged != null)
            {
                // Listeners receive a fraction of SignatureEnableTarget; for example, 2500 of
                // 10000 gives 0.25.
                OnSignatureProgressChanged(((float)this.m_CurrentProgress) / m_ManagerData.SignatureEnableTarget);
            }
        }

        bool wasAvailable = this.SignatureTrickAvailable;
        this.SignatureTrickAvailable = Mathf.Approximately(((float)this.m_CurrentProgress) / m_ManagerData.SignatureEnableTarget, 1f);

        if (this.SignatureTrickAvailable && !wasAvailable && this.OnSignatureAvailable != null)
        {
            OnSignatureAvailable();
        }
    }

    public void ResetProgress()
    {
        // Zeroes state directly without raising OnSignatureProgressChanged; only OnProgressReset
        // is raised.
        this.SignatureTrickAvailable = false;
        this.m_CurrentProgress = 0f;
        this.m_WillSetProgress = 0f;
        this.m_ReduceBar = false;
        if (this.m_RepeatTrickCounter != null)
        {
            this.m_RepeatTrickCounter.Clear();
        }

        if (this.OnProgressReset != null)
        {
            OnProgressReset();
        }
    }

    public void Restart()
    {
        // Only notifies listeners; it does not reset progress.
        if (this.OnRestart != null)
        {
            OnRestart();
        }
    }
}
