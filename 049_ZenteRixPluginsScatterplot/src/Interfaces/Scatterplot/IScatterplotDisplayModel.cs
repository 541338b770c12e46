using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using ZenteRix.Api.Presentation.ViewModels;

namespace ZenteRix.Plugins.Scatterplot.Interfaces.Scatterplot
{
    /// <summary>
    /// A model for managing the Scatterplot Displays.
    /// </summary>
    /// <remarks>
    /// State: constructed by plugin, bound by views.
    /// </remarks>
    public interface IScatterplotDisplayModel
    {
        /// <summary>
        /// Fires when the selected scatterplot has changed.
        /// </summary>
        event EventHandler<SelectedScatterplotChangedEventArgs> SelectedScatterplotChanged;

        /// <summary>
        /// Gets the best fit line parameter sets collection.
        /// </summary>
        /// <value>The best fit line parameter sets.</value>
        IReadOnlyList<IBestFitLineParameterSet> BestFitLineParameterSets { get; }

        /// <summary>
        /// Gets the color bar dictionary.
        /// </summary>
        /// <remarks>A dictionary that provides the ColorBarViewModel for each scatterplot instance identifier.</remarks>
        ConcurrentDictionary<Guid, IColorBarViewModel> ColorBars { get; }

        /// <summary>
        /// Gets the collection of ScatterplotRenderDetails
        /// </summary>
        /// <value>The scatterplot collection.</value>
        /// <remarks>This should be private, but some windows must access it.</remarks>
        ICollection<IScatterplotRenderDetails> Scatterplots { get; }

        /// <summary>
        /// Gets the currently selected scatterplot.
        /// </summary>
        /// <value>The selected scatterplot.</value>
        IScatterplotRenderDetails SelectedScatterplot { get; }

        /// <summary>
        /// Get the selected scatterplot instance identifier (or empty)
        /// </summary>
        Guid SelectedScatterplotIdentifier { get; }

        /// <summary>
        /// Adds the best fit line parameter set.
        /// </summary>
        /// <param name="bestFitLineParameterSet">The best fit line parameter set.</param>
        void AddBestFitLineParameterSet(IBestFitLineParameterSet bestFitLineParameterSet);

        /// <summary>
        /// Adds the given scatterplot.
        /// </summary>
        /// <param name="scatterplot">The scatterplot.</param>
        void AddScatterplot(IScatterplotRenderDetails scatterplot);

        /// <summary>
        /// Get the display set from parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns>IScatterplotDisplaySet.</returns>
        IScatterplotDisplaySet GetDisplaySetFromParameter(Api.Data.Parameters.IParameterController parameter);

        /// <summary>
        /// Removes the display set best fit lines.
        /// </summary>
        /// <param name="instanceIdentifier">The instance identifier.</param>
        void RemoveDisplaySetBestFitLines(Guid instanceIdentifier);

        /// <summary>
        /// Removes the scatterplot.
        /// </summary>
        /// <param name="identifier">The identifier.</param>
        /// <returns>The removed ScatterplotRenderDetails.</returns>
        IScatterplotRenderDetails RemoveScatterplot(Guid identifier);

        /// <summary>
        /// Sets the loaded workbook best fit parameter sets.
        /// </summary>
        /// <param name="parameterSets">The parameter sets.</param>
        /// <remarks>
        /// This will replace the BestFitLineParameterSets collection.
        /// </remarks>
        void SetLoadedWorkbookBestFitParameterSets(List<IBestFitLineParameterSet> parameterSets);

        /// <summary>
        /// Tries to get the scatterplot.
        /// </summary>
        /// <param name="identifier">The identifier.</param>
        /// <param name="scatterplot">The scatterplot.</param>
        /// <returns><c>true</c> if the scatterplot was found; otherwise, <c>false</c>.</returns>
        bool TryGetScatterplot(Guid identifier, out IScatterplotRenderDetails scatterplot);

        /// <summary>
        /// Update the BestFitLine group identifiers.
        /// </summary>
        /// <remarks>
        /// Needed to support the possiblity of a new data set completing loading during the hydration of
        /// the drag-and-drop session.
        /// </remarks>
        void UpdateBestFitLineDisplaySetIndexes(IEnumerable<IScatterplotDisplaySet> displaySets);

        /// <summary>
        /// Update the best fit line parameter sets from the model object.
        /// </summary>
        void UpdateBestFitLineParameterSetCollection(IEnumerable<IBestFitLineParameterSet> updatedBestFitLineParameterSets);

        /// <summary>
        /// Updates the best fit line parameter set display set identifier.
        /// </summary>
        /// <param name="bestFitLineParameterSetIdentifier">The best fit line parameter set identifier.</param>
        /// <param name="displaySetIdentifier">The display set identifier.</param>
        void UpdateBestFitLineParameterSetDisplaySetIdentifier(Guid bestFitLineParameterSetIdentifier, Guid displaySetIdentifier);
    }
}
