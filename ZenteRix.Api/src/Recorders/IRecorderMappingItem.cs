using System;

namespace ZenteRix.Api.Recorders
{
    /// <summary>
    /// Which composite session of which set a recorder records into.
    /// </summary>
    public interface IRecorderMappingItem
    {
        Guid InstanceIdentifier { get; }

        IRecorder Recorder { get; }

        Guid RecorderId { get; }

        Guid CompositeSessionContainerId { get; }

        Guid CompositeSessionId { get; }
    }
}
