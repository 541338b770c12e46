using System;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// Internal data access. It adds aggregate reads and invalidation to the public contract.
    /// </summary>
    internal interface IParameterDataAccessInternal : IParameterDataAccess, IDisposable
    {
        #region Methods

        /// <summary>
        /// Gets the aggregated data.
        /// </summary>
        /// <param name="timestamps">The timestamps.</param>
        /// <param name="interpolate">if set to <c>true</c>, interpolate is performed on the data.</param>
        /// <param name="minimumValues">The minimum values.</param>
        /// <param name="maximumValues">The maximum values.</param>
        /// <param name="status">The status flags.</param>
        void GetNextData(long[] timestamps, bool interpolate, ref double[] minimumValues, ref double[] maximumValues, ref DataStatusType[] status);

        /// <summary>
        /// Gets the aggregated data.
        /// </summary>
        /// <param name="numberOfSamples">The number of samples.</param>
        /// <param name="interpolate">if set to <c>true</c>, interpolate is performed on the data.</param>
        /// <param name="minimumValues">The minimum values.</param>
        /// <param name="maximumValues">The maximum values.</param>
        /// <param name="status">The status flags.</param>
        void GetNextData(int numberOfSamples, bool interpolate, ref double[] minimumValues, ref double[] maximumValues, ref DataStatusType[] status);

        /// <summary>
        /// Invalidates this instance while informing all data consumers that the data they might currently be holding on to is invalid.
        /// </summary>
        void Invalidate();

        /// <summary>
        /// Invalidates all previously requested data regions.
        /// </summary>
        void InvalidateAllPreviouslyRequestedData();

        /// <summary>
        /// Updates the source data context.
        /// </summary>
        /// <param name="sourceDataContext">The source data context.</param>
        void UpdateSourceDataContext(ISourceDataContext sourceDataContext);

        #endregion Methods
    }
}
