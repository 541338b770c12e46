using System;
using System.Collections.Generic;
using ZenteRix.Api.Core;
using ZenteRix.Plugins.Scatterplot.Scatterplot.Data;

namespace ZenteRix.Plugins.Scatterplot.Interfaces.Scatterplot
{
    /// <summary>
    /// Controller for coordinating the scatterplot data. Includes state and cache management.
    /// </summary>
    public interface IScatterplotDataSetController : IDisposable
    {
        /// <summary>
        /// Fires when the data set is updated.
        /// </summary>
        event EventHandler<ScatterplotDataSetUpdatedEventArgs> ScatterplotDataSetUpdated;

        /// <summary>
        /// Return the best fit line result sets.
        /// </summary>
        IReadOnlyList<IBestFitLineResultSet> BestFitLineResultSets { get; }

        /// <summary>
        /// Adds a display set to the scatterplot data set controller
        /// </summary>
        void AddDisplaySet(IScatterplotDisplaySet instanceIdentifier);

        /// <summary>
        /// Gets the current sample set coefficients for the specified display set identifier.
        /// </summary>
        /// <param name="displaySetIdentifier">The display set identifier.</param>
        /// <returns>Array of doubles.</returns>
        double[] GetCurrentSampleSetCoefficients(Guid displaySetIdentifier);

        /// <summary>
        /// Get the data set that corresponds to an instance identifier.
        /// </summary>
        /// <remarks>The returned data set is a reference - it will be returned to the cache when disposed.</remarks>
        IManagedScatterplotDataSet GetScatterplotDataSet(Guid instanceIdentifier);

        /// <summary>
        /// Removes the deleted best fit line render details. Do not delete parameters that do not apply to the existing sample sets.
        /// </summary>
        /// <param name="parameterSets">The parameter sets.</param>
        void RemoveDeletedBestFitLineRenderDetails(IList<IBestFitLineParameterSet> parameterSets);

        /// <summary>
        /// Removes the display set from the scatterplot data set controller
        /// </summary>
        void RemoveDisplaySet(Guid instanceIdentifier);

        /// <summary>
        /// Removes the display set best fit line result sets.
        /// </summary>
        /// <param name="displaySetIdentifier">The display set identifier.</param>
        void RemoveDisplaySetBestFitLineResultSets(Guid displaySetIdentifier);

        /// <summary>
        /// Purges internal caches and holders, used to free up memory when the plugin is stopped.
        /// </summary>
        void ResetCaches();

        /// <summary>
        /// Unlocks the reference lines
        /// </summary>
        void UnlockReferenceLines();

        /// <summary>
        /// Update the data for a single instance.
        /// </summary>
        /// <param name="instanceIdentifier">The instance identifier for the data set to update</param>
        /// <remarks>
        /// This does what is necessary to cause an updated data set to become available from the GetScatterplotDataSet method for a
        /// given instance identifier.
        /// </remarks>
        void UpdateScatterplotForDisplaySet(Guid instanceIdentifier);

        /// <summary>
        /// Update the data for all instances
        /// </summary>
        /// <remarks>
        /// This does what is necessary to cause updated data sets to be available from the GetScatterplotDataSet method.
        /// </remarks>
        void UpdateScatterplotsForAllDisplaySets();
    }
}
