using System;

namespace ZenteRix.Api.Data.Sessions
{
    /// <summary>
    /// A recorder mapping as the session views know it.
    /// </summary>
    public interface IRecorderMappingInfo
    {
        Guid InstanceIdentifier { get; }
    }
}
