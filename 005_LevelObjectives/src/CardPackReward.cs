/*
 * An objective reward that grants a pack of m_PackSize cards drawn from CardManager, shown as one
 * item with the configured colour and the bronze pack label.
 */
using UnityEngine;
using SelnoRelClient.Store;

public class CardPackReward : BaseObjectiveReward
{
    [SerializeField]
    private string m_CardPackStoreId = null;
    [SerializeField]
    private int m_PackSize = 0;
    [SerializeField]
    private Color m_Colour = new Color(0, 0, 0, 0);

    public override void PrepareReward()
    {
        // Do nothing atm
    }

    public override CardDefinition[] CollectReward()
    {
        CardDefinition[] rewards = CardManager.Instance.GetNextCardPack(m_PackSize, true);

        return rewards;
    }

    public override int GetRewardItemCount() { return 1; }
    public override UnityEngine.Color GetRewardColour() { return m_Colour; }
    public override string GetRewardLocalisation()
    {
        // The same bronze key is returned whatever the pack size or store id.
        return LocalisationEnum.CardPackBronze.ToString();
    }
}
