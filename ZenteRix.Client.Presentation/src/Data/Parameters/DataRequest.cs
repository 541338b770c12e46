using System;
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Request;

namespace ZenteRix.Client.Presentation.Data.Parameters
{
    /// <summary>
    /// <see cref="IDataRequest"/>: the identity of a parameter controller's sample data request.
    /// </summary>
    public sealed class DataRequest : IDataRequest
    {
        /// <summary>
        /// The short form leaves ParameterInstance null, DesiredInterval 0, Flags at their default
        /// and PartialSampleToAdvance 0, so readers of such a request must accept those values as
        /// meaning nothing was given.
        /// </summary>
        public DataRequest(Guid dataRequestId, IDataRange dataRange)
        {
            DataRequestId = dataRequestId;
            DataRange = dataRange;
        }

        public DataRequest(Guid dataRequestId, IDataRange dataRange, IParameterController parameterInstance, double desiredInterval, DataRequestFlags flags, int partialSampleToAdvance)
            : this(dataRequestId, dataRange)
        {
            ParameterInstance = parameterInstance;
            DesiredInterval = desiredInterval;
            Flags = flags;
            PartialSampleToAdvance = partialSampleToAdvance;
        }

        public Guid DataRequestId { get; }

        public IDataRange DataRange { get; }

        public IParameterController ParameterInstance { get; }

        public double DesiredInterval { get; }

        public DataRequestFlags Flags { get; }

        public int PartialSampleToAdvance { get; }
    }
}
