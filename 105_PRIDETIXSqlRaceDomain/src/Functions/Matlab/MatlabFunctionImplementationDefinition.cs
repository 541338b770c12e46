using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIDETIX.SqlRace.Domain.Functions.Matlab;

/// <summary>
/// A function implemented by a MATLAB script: inputs map parameter identifiers to MATLAB variable
/// names, outputs map MATLAB variable names to output parameter identifiers.
/// </summary>
[Serializable]
internal sealed class MatlabFunctionImplementationDefinition : IMatlabFunctionImplementationDefinition
{
    public string FilePath { get; set; }

    public IDictionary<string, string> InputMappings { get; set; } = new Dictionary<string, string>();

    public IDictionary<string, string> OutputMappings { get; set; } = new Dictionary<string, string>();

    public Guid ImplementationId => MatlabFunctionConstants.UniqueId;

    public void FromDto(FunctionImplementationDefinitionDto dto)
    {
        var matlabDefinition = (MatlabFunctionImplementationDefinitionDto)dto;

        FilePath = matlabDefinition.FilePath;
        InputMappings = matlabDefinition.InputMappings.ToDictionary(x => x.Key, x => x.Value);
        OutputMappings = matlabDefinition.OutputMappings.ToDictionary(x => x.Key, x => x.Value);
    }

    public FunctionImplementationDefinitionDto ToDto()
    {
        return new MatlabFunctionImplementationDefinitionDto
        {
            FilePath = FilePath,
            InputMappings = InputMappings.ToList(),
            OutputMappings = OutputMappings.ToList()
        };
    }
}
