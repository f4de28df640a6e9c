namespace BrivaRo.Adverts
{
    /// <summary>
    /// How the showing of an advert ended.
    /// </summary>
    public enum AdvertDisplayResult
    {
        /// <summary>
        /// Watched to the end.
        /// </summary>
        Finished,
        Failed,
        /// <summary>
        /// No advert was ready to show.
        /// </summary>
        NotReady,
    }
}
