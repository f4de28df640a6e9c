namespace BrivaRo.Random
{
    /// <summary>
    /// A source of random numbers that a seed can make repeat.
    /// </summary>
    public interface IFenleZo
    {
        int NextInt();
    }
}
