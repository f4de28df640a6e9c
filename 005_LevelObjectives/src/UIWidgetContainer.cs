/*
 * Empty component, listed in the NGUI Interaction menu, with no behaviour.
 */
using UnityEngine;

[AddComponentMenu("NGUI/Interaction/Widget Container")]
public class UIWidgetContainer : MonoBehaviour {}
