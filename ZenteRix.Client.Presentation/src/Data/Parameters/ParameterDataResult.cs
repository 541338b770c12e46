using System;
using System.Linq;
using SELNEVO.Core;
using ZenteRix.Api.Data.Request;

namespace ZenteRix.Client.Presentation.Data.Parameters
{
    /// <summary>
    /// The samples read for a parameter controller, as sample data (<see cref="ISampleDataResult"/>) and as a data
    /// result (<see cref="IDataResult"/>), held locked until the reader unlocks them.
    /// </summary>
    public sealed class ParameterDataResult : ISampleDataResult, ISampleData, IDataResult, IResultData
    {
        private readonly Action unlock;

        public ParameterDataResult(ParameterValues values, IDataRequest request, Action unlock)
        {
            this.unlock = unlock;
            Request = request;
            DataResultMode = values.DataResultMode;
            SampleCount = values.SampleCount;
            Data = values.Data.Take(values.SampleCount).ToArray();
            // A one-value sample is its own minimum and maximum.
            DataMin = values.DataMin ?? Data;
            DataMax = values.DataMax ?? Data;
            Timestamp = values.Timestamp.Take(values.SampleCount).ToArray();
            DataStatus = values.DataStatus.Take(values.SampleCount).ToArray();
        }

        ISampleData ISampleDataResult.Result => this;

        /// <summary>
        /// The request the samples were read for; null for samples read outside a request.
        /// </summary>
        public IDataRequest Request { get; }

        IResultData IDataResultBase.Result => this;

        public DataResultMode DataResultMode { get; }

        public int SampleCount { get; }

        public double[] Data { get; }

        public double[] DataMin { get; }

        public double[] DataMax { get; }

        public long[] Timestamp { get; }

        public long[] Timestamps => Timestamp;

        public DataStatusType[] DataStatus { get; }

        public void Unlock()
        {
            unlock?.Invoke();
        }
    }
}
