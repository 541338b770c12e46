using PRIDETIX.SqlRace.Domain.Infrastructure.DistinctionTracking;
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Functions.Matlab;

/// <summary>
/// Defines a Matlab function implementation.
/// </summary>
public interface IMatlabFunctionImplementationDefinition : IFunctionImplementationDefinition
{
    /// <summary>
    /// File path to the Matlab implementation script.
    /// </summary>
    string FilePath { get; set; }

    /// <summary>
    /// Dictionary of object names that must be available in the matlab execution
    /// environment before invoking the implementation in the key (original object name)
    /// and the names under which they will be accessible in the value.
    /// </summary>
    /// <remarks>
    /// This may mean that objects must be renamed before they are made available in 
    /// the matlab execution environment such that function logic can reference them under their
    /// default naming to anticipate renaming.
    /// </remarks>
    IDictionary<string, string> InputMappings { get; set; }

    /// <summary>
    /// Dictionary of object names that are available in the matlab execution environment
    /// after executing the implementation in the key (original object name)
    /// and the names under which they will be referenced in the value.
    /// </summary>
    /// <remarks>
    /// This may mean that output objects in the matlab execution environment must
    /// be renamed such that function logic can reference them under their
    /// default naming to anticipate renaming.
    /// </remarks>
    IDictionary<string, string> OutputMappings { get; set; }
}
