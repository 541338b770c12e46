using System;
using System.Collections.Generic;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Sessions;

namespace ZenteRix.Api.Presentation.ParameterBrowser
{
    /// <summary>
    /// What the parameter browser shows: the parameter groups of the set of the active display, the parameters of the
    /// selected group that pass the type filters and the filter text, and the presenter of the active display's type.
    /// </summary>
    public interface IParameterBrowserController : IDisposable
    {
        /// <summary>
        /// The set whose parameters are browsed was taken again (it may be another set).
        /// </summary>
        event EventHandler<ParameterBrowserRefreshEventArgs> Refreshed;

        /// <summary>
        /// The parameter groups of the browsed set changed (parameters of its sessions changed).
        /// </summary>
        event EventHandler ParameterGroupsSynchronised;

        event EventHandler FilteredParametersChanged;

        /// <summary>
        /// Raised after the filtered parameters were worked out again.
        /// </summary>
        event EventHandler ParametersRefreshed;

        event EventHandler SelectedCompositeSessionContainerControllerChanged;

        /// <summary>
        /// One of <see cref="ShowFunctions"/>, <see cref="ShowSlowRowParameters"/>, <see cref="ShowVirtualParameters"/> changed.
        /// </summary>
        event EventHandler ParameterTypeFilterChanged;

        event EventHandler SelectedParameterPresenterInstanceChanged;

        ICompositeSessionContainerController SelectedCompositeSessionContainerController { get; }

        IEnumerable<IParameterGroup> ParameterGroups { get; }

        IParameterGroup SelectedParameterGroup { get; set; }

        /// <summary>
        /// The parameters of the selected group (of all groups when none is selected) that pass the filters.
        /// </summary>
        IReadOnlyList<IParameterSet> FilteredParameters { get; }

        /// <summary>
        /// Text that a parameter's name or description must hold (any case) to be shown; empty shows all.
        /// </summary>
        string FilterText { get; set; }

        bool ShowFunctions { get; set; }

        bool ShowSlowRowParameters { get; set; }

        bool ShowVirtualParameters { get; set; }

        /// <summary>
        /// The presenter of the selected parameters for the active display's type; null when there is none.
        /// </summary>
        SelectedParameterPresenterInstance SelectedParameterPresenterInstance { get; }

        /// <summary>
        /// Takes the set of the active display again and raises <see cref="Refreshed"/>.
        /// </summary>
        void Refresh();

        /// <summary>
        /// Works out the filtered parameters again.
        /// </summary>
        void RefreshParameters();

        /// <summary>
        /// Whether the active display takes parameters.
        /// </summary>
        bool CanAddParameters();

        /// <summary>
        /// Adds the parameter sets to the active display.
        /// </summary>
        void AddParameters(IEnumerable<IParameterSet> parameterSets);
    }
}
