/*
 * Lists the pack generators that CardPackManager searches by name. Validation rejects an empty
 * list.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Cards/Card Pack Manager Data")]
public class CardPackManagerData : ScriptableObject, ValidationUtility.IValidatable {
    #region Validation
    public void RunValidation() {
        // A null array throws NullReferenceException here instead of the ValidationException.
        if (m_CardPackGenerators.Length == 0) {
            throw new ValidationException(FSStrings.CardManagerRewardPackageEmpty, this);
        }
    }
    #endregion

    #region Exposed variables
    public CardPackGeneratorBase[] CardPackGenerators {
        get {
            return m_CardPackGenerators;
        }
    }
    [SerializeField]
    CardPackGeneratorBase[] m_CardPackGenerators;

    #endregion
}
