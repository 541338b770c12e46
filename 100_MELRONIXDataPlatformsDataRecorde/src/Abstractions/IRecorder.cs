using System;
using System.Collections.Generic;
using MELRONIX.DataPlatforms.Core.Pipelining.SyncPipelining;

/// <summary>
/// Defines interface for recorder, responsible for saving data from devices 
/// as data sets, stored as time series and related metadata, 
/// making data access much easier for both operators and external systems.
/// </summary>
/// <remarks>
/// Abstract pipeline isn't defined intentionally, you should not depend on actual realization
/// you should rely on pipeline, defined in interface and there is no need to know about currently using schema.
/// </remarks>
namespace MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions;

public interface IRecorder : IModule
{
    /// <summary>
    /// Callers push batches of packet containers through this executor rather than depending on a
    /// concrete pipeline type.
    /// </summary>
    SyncPipelineExecutor<IReadOnlyList<IPacketContainer>> InputPipeline { get; }

    event EventHandler SessionStarted;

    event EventHandler SessionEnded;

    /// <summary>
    /// Key of the session being recorded, matching the key carried by the session messages.
    /// </summary>
    string CurrentSessionKey { get; }
}
