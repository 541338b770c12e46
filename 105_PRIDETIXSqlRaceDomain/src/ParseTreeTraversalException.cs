using System;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// Thrown when FDL source cannot be parsed or its parse tree holds a construct that cannot be
    /// converted.
    /// </summary>
    public class ParseTreeTraversalException : Exception
    {
        public ParseTreeTraversalException(string message)
            : base(message)
        {
        }
    }
}
