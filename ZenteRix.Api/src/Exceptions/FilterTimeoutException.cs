using System;

namespace ZenteRix.Api.Exceptions
{
    /// <summary>
    /// A data source's query for the sessions of a filter took longer than allowed.
    /// </summary>
    public sealed class FilterTimeoutException : SessionQueryException
    {
        public FilterTimeoutException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
