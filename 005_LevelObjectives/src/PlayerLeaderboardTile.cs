using SelnoRelClient.Daybrook;
using SelnoRelClient.Daybrook.FacebookClan;
using UnityEngine;

public class PlayerLeaderboardTile : MonoBehaviour
{
    #region SerializeFields

    [SerializeField] private UILabel m_Position;
    [SerializeField] private UILabel m_PlayerName;
    [SerializeField] private UILabel m_PlayerScore;
    [SerializeField] private UISprite m_Border;
    [SerializeField] private Color m_BorderColour;
    [SerializeField] private Color m_HighlightColour;

    [SerializeField]
    private FacebookPicture m_Avatar;

    #endregion

    //Set the display values for the tile
    public void SetDetails(PlayerLeaderboardEntry aInfo, bool aHighlight = false, bool aScrollsFB = false)
    {
        this.m_Position.text = aInfo.position.ToString() + ".";
        this.m_PlayerName.text = aInfo.name;
        this.m_PlayerScore.text = aInfo.score.ToString();

        if (false == aHighlight)
        {
            this.m_Border.color = this.m_BorderColour;
        }
        else
        {
            this.m_Border.color = this.m_HighlightColour;
        }


        // With no image URL the avatar keeps its previous state unless aScrollsFB hides it.
        if (false == string.IsNullOrEmpty(aInfo.image))
        {
            this.m_Avatar.gameObject.SetActive(true); 
            this.m_Avatar.showPictureAtUrl(aInfo.image);
        }
        else
        {
            // Scrolls FB doesn't always have the user's image. The placeholder avatar we are using doesn't work well as a place holder right now.
            if (aScrollsFB)
            {
                this.m_Avatar.gameObject.SetActive(false);
            }
        }
    }
}
