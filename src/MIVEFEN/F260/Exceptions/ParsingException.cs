using System;

namespace MIVEFEN.F260.Exceptions
{
    /// <summary>
    /// Thrown when a line of game data cannot be parsed.
    /// </summary>
    public class ParsingException : Exception
    {
        public ParsingException(string message) : base(message) { }
    }
}
