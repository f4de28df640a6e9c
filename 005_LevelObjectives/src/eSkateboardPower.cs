public enum eSkateboardPower
{
    /// <summary>
    /// The only member is 0, so it is also the default.
    /// </summary>
    TrailEffect
}
