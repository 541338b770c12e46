/*
 * Base for interpolators. Subclasses implement Interpolate and can call CanInterpolate first to
 * check whether the two neighbouring samples can be combined.
 */
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline
{
    internal abstract class BaseInterpolater : IInterpolater
    {
        public abstract Sample Interpolate(Sample beforeSample, Sample afterSample, long actualSampleTimestampRequired);

        /// <summary>
        /// Returns true only when both inputs are real samples with non-NaN values and the first is
        /// strictly earlier than the second, so the time gap between them is always positive.
        /// </summary>
        protected bool CanInterpolate(Sample beforeSample, Sample afterSample)
        {
            if (!beforeSample.IsSample() || beforeSample.Value.IsNaN() || 
                !afterSample.IsSample() || afterSample.Value.IsNaN() ||  
                beforeSample.Timestamp >= afterSample.Timestamp)
            {
                return false;
            }

            return true;
        }
    }
}
