/*
 * Holds the skin and shade colours that a Climber load applies to the character segment materials.
 */
using UnityEngine;

public class CharacterSkinTint : MonoBehaviour
{
    public Color m_Colour;

    public Color m_ShadeColour;
}
