using UnityEngine;

// Triple duty - 1) designers use to group the track pieces together, 2) "compiled" internally from 1 and used to parse the piece 
// in a linear-chunk manner (no multidimensional or branching designs allowed), 3) non-monobehavior serializable part of compiled 
// prefabs which the game reads to know what chunks are contained within the prefab in play.
public class TrackSectionListData : MonoBehaviour 
{
    /// <summary>
    /// The designer's grouping of sections, read in linear order with no branching.
    /// </summary>
    public TrackSectionData[] sections;
    public int repeatListCount = 0;
}
