/*
 * Creates pooled sample arrays, optionally including the last sample.
 */
namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;

internal interface ISampleArrayFactory
{
    SampleArrayPooled CreateSampleArrayPooled(bool includeLastSample = false);
}
