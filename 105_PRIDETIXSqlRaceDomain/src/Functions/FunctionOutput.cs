using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Functions
{
    /// <summary>
    /// Output buffers of one function run: a value column and a data writer per output
    /// parameter, found by identifier through OutputParameterIndexes.
    /// </summary>
    internal sealed class FunctionOutput : IFunctionOutput
    {
        public FunctionOutput(IReadOnlyList<double[]> outputParametersValues, IReadOnlyList<IOutputData> outputParametersData, IReadOnlyDictionary<string, int> outputParameterIndexes)
        {
            OutputParametersValues = outputParametersValues;
            OutputParametersData = outputParametersData;
            OutputParameterIndexes = outputParameterIndexes;
        }

        public IReadOnlyDictionary<string, int> OutputParameterIndexes { get; }

        public IReadOnlyList<IOutputData> OutputParametersData { get; }

        public IReadOnlyList<double[]> OutputParametersValues { get; }

        public void Dispose()
        {
            foreach (var outputData in OutputParametersData)
            {
                outputData.Dispose();
            }
        }
    }
}
