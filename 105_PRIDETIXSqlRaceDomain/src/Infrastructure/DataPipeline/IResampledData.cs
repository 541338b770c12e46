/*
 * Collects samples of type T plus before-start and after-end entries, and reports IsFull.
 */
namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;

internal interface IResampledData<T>
{
    bool IsFull { get; }

    void AddSample(T sample);

    void AddBeforeStart();

    void AddAfterEnd();
}
