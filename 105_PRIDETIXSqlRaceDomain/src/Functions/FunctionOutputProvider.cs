/*
 * Sets up an empty output container for one function run, with one zero-filled array of
 * valuesCount doubles and one output data object per output parameter, in parameter order.
 */
namespace PRIDETIX.SqlRace.Domain.Functions
{
    using System.Collections.Generic;

    internal class FunctionOutputProvider : IFunctionOutputProvider
    {
        public IFunctionOutput CreateAndInitializeFor(IFunctionObject function, int valuesCount)
        {
            var dataCollection = new List<double[]>();
            var outputDataCollection = new List<IOutputData>();
            var nameIndexTable = new Dictionary<string, int>();

            int index = 0;
            foreach (IFunctionOutputParameter functionOutputParameter in function.OutputParameters)
            {
                dataCollection.Add(new double[valuesCount]);
                outputDataCollection.Add(new OutputData());
                // Each identifier maps to its list position; a duplicate identifier keeps only the
                // later index.
                nameIndexTable[functionOutputParameter.Identifier] = index;
                index++;
            }
            return new FunctionOutput(dataCollection, outputDataCollection, nameIndexTable);
        }
    }
}
