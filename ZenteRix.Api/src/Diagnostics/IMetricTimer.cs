using System;

namespace ZenteRix.Api.Diagnostics
{
    /// <summary>
    /// A running measurement of one metric; stopping (or disposing) it records its duration.
    /// </summary>
    public interface IMetricTimer : IDisposable
    {
        void Stop();
    }
}
