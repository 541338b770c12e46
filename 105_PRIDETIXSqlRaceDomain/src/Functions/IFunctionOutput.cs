using System;
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Functions
{
    /// <summary>
    /// The results of one run; dispose it to free the output data.
    /// </summary>
    public interface IFunctionOutput : IDisposable
    {
        /// <summary>
        /// Maps each output name to its index in the two output lists.
        /// </summary>
        IReadOnlyDictionary<string, int> OutputParameterIndexes { get; }
        
        IReadOnlyList<IOutputData> OutputParametersData { get; }
        
        /// <summary>
        /// A multi-dimensional array of the values calculated from executing a <see cref="IFunction"/>.
        /// </summary>
        IReadOnlyList<double[]> OutputParametersValues { get; }
    }
}
