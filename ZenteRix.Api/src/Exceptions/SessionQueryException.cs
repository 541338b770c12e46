using System;

namespace ZenteRix.Api.Exceptions
{
    /// <summary>
    /// A data source's query for sessions failed; the inner exception tells why.
    /// </summary>
    public class SessionQueryException : Exception
    {
        public SessionQueryException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
