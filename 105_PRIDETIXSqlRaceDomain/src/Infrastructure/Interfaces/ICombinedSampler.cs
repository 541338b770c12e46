/*
 * Accumulates samples after Reset and reports them as one MinimumMaximumSample.
 */
using PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces
{
    internal interface ICombinedSampler
    {
        void Reset();
        void AddSample(Sample sample);
        MinimumMaximumSample Sample();
    }
}
