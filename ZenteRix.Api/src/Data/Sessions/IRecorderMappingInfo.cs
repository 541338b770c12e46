using System;
using ZenteRix.Api.Recorders;

namespace ZenteRix.Api.Data.Sessions
{
    /// <summary>
    /// A recorder mapping as the session views know it.
    /// </summary>
    public interface IRecorderMappingInfo
    {
        Guid InstanceIdentifier { get; }

        RecorderMode Mode { get; }

        /// <summary>
        /// Where the recorder's session is loaded from.
        /// </summary>
        SessionLoadSource LoadedFrom { get; }
    }
}
