/*
 * Menu-creatable variant that behaves exactly like the linear transfer.
 */
using UnityEngine;
using UnityEngine.Serialization;

[CreateAssetMenu(menuName = "QPS/Stepped Transfer")]
public class qpsSteppedTransfer : qpsLinearTransfer { }
