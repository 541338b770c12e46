using ZenteRix.Api.Data.Sessions;

namespace ZenteRix.Api.Data.Workflows
{
    /// <summary>
    /// What a load request came to: the request, the set it was for and the composite session that holds the session
    /// (for a failed load the composite session it was to join; null when it was to make a new one).
    /// </summary>
    public interface ISessionLoadResult
    {
        ISessionLoadRequest Request { get; }

        ICompositeSessionContainerController CompositeSessionContainerController { get; }

        ICompositeSessionController CompositeSessionController { get; }
    }
}
