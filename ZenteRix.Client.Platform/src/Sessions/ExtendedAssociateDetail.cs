using SELNEVO.Core;
using ZenteRix.Api.Data.Sessions;

namespace ZenteRix.Client.Platform.Sessions
{
    /// <summary>
    /// An associated session of a stored session: its group, version and key.
    /// </summary>
    public sealed class ExtendedAssociateDetail : IExtendedAssociateDetail
    {
        public ExtendedAssociateDetail(string associatedGroup, string associatedName, int version, SessionKey sessionKey)
        {
            AssociatedGroup = associatedGroup;
            AssociatedName = associatedName;
            Version = version;
            SessionKey = sessionKey;
        }

        public string AssociatedGroup { get; }

        public string AssociatedName { get; }

        public int Version { get; }

        public SessionKey SessionKey { get; }
    }
}
