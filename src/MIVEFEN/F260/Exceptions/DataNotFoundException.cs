using System;

namespace MIVEFEN.F260.Exceptions
{
    /// <summary>
    /// Thrown when requested game data does not exist.
    /// </summary>
    public class DataNotFoundException : Exception
    {
        public DataNotFoundException(string message) : base(message) { }
    }
}
