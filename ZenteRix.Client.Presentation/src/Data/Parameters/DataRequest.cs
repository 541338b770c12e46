using System;
using ZenteRix.Api.Data.Request;

namespace ZenteRix.Client.Presentation.Data.Parameters
{
    /// <summary>
    /// <see cref="IDataRequest"/>: the identity of a parameter controller's sample data request.
    /// </summary>
    public sealed class DataRequest : IDataRequest
    {
        public DataRequest(Guid dataRequestId)
        {
            DataRequestId = dataRequestId;
        }

        public Guid DataRequestId { get; }
    }
}
