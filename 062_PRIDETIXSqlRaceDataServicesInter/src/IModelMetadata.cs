/*
 * Model metadata: name, description, argument definitions, and input and output lists of strings.
 */
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.DataServices.Interfaces;

public interface IModelMetadata
{
    List<ArgumentDefinition> ModelArguments { get; }
    string Description { get; }
    string Name { get; }
    List<string> ModelInputs { get; }
    List<string> ModelOutputs { get; }
}
