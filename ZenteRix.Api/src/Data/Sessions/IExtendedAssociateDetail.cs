using SELNEVO.Core;

namespace ZenteRix.Api.Data.Sessions
{
    /// <summary>
    /// A session associated with another, in a group of associates of which several versions may exist.
    /// </summary>
    public interface IExtendedAssociateDetail
    {
        string AssociatedGroup { get; }

        string AssociatedName { get; }

        int Version { get; }

        SessionKey SessionKey { get; }
    }
}
