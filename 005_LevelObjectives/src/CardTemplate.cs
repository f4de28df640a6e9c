using System;
using UnityEngine;
using SelnoRelClient.Store.Core;

#if UNITY_EDITOR
using UnityEditor;
using SelnoRelClient.Store;
#endif

public class CardTemplate : MonoBehaviour
{
    public UILabel Title = null;
    public UILabel Multiplier = null;
    public UILabel Description = null;
    public UISprite Sprite = null;

    public UISprite FeatureSprite = null;

    public UISprite[] TintableObjects = new UISprite[0];

    public GameObject Shadow = null;

    public GameObject LockedOverlay = null;

    public GameObject EquippedOverlay = null;

    [SerializeField]
    public Transform m_ProgressBarAnchor = null;

    [SerializeField]
    public UISprite m_ForegroundSprite = null;

    [SerializeField]
    public GameObject m_CircleHighlight = null;
    [SerializeField]
    public GameObject m_SquareHighlight = null;
    [SerializeField]
    public GameObject m_DiamondHighlight = null;
    [SerializeField]
    public GameObject m_SignatureOverlay = null;

    #region Trick Card Type
    [SerializeField]
    private GameObject m_TrickTypeIcon = null;
    [SerializeField, Header("Sprites")]
    private UISprite m_AirSprite = null;
    [SerializeField]
    private UISprite m_GrindSprite = null;
    #endregion

    [SerializeField, Header("~ Debug ~")]
    private CardDefinition m_Definition;

    public CardDefinition Definition { get { return m_Definition; } private set { m_Definition = value; } }

    public Action<CardTemplate> OnTapped = null;

    public void UICallback_OnTapped()
    {
        if (OnTapped != null)
        {
            OnTapped(this);
        }
    }


    public void SetDefinition(CardDefinition definition, bool ownedCard = false)
    {
        Definition = definition;

        if (Definition as TrickCardDefinition != null && (Definition as TrickCardDefinition).Upgradable)
        {
            UpdateCardUpgradeSprite();
        }
        
        if(Title != null)
        {
		    if (Definition.IsMultiCardTemplate)
		    {
				Title.text = string.Format(LocalisationManager.Instance.GetLocalisation(Definition.CardText), LocalisationManager.Instance.GetLocalisation(Definition.MultiCardName.CardText));
			} else
		    {
                Title.text = LocalisationManager.Instance.GetLocalisation(Definition.CardText);
            }

            TransformSprite(Title.transform, Definition.TextTranform,false);
        }

        if (m_ForegroundSprite != null)
        {
            TransformSprite(m_ForegroundSprite.transform, Definition.SpriteTransform,false);


            if (!string.IsNullOrEmpty(Definition.ForegroundSprite))
            {
                if (UI.Instance.FindSpriteAtlas(Definition.ForegroundSprite) == null)
                {
                    Debug.LogError(string.Format("Missing atlas for sprite name: {0} on asset: {1} - {2}", Definition.ForegroundSprite, Definition.Name, Definition.name), Definition);
                }

                if (UI.Instance.SetSprite(m_ForegroundSprite, Definition.ForegroundSprite))
                {
                    UISpriteData ForeSource = null;
                    float aspectRatio = m_ForegroundSprite.aspectRatio;
                    int atlasIndex;
                    for (atlasIndex = 0; atlasIndex < UI.Instance.m_AtlasList.Length; ++atlasIndex)
                    {
                        ForeSource = UI.Instance.m_AtlasList[atlasIndex].GetSprite(Definition.ForegroundSprite);
                        if (ForeSource != null)
                        {
                            aspectRatio = ForeSource.width / (float)ForeSource.height;
                            m_ForegroundSprite.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
                            m_ForegroundSprite.aspectRatio = aspectRatio;
                            m_ForegroundSprite.width += 1;
                            m_ForegroundSprite.width -= 1;
                            break;
                        }
                    }
                }

            }
            
        }

        if (Multiplier != null)
        {

            if (Definition.Category == CardDefinition.CardCategory.Perk)
            {
                Multiplier.text = "2";
            } else
            {
                Multiplier.text = string.Empty;
            }

        }

        if (FeatureSprite != null && !string.IsNullOrEmpty(Definition.FeatureSprite))
        {
            FeatureSprite.atlas = UI.Instance.FindSpriteAtlas(Definition.FeatureSprite);
            FeatureSprite.spriteName = Definition.FeatureSprite;
            TransformSprite(FeatureSprite.transform, Definition.FeatureSpriteTranform,false);
            FeatureSprite.gameObject.SetActive(true);
        }
        else if (FeatureSprite != null)
        {
            FeatureSprite.gameObject.SetActive(false);
        }

        if (Description != null)
        {
            Description.text = LocalisationManager.Instance.GetLocalisation(string.Format("{0}_DESCRIPTION", Definition.CardText));
        }

        if(LockedOverlay)
        {
            LockedOverlay.SetActive(!ownedCard);
        }

        // Set icon for air or grind
        if (m_AirSprite && m_GrindSprite)
        {
            TrickCardDefinition trickCardDefinition = Definition as TrickCardDefinition;
            if (trickCardDefinition)
            {
                if (trickCardDefinition.LoadoutCategory == eLoadoutCategory.Air || trickCardDefinition.LoadoutCategory == eLoadoutCategory.Grind)
                {
                    if (trickCardDefinition.TrickData)
                    {
                        TrickData.TrickType type = trickCardDefinition.TrickData.Type;
                        m_AirSprite.gameObject.SetActive(type == TrickData.TrickType.Air);
                        m_GrindSprite.gameObject.SetActive(type == TrickData.TrickType.Grind);
                        m_TrickTypeIcon.SetActive(true);

                        // Hack to get perk icon to not display on manuals.
                        if ( type == TrickData.TrickType.Manual)
                        {
                            m_TrickTypeIcon.SetActive(false);
                        }
                    }
                    else
                    {
                        Debug.LogError(string.Format("Cannot resolve trick type for card definition {0}", Definition.name), gameObject);
                    }
                }
                else
                {
                    m_TrickTypeIcon.SetActive(false);
                }
            }
            else
            {
                Debug.LogWarning(string.Format("CardTemplate {0} is checking for card definition {1} but can't find it", name, Definition.name), gameObject);
            }
        }
    }

    private void TransformSprite(Transform sprite, CardDefinition.Transform tranform,bool offset, float scale = 1f)
    {
        sprite.localPosition += tranform.Position;
        sprite.Rotate(tranform.Rotation);
        sprite.localScale = Vector3.Scale(sprite.localScale, tranform.Scale);
    }

    public void Reward()
    {
        switch ((int)Definition.MultiCardType)
        {
            case 0: break;
            case 1: break;
            case 2: break;
        }
    }

    public void SendMessage_CardEquipped()
    {
        if (EquippedOverlay != null)
        {
            EquippedOverlay.SetActive(CardManager.Instance.IsPlayerWearing(Definition));
        }
    }
    
    public void Equip()
    {
        if (Definition.StoreID <= 0)
        {
            // No store item
        }
        else
        {
            switch (Definition.Category)
            {
                case CardDefinition.CardCategory.Board:
                    StoreItem skateboardItem = StoreManager.instance.StoreFrontCollection.GetStoreItem(Definition.StoreID);
                    CharacterManager.Instance.ChangeItem("board", skateboardItem.Name);

                    User.Instance.SetSetting("board", skateboardItem.Name);

                    if (EquippedOverlay == null)
                    {
                        Debug.LogError("No Equipped Overlay On Card: " + Definition.Name, this);
                    }                    
                    break;

                case CardDefinition.CardCategory.Character:
                    StoreItem characterItem = StoreManager.instance.StoreFrontCollection.GetStoreItem(Definition.StoreID);
                    CharacterManager.Instance.ChangeItem("character", characterItem.Name);

                    User.Instance.SetSetting("equippedCharacter", characterItem.Name);

                    CharacterManager.Instance.ChangeItem("outfit", characterItem.Name);

                    User.Instance.SetSetting("equippedOutfit", characterItem.Name);

                    CharacterManager.Instance.ChangeItem("accessory", characterItem.Name);

                    User.Instance.SetSetting("equippedAccessory", characterItem.Name);
                  

                    if (EquippedOverlay == null)
                    {
                        Debug.Log("No Equipped Overlay On Card: " + Definition.Name, this);
                    }
                    break;
            }
        }
    }

    #region Card upgrading

    void UpdateCardUpgradeSprite()
    {
        Color cardColour;

        eTrickRarity trickRarity = ( Definition as TrickCardDefinition).TrickRarity;
        switch( trickRarity )
        {
            case eTrickRarity.Common: cardColour = RarityColourManager.Instance.CommonColours.LightColour;break;
            case eTrickRarity.Uncommon: cardColour = RarityColourManager.Instance.UncommonColours.LightColour;break;
            case eTrickRarity.Rare: cardColour = RarityColourManager.Instance.RareColours.LightColour;break;
            case eTrickRarity.Epic: cardColour = RarityColourManager.Instance.EpicColours.LightColour;break;
            case eTrickRarity.Legendary: cardColour = RarityColourManager.Instance.LegendaryColours.LightColour;break;
            default: cardColour = Color.white; break;
        }

		for (int i = 0; i < TintableObjects.Length; ++i)
		{
			TintableObjects[i].color = cardColour;
		}
	}
    #endregion
}
