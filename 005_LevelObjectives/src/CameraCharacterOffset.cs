/*
 * Maps character names to camera offsets set in the Inspector, and looks them up by a linear scan
 * of a serialized array.
 */
using System;
using UnityEngine;

public class CameraCharacterOffset : MonoBehaviour
{

    [Serializable]
    public class OffsetData
    {
        public string m_CharacterName;
        public Vector3 m_CharacterOffset = Vector3.zero;
    }


    [SerializeField]
    private OffsetData[] m_Offsets;

    public Vector3 GetOffset(string charName)
    {
        if (!string.IsNullOrEmpty(charName) && m_Offsets != null)
        {
            for (int i = 0; i < m_Offsets.Length; ++i)
            {
                // The match is exact and case-sensitive, null entries are skipped, and if a name
                // repeats the first matching entry wins.
                if (m_Offsets[i] != null && string.Equals(m_Offsets[i].m_CharacterName, charName))
                {
                    return m_Offsets[i].m_CharacterOffset;
                }
            }
        }

        // This is reached for a null or empty name, a null array or no match, and the caller gets
        // a zero offset instead of an exception.
        Debug.LogError("CameraCharacterOffset:GetOffset - Unable to find offset for character = " + (charName ?? "NULL"));
        return Vector3.zero;
    }
    
}
