using UnityEngine;

/// <summary>
/// Scrolls an NGUI scroll view so the text caret of a UIInput stays inside the panel's clip region.
/// </summary>
public class FFUIInputScroll : MonoBehaviour
{

    [SerializeField]
    UIInput textArea;    //the text area of the UIInput
    [SerializeField]
    float initialOffsetX; //a value that allows us to make the arrow keys more responsive. Should be your UIPanel's absolute position

    [SerializeField]
    float initialOffsetY; //a value that allows us to make the arrow keys more responsive. Should be your UIPanel's absolute position

    [SerializeField]
    UIPanel scrollViewPanel;
    [SerializeField]
    UIScrollView scroll;

    //stored temp. values
    float cWMax;
    float cWMin;
    float cHMax;
    float cHMin;

    //visible region on UI
    float clipR;
    float clipL;
    float clipT;
    float clipB;

    private UITexture GetCaret()
    {
        return textArea.caret;
    }

    /// <summary>
    /// Finds the bounding box of the caret's vertices. The min and max sentinels stay in place when
    /// there is no caret or no vertices.
    /// </summary>
    private void UpdateCaretInfo(UITexture caret)
    {

        //we should reset all our info before updating any values incase the caret wasn't found.
        cWMax = float.MinValue;
        cWMin = float.MaxValue;
        cHMin = float.MaxValue;
        cHMax = float.MinValue;

        //if we didn't find any caret
        if (caret == null)
        {
            return;
        }

        //all we really need is the caret's verticies
        var v = caret.geometry.verts;

        //loop through the array to grab our values
        foreach (Vector3 point in v)
        {
            if (point.x > cWMax)
                cWMax = point.x;
            if (point.x < cWMin)
                cWMin = point.x;
            if (point.y > cHMax)
                cHMax = point.y;
            if (point.y < cHMin)
                cHMin = point.y;
        }

    }

    /// <summary>
    /// Builds the clip edges from the panel's finalClipRegion (x, y, width, height) minus the set
    /// offsets. The bottom edge lies below the top, at top minus height.
    /// </summary>
    private void UpdateClippingInfo()
    {

        //calculate the visible region
        //the numbers don't seem accurate directly
        clipL = scrollViewPanel.finalClipRegion.x - initialOffsetX;
        clipR = clipL + scrollViewPanel.finalClipRegion.z;
        clipT = scrollViewPanel.finalClipRegion.y - initialOffsetY;
        clipB = clipT + (scrollViewPanel.finalClipRegion.w * -1); //I don't know why, but y coordinates are negative
    }

    //For this example, we are assuming the user only use the arrow keys to move around. You can use other events to fit your needs.
    private void Update()
    {

        // Runs only while an NGUI input has focus and a key is held, so it does no work otherwise.
        if (!UICamera.inputHasFocus)
            return;

        if (!Input.anyKey)  //if we don't have any input, we don't really need to check
            return;

        UpdateScroll();
    }

    /// <summary>
    /// Can also be called directly, for example after the text changes in some other way.
    /// </summary>
    public void UpdateScroll()
    {

        //grab the caret and its info
        UITexture caret = GetCaret();
        UpdateCaretInfo(caret);

        //if we didn't find a caret
        if (cWMax == float.MinValue)
        {
            // No caret was found, so only the scrollbars are refreshed.
            scroll.UpdateScrollbars(true);
            return;
        }

        // if we did find the caret, update the visible region
        UpdateClippingInfo();

        //let's check for horizontal scrolling here
        if (cWMax > clipL && cWMax < clipR)
        {
            //caret is within horizontal view plane
        }
        else if (cWMax > clipR)
        {
            //caret is behind the horizontal view plane
            scroll.MoveRelative(new Vector3(clipR - cWMax, 0, 0));
        }
        else if (cWMin < clipL)
        {
            //caret is ahead of the horizontal view plane
            scroll.MoveRelative(new Vector3(clipL - cWMin, 0, 0));
        }

        //let's check for vertical scrolling here
        if (cHMin > clipT && cHMin < clipB)
        {
            //caret is within vertical view plane
        }
        else if (cHMin < clipB)
        {
            //caret is behind the vertical view plane
            scroll.MoveRelative(new Vector3(0, clipB - cHMin, 0));
        }
        else if (cHMax > clipT)
        {
            //caret is ahead of the vertical view plane
            scroll.MoveRelative(new Vector3(0, clipT - cHMax, 0));
        }

        // Scrollbars are refreshed after any move so they match the new position.
        scroll.UpdateScrollbars(true);
    }
}
