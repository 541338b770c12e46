using System;

namespace ZenteRix.Api.Data.Sessions
{
    /// <summary>
    /// The summary of a session held by a data service.
    /// </summary>
    public interface IServiceSessionSummary : ISessionSummary
    {
        string Identity { get; }

        Uri ServiceUri { get; }
    }
}
