/*
 * Describes a model by name, description and execution mode, plus its input and output
 * descriptors.
 */
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.DataServices.Interfaces;

public interface IModelDescriptor
{
    string Name { get; }
    string Description { get; }
    string ExecutionMode { get; }
    IEnumerable<IModelInputDescriptor> Inputs { get; }
    IEnumerable<IModelOutputDescriptor> Outputs { get; }
}
