using PRIDETIX.SqlRace.Domain.Infrastructure.Publish;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline
{
    /// <summary>
    /// Makes sample collections whose arrays come from the parameter value pool.
    /// </summary>
    internal sealed class SampleArrayFactory : ISampleArrayFactory
    {
        private readonly IParameterValueObjectPool parameterValueObjectPool;

        public SampleArrayFactory(IParameterValueObjectPool parameterValueObjectPool)
        {
            this.parameterValueObjectPool = parameterValueObjectPool;
        }

        public SampleArrayPooled CreateSampleArrayPooled(bool includeLastSample = false)
        {
            // Each call rents new arrays from the pool; Release on the result hands them back.
            return new SampleArrayPooled(parameterValueObjectPool, includeLastSample);
        }
    }
}
