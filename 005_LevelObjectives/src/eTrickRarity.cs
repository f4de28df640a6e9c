public enum eTrickRarity
{
    /// <summary>
    /// Common is 0 and Legendary is 4. Inserting or reordering members shifts these numbers.
    /// </summary>
    Common,
    Uncommon,
    Rare,
    Epic,
    Legendary
}
