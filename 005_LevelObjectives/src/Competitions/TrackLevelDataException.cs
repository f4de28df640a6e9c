using System;

namespace Competitions
{
/// <summary>
    /// Exceptions thrown by the Track level data.
    /// </summary>
    public class TrackLevelDataException : Exception
    {
        public TrackLevelDataException(string error = null)
            : base(error)
        {
        }
    }  
}
