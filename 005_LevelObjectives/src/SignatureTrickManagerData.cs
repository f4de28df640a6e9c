/*
 * Tuning asset for SignatureTrickController: repeat penalties, combo bonus tiers (ComboSteps
 * ascending), per-frame progress step, drain delay and speed, and the total that unlocks the
 * signature trick.
 */
using System;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

[CreateAssetMenu(menuName = "Signature Trick/Signature Trick Manager Data")]
public class SignatureTrickManagerData : ScriptableObject
{
    public ObscuredFloat[] RepeatTrickReductionPercentage;
    public TrickComboBonus[] TrickProgressBonuses;

    public ObscuredFloat MaxProgressValueChange = 10;
    public ObscuredFloat BarDrainDelay = 2f;
    public ObscuredFloat BarDrainSpeed = 1000f;
    public ObscuredFloat SignatureEnableTarget = 10000f;

    [Serializable]
    public struct TrickComboBonus
    {
        public ObscuredInt ComboSteps;
        public ObscuredFloat BonusPercentage;
    }
}
