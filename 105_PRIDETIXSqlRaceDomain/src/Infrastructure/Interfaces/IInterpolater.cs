/*
 * Declares a contract that builds one sample at a requested timestamp from the samples just before
 * and just after it.
 */
using PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces
{
    internal interface IInterpolater
    {
        Sample Interpolate(Sample beforeSample, Sample afterSample, long actualSampleTimestampRequired);
    }
}
