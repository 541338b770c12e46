/*
 * Turns a function definition into a runnable MatlabFunction after checking three things: that it
 * targets this implementation, that its MATLAB file can be found, and that every input and output
 * parameter has a mapping. Problems with the definition's content are added to the build results
 * as errors, while a wrong implementation ID or type throws instead. Build returns the shared
 * invalid output whenever the results hold any error, so only a fully checked definition reaches
 * the MatlabFunction constructor.
 */
using PRIDETIX.SqlRace.Common.Adapters;
using System.Collections.Immutable;

namespace PRIDETIX.SqlRace.Domain.Functions.Matlab;

internal sealed class MatlabFunctionBuilder : IMatlabFunctionBuilder
{
    private readonly IFileAdapter fileAdapter;
    private readonly IMatlabAppFactory matlabAppFactory;
    private readonly IPathAdapter pathAdapter;

    private bool isMatlabAvailable = true;

    public MatlabFunctionBuilder(
        IFileAdapter fileAdapter,
        IPathAdapter pathAdapter,
        IMatlabAppFactory matlabAppFactory)
    {
        this.fileAdapter = fileAdapter;
        this.pathAdapter = pathAdapter;
        this.matlabAppFactory = matlabAppFactory;
    }

    public bool SuppressSaving => true;

    public IFunctionBuilderOutput Build(
        IFunctionDefinition functionDef,
        FunctionBuildResults buildResults,
        bool dryRun)
    {
        // Stops before any validation with a single error when MATLAB is flagged unavailable.
        if (!isMatlabAvailable)
        {
            var functionBuildError = new FunctionBuildError("MATLAB COM component could not be instantiated. This function cannot be built or executed. Please ensure a supported version of MATLAB is installed and correctly licenced.");
            buildResults.Errors.Add(functionBuildError);
            return FunctionBuilderConstants.InvalidFunctionBuilderOutput;
        }

        ValidateFunctionDefinition(functionDef, buildResults);

        // Checks every error in the results, including any added before this call, not just those
        // from validation.
        if (buildResults.Errors.Any())
        {
            return FunctionBuilderConstants.InvalidFunctionBuilderOutput;
        }

        // The cast cannot fail here, since validation throws for any other implementation type.
        var matlabFunctionImplementationDefinition = (IMatlabFunctionImplementationDefinition)functionDef.ImplementationDefinition;

        var function = new MatlabFunction(
            matlabAppFactory,
            pathAdapter,
            matlabFunctionImplementationDefinition.FilePath,
            matlabFunctionImplementationDefinition.InputMappings.ToImmutableDictionary(),
            matlabFunctionImplementationDefinition.OutputMappings.ToImmutableDictionary());

        // The built function's inputs are the definition's input identifiers, copied into a new
        // list.
        return new FunctionBuilderOutput(
            function,
            functionDef.InputParameterIdentifiers.ToList(),
            ImmutableList.Create<string>(),
            functionDef.ProcessorInstanceDefinitions.Count,
            0);
    }

    public IFunctionImplementationDefinition CreateFunctionImplementationDefinition()
    {
        return new MatlabFunctionImplementationDefinition();
    }

    public bool Initialize()
    {
        return true;
    }

    private void ValidateFunctionDefinition(IFunctionDefinition functionDef, FunctionBuildResults buildResults)
    {
        if (functionDef.ImplementationDefinition.ImplementationId != MatlabFunctionConstants.UniqueId)
        {
            throw new InvalidOperationException("Implementation ID of implementation definition does not match MATLAB");
        }

        if (functionDef.ImplementationDefinition is not IMatlabFunctionImplementationDefinition matlabFunctionImplementationDefinition)
        {
            throw new InvalidOperationException("Unrecognized function implementation");
        }

        // A missing file adds one error and returns, so the mapping checks are skipped and no
        // further errors are reported for this definition.
        if (!fileAdapter.ExistsWithTimeout(matlabFunctionImplementationDefinition.FilePath))
        {
            var buildError = new FunctionBuildError($"Unable to find MATLAB file at '{matlabFunctionImplementationDefinition.FilePath}'");
            buildResults.Errors.Add(buildError);
            return;
        }

        ICollection<string /* InputParameterId */ > inputParameterIds = functionDef.InputParameterIdentifiers;
        ICollection<string /* MatlabVariableName */ > mappedMatlabVariableNames = matlabFunctionImplementationDefinition.InputMappings.Keys;

        // Left join: each input ID is grouped with the matching mapping keys, and an ID whose
        // group is empty gets null from DefaultIfEmpty and is kept. For inputs A and B with only A
        // mapped, B alone is reported.
        var unmappedInputParameterIds =
            from inputParameterId in inputParameterIds
            join mappedInputParameterId in mappedMatlabVariableNames on inputParameterId equals mappedInputParameterId into temp
            from mappedInputParameterId in temp.DefaultIfEmpty()
            where mappedInputParameterId is null
            select inputParameterId;

        foreach (var unmappedInputParameterId in unmappedInputParameterIds)
        {
            var error = new FunctionBuildError($"No mapping exists from input parameter '{unmappedInputParameterId}' to a MATLAB variable name");
            buildResults.Errors.Add(error);
        }

        // Output IDs are checked against the output mappings' values, the parameter side of each
        // variable-to-parameter pair, while inputs were checked against the keys.
        var outputParameterIds = functionDef.OutputParameterDefinitions.Select(x => x.Identifier);
        ICollection<string /* OutputParameterId */ > mappedOutputParameterIds = matlabFunctionImplementationDefinition.OutputMappings.Values;

        var unmappedOutputParameterIds =
            from outputParameterId in outputParameterIds
            join mappedOutputParameterId in mappedOutputParameterIds on outputParameterId equals mappedOutputParameterId into temp
            from mappedOutputParameterId in temp.DefaultIfEmpty()
            where mappedOutputParameterId is null
            select outputParameterId;

        // Adds one error per unmapped output, so several can be reported together, alongside any
        // input errors.
        foreach (var unmappedOutputParameterId in unmappedOutputParameterIds)
        {
            var error = new FunctionBuildError($"No mapping exists from a MATLAB variable name to output parameter '{unmappedOutputParameterId}'");
            buildResults.Errors.Add(error);
        }
    }
}
