using System;

namespace ZenteRix.Api.Data.Errors
{
    /// <summary>
    /// The state of an error at a time: active now, and/or logged.
    /// </summary>
    [Flags]
    public enum ErrorStatus
    {
        None = 0,
        ErrorCurrent = 1,
        ErrorLogged = 2
    }
}
