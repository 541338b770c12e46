using System.Collections.Generic;

namespace PRIDETIX.SqlRace.DataServices.Interfaces;

/// <summary>
/// Interface to represent attributes that can be retrieved from a transform.
/// </summary>
public interface ITransformMetadata
{
    List<ArgumentDefinition> TransformArguments { get; }
    string Description { get; }
    string Name { get; }
    /// <summary>
    /// Suffix is a string exposed alongside the transform name.
    /// </summary>
    string Suffix { get; }
    /// <summary>
    /// RecomputeAllOnNewData is a flag each transform exposes.
    /// </summary>
    bool RecomputeAllOnNewData { get; }
}
