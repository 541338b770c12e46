using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Functions.Matlab;

/// <summary>
/// Stored form of a MATLAB implementation: the script path and the variable mappings as pairs,
/// inputs keyed by parameter and outputs keyed by MATLAB variable name.
/// </summary>
public sealed class MatlabFunctionImplementationDefinitionDto : FunctionImplementationDefinitionDto
{
    public MatlabFunctionImplementationDefinitionDto() : base(MatlabFunctionConstants.UniqueId)
    {
    }

    public string FilePath { get; set; }

    public List<KeyValuePair<string, string>> InputMappings { get; set; } = new List<KeyValuePair<string, string>>();

    public List<KeyValuePair<string, string>> OutputMappings { get; set; } = new List<KeyValuePair<string, string>>();
}
