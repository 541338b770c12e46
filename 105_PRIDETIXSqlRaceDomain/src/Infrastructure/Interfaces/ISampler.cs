using PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces
{
    /// <summary>
    /// Interface to the Sampler Object which may be implemented to suit the data access usage scenario.
    /// </summary>
    internal interface ISampler
    {
        /// <summary>
        /// Resets the Sampler so that I can cope with new data being fed.
        /// </summary>
        void Reset();

        /// <summary>
        /// Combines data when creating a resample using the strategy as distillation - that is,
        /// find the maximum sample and note.. find the minimum sample and note. find the mean of the samples in the period
        /// and finally, if there are some OK samples and some not OK samples, classify the whole as an Error, else if
        /// there are some not OK samples and some OK samples classify the whole as Warning else classify as OK
        /// </summary>
        /// <param name="sample">Sample to be combined into the window represented by the instantiated Sampler</param>
        void Combine(Sample sample);

        ///<summary>
        ///</summary>
        /// <returns>Resample reduced from the batch of Combined samples.</returns>
        Sample Sample();
    }
}
