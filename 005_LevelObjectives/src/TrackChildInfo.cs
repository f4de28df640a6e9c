/*
 * Component holding one ignore flag; nothing here reads it.
 */
using UnityEngine;

public class TrackChildInfo : MonoBehaviour
{
    public bool ignore;
}
