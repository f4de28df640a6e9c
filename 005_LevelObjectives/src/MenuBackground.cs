using UnityEngine;

/// <summary>
/// Marks the root of a menu background prefab, which MenuBackgroundController creates and destroys.
/// </summary>
public class MenuBackground : MonoBehaviour
{
}
