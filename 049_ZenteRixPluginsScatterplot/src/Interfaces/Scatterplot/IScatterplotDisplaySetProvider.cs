/*
 * Declares the contracts that link scatterplot display sets to the user interface: a sampling-mode
 * enum, the scatterplot and presenter view models, a view model for each set, and the provider
 * that owns the list of display sets. The provider takes parameter controllers and parameter-set
 * controllers, exposes the sets both as a read-only list and as an observable collection of view
 * models, and declares events for additions, removals, swaps, index refreshes, synchronisation and
 * color changes. Two factories sit at the edges. One builds a provider from an
 * IParameterSetProvider, and the other builds a set view model from a display set and its
 * provider.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using ZenteRix.Api;
using ZenteRix.Api.Core;
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.ParameterBrowser;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Plugins.Scatterplot.Input;
using ZenteRix.Plugins.Scatterplot.Interfaces.Scatterplot;
using ZenteRix.Plugins.Scatterplot.Scatterplot.Grid;
using SELNEVO.Core;

namespace ZenteRix.Plugins.Scatterplot.Interfaces.Scatterplot
{
    /// <summary>
    /// Each member has an explicit value that does not follow declaration order, so AllSamples, not
    /// FixedFrequency, is 0 and is the default of an uninitialised field. Reordering the members
    /// keeps their numbers, but changing a number changes which member a stored integer maps to.
    /// </summary>
    public enum ScatterplotDataPointMode
    {
        /// <summary>
        /// Each Description string is the human-readable label for its mode, read through
        /// System.ComponentModel in place of the member name.
        /// </summary>
        [System.ComponentModel.Description("Fixed Frequency")] FixedFrequency = 1,

        [System.ComponentModel.Description("Fixed Sample Count")] FixedSampleCount = 2,

        [System.ComponentModel.Description("All Samples")] AllSamples = 0,

        [System.ComponentModel.Description("X Parameter")] XParameter = 3,

        [System.ComponentModel.Description("Y Parameter")] YParameter = 4,

        [System.ComponentModel.Description("Z Parameter")] ZParameter = 5,

        /// <summary>
        /// Samples at the timestamps of the display set's parameters, linked like the X, Y and Z modes.
        /// </summary>
        [System.ComponentModel.Description("Timestamp Only")] TimestampOnly = 6
    }

    /// <summary>
    /// Settings for one scatterplot display: draw, cursor, grid, best-fit and sampling options,
    /// plus the provider that holds its display sets, on top of the printable display contract.
    /// </summary>
    internal interface IScatterplotViewModel : IPrintableDisplayViewModel
    {
        ScatterplotDataPointMode DataPointMode { get; set; }
        bool ShowBestFitLines { get; set; }
        bool ShowBestFitLineFormulas { get; set; }
        ScatterplotDrawStyle PrimaryDrawStyle { get; set; }
        ScatterplotCursorMode CursorMode { get; set; }
        IReadOnlyList<IBestFitLineParameterSet> BestFitLineParameterSets { get; }
        int CustomGridSize { get; set; }
        IScatterplotDisplaySetProvider DisplaySetProvider { get; }
        double FixedFrequencyHertz { get; set; }
        int FixedSampleCount { get; set; }
        GridLines GridLines { get; set; }
        GridSize GridSize { get; set; }
        bool UseZAxis { get; set; }
        bool UseParameterColors { get; set; }
    }

    /// <summary>
    /// Narrows the generic selected-parameter presenter to scatterplot display sets. Because the
    /// list has a setter, a caller can replace the whole list in one assignment.
    /// </summary>
    internal interface IScatterplotSelectedParameterPresenterViewModel :
        ISelectedParameterPresenterViewModel
    {
        IEnumerable<IScatterplotDisplaySetViewModel> DisplaySets { get; set; }

        bool UseZAxis { get; set; }
    }

    /// <summary>
    /// Pairs one IScatterplotDisplaySet with the parameter controllers shown for it. Parameters has
    /// only a getter, so callers change the collection's contents rather than replacing it.
    /// </summary>
    public interface IScatterplotDisplaySetViewModel
    {
        DeferredNotificationObservableCollection<IParameterController> Parameters { get; }

        IScatterplotDisplaySet DisplaySet { get; }

        bool AllowChangeColor { get; }

        void RefreshParameters();
    }

    /// <summary>
    /// Implements IDisposable and also exposes IsDisposed, so holders can test its state before
    /// calling into it.
    /// </summary>
    internal interface IScatterplotDisplaySetProvider : IDisposable
    {
        event EventHandler<DisplaySetParameterAddedEventArgs> ScatterplotDisplaySetParameterAdded;

        event EventHandler<IdentifierEventArgs<Guid>> ScatterplotDisplaySetParameterRemoved;

        event EventHandler ScatterplotDisplaySetParametersSwapped;

        event EventHandler<IdentifierEventArgs<Guid>> ScatterplotDisplaySetRemoved;

        event EventHandler<IdentifierEventArgs<Guid>> ScatterplotDisplaySetAdded;

        event EventHandler ScatterplotDisplaySetIndexesRefreshed;

        event EventHandler<IdentifierEventArgs<Guid>> ScatterplotDisplaySetSynchronised;

        /// <summary>
        /// Carries the color array through ValueChangedEventArgs, the same AtlasColor array type
        /// that SetDisplaySetColors takes.
        /// </summary>
        event EventHandler<ValueChangedEventArgs<AtlasColor[]>> ScatterplotDisplaySetsColorsChanged;

        IReadOnlyList<IScatterplotDisplaySet> DisplaySets { get; }

        ObservableCollection<IScatterplotDisplaySetViewModel> DisplaySetViewModels { get; }

        bool IsDisposed { get; }

        bool IsUserDeletingParameter { get; set; }

        bool UseParameterColors { get; set; }
        bool UseZAxis { get; set; }

        void AddParameterController(IParameterController parameterController, int targetDisplaySetIndex,
            bool newDisplaySetToUseZAxis, bool newDisplaySetToUseParameterColors);

        void AddParameterSetController(IParameterSetController parameterSetController, bool newDisplaySetToUseZAxis,
            bool newDisplaySetToUseParameterColors);

        void Clear(CompositeSessionKey compositeSessionKey);

        IScatterplotDisplaySet FindDisplaySetByParameterControllerIdentifier(Guid instanceIdentifier);

        IScatterplotDisplaySet GetDisplaySet(Guid instanceIdentifier);

        /// <summary>
        /// Looks up a display set by its instance identifier and returns the parameter of that set
        /// that matches the given mode.
        /// </summary>
        IParameterController GetDisplaySetParameterForDataPointMode(Guid instanceIdentifier,
            ScatterplotDataPointMode dataPointMode);

        void OnCompositeSessionColorChanged(ICompositeSessionController compositeSession);

        void ReconcileParameterSetOrder();

        void RemoveAndUnlinkParameterController(IParameterController parameterController);

        void RemoveDisplaySet(IScatterplotDisplaySet scatterplotDisplaySet);

        void RemoveParameterController(IParameterController parameterController);

        void RemoveParameterControllers(IEnumerable<IParameterController> parameterControllers);

        void SelectAvailableDisplaySet();

        void SetDisplaySetColors(AtlasColor[] displaySetColors);

        void RemoveEmptySets();
    }

    internal interface IScatterplotDisplaySetViewModelFactory
    {
        IScatterplotDisplaySetViewModel Create(IScatterplotDisplaySet scatterplotDisplaySet,
            IScatterplotDisplaySetProvider scatterplotDisplaySetProvider);
    }

    internal interface IScatterplotDisplaySetProviderFactory
    {
        /// <summary>
        /// Each call builds a provider for the given IParameterSetProvider. The data-controller
        /// factory takes that same provider type alongside a display-set provider.
        /// </summary>
        IScatterplotDisplaySetProvider Create(IParameterSetProvider parameterSetProvider);
    }
}
