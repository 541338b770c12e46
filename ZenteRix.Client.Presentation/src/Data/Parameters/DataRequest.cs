using System;
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Request;

namespace ZenteRix.Client.Presentation.Data.Parameters
{
    /// <summary>
    /// <see cref="IDataRequest"/>: the identity of a parameter controller's sample data request.
    /// </summary>
    public sealed class DataRequest : IDataRequest
    {
        public DataRequest(Guid dataRequestId, IDataRange dataRange)
        {
            DataRequestId = dataRequestId;
            DataRange = dataRange;
        }

        public Guid DataRequestId { get; }

        public IDataRange DataRange { get; }
    }
}
