/*
 * Runs a MATLAB function file as a computation step: the constructor flattens two dictionaries
 * into lists of parameter and variable pairs, and Execute uses them on each call. Each call
 * creates a MATLAB app from the factory and moves it to the file's folder. It then writes each
 * mapped input's values into the workspace under its variable name and evaluates the function
 * named after the file. Finally it reads each mapped output variable back as a double matrix into
 * the output parameter's value array. The output arrays are written in place, so results reach the
 * caller only through the execution context.
 */
using PRIDETIX.SqlRace.Common.Adapters;
using System.Collections.Immutable;

namespace PRIDETIX.SqlRace.Domain.Functions.Matlab;

internal sealed class MatlabFunction : IFunction
{
    private readonly string filePath;
    private readonly IImmutableList<SqlRaceParameterIdToMatlabVariableNameMapping> inputMappings;
    private readonly IMatlabAppFactory matlabAppFactory;
    private readonly IImmutableList<MatlabVariableNameToSqlRaceParameterIdMapping> outputMappings;
    private readonly IPathAdapter pathAdapter;

    public MatlabFunction(
        IMatlabAppFactory matlabAppFactory,
        IPathAdapter pathAdapter,
        string filePath,
        IImmutableDictionary<string /* SqlRaceParameterId */, string /* MatlabVariableName */> inputMappings,
        IImmutableDictionary<string /* MatlabVariableName */, string /* SqlRaceParameterId */> outputMappings)
    {
        this.matlabAppFactory = matlabAppFactory;
        this.pathAdapter = pathAdapter;
        this.filePath = filePath;
        // Input dictionary keys are parameter IDs and its values are variable names, while the
        // output dictionary runs the other way, so each one is unpacked into the mapping type for
        // its direction.
        this.inputMappings =
            inputMappings
                .Select(x => new SqlRaceParameterIdToMatlabVariableNameMapping(x.Key, x.Value))
                .ToImmutableList();
        this.outputMappings =
            outputMappings
                .Select(x => new MatlabVariableNameToSqlRaceParameterIdMapping(x.Key, x.Value))
                .ToImmutableList();
    }

    public void Execute(IExecutionContext executionContext)
    {
        var matlabApp = matlabAppFactory.Create();
        var currentDirectory = pathAdapter.GetDirectoryName(filePath);
        // Changing to the file's directory lets EvaluateFunction find the function by its bare
        // file name.
        matlabApp.ChangeDirectory(currentDirectory);

        var functionInput = executionContext.FunctionInput;

        foreach (var inputMapping in inputMappings)
        {
            // Looks up where this parameter's values sit in the input, then passes that whole
            // value set to MATLAB under the mapped name.
            var inputParameterIndex = functionInput.InputParameterIndexes[inputMapping.SqlRaceParameterId];
            var inputParameterValues = functionInput.Values[inputParameterIndex];

            matlabApp.PutWorkspaceData(inputMapping.MatlabVariableName, inputParameterValues);
        }

        var filenameWithoutExtension = pathAdapter.GetFileNameWithoutExtension(filePath);

        matlabApp.EvaluateFunction(filenameWithoutExtension);

        var functionOutput = executionContext.FunctionOutput;

        foreach (var outputMapping in outputMappings)
        {
            // Read after evaluation so the workspace holds what the function produced.
            var matlabResult = matlabApp.GetBaseWorkspaceDoubleMatrix(outputMapping.MatlabVariableName);

            var outputParameterIndex = functionOutput.OutputParameterIndexes[outputMapping.SqlRaceParameterId];
            // This array is the caller's storage and is filled in place below.
            var outputParameterValues = functionOutput.OutputParametersValues[outputParameterIndex];

            // Copies the shorter of the two lengths, so surplus MATLAB values are dropped and
            // output slots past the result keep their prior values. Only row 0 is read, so its
            // column count bounds the copy; for a 1x5 result and 3 slots, three values are
            // copied.
            var matlabColumnCount = matlabResult.Length == 0 ? 0 : matlabResult.GetLength(1);
            for (var i = 0; i < Math.Min(matlabColumnCount, outputParameterValues.Length); i++)
            {
                outputParameterValues[i] = matlabResult[0, i];
            }
        }
    }

    /// <summary>
    /// Holds one pair of parameter ID and variable name. The two subclasses differ only in the
    /// order of their constructor arguments, which follows the direction of the dictionary each is
    /// built from.
    /// </summary>
    private abstract class MappingBase
    {
        protected MappingBase(string sqlRaceParameterId, string matlabVariableName)
        {
            SqlRaceParameterId = sqlRaceParameterId;
            MatlabVariableName = matlabVariableName;
        }

        public string SqlRaceParameterId { get; }
        public string MatlabVariableName { get; }
    }

    private sealed class SqlRaceParameterIdToMatlabVariableNameMapping : MappingBase
    {
        public SqlRaceParameterIdToMatlabVariableNameMapping(string sqlRaceParameterId, string matlabVariableName)
            : base(sqlRaceParameterId, matlabVariableName)
        {
        }
    }

    private sealed class MatlabVariableNameToSqlRaceParameterIdMapping : MappingBase
    {
        public MatlabVariableNameToSqlRaceParameterIdMapping(string matlabVariableName, string sqlRaceParameterId)
            : base(sqlRaceParameterId, matlabVariableName)
        {
        }
    }
}
