using System;
using ZenteRix.Api.Data.Parameters;

namespace ZenteRix.Api.Data.Request
{
    /// <summary>
    /// A data request as its result names it.
    /// </summary>
    public interface IDataRequest
    {
        /// <summary>
        /// The identity of the request (as a parameter controller's refresh returned it).
        /// </summary>
        Guid DataRequestId { get; }

        /// <summary>
        /// The session time range the request reads.
        /// </summary>
        IDataRange DataRange { get; }

        /// <summary>
        /// The parameter controller the request reads for.
        /// </summary>
        IParameterController ParameterInstance { get; }

        /// <summary>
        /// The x-axis interval between the values asked for (0: the samples as stored).
        /// </summary>
        double DesiredInterval { get; }

        DataRequestFlags Flags { get; }

        /// <summary>
        /// With <see cref="DataRequestFlags.Advancing"/>: how many values the data already read move along before the new
        /// values join them.
        /// </summary>
        int PartialSampleToAdvance { get; }
    }
}
