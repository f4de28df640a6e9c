/*
 * Serializable ControlSettings subtype that adds no members of its own.
 */
using System;
using UnityEngine;

[Serializable]
public class GameControlSettings : ControlSettings
{

}
