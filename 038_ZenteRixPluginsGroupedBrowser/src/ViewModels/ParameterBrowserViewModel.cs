/*
 * Parameter browser view model built on the grouped browser base. The constructor registers the
 * parameter controller with the aggregator, makes its first group the aggregator's selection and
 * subscribes to its action requests, which are re-raised as ParameterActionRequested; disposal
 * unsubscribes. The show-filter properties and session methods pass straight to the controller,
 * and GetAvailableColumns appends parameter columns after the base ones.
 */
#region Using Directives

using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Menu;
using ZenteRix.Plugins.GroupedBrowser.Interfaces;
using ZenteRix.Plugins.GroupedBrowser.Models;
using ZenteRix.Plugins.GroupedBrowser.Views.Behaviors;
using System;
using System.Linq;
using System.Windows;

#endregion

namespace ZenteRix.Plugins.GroupedBrowser.ViewModels
{
    public class ParameterBrowserViewModel : GroupedBrowserViewModel, IParameterBrowserViewModel
    {
        #region Fields

        private const double UnitsColumnDefaultWidth = 100.0;
        private const double StandardColumnDefaultWidth = 50.0;
        /// <summary>
        /// Headers appended after the Units column in this order, each taking the next index and
        /// the standard width.
        /// </summary>
        private readonly string[] columnHeaders = new[]
                                                  {
                                                      "Display Min",
                                                      "Display Max",
                                                      "Format String",
                                                      "Filter Type",
                                                      "Filter Frequency",
                                                      "Constant Value",
                                                      "Constant Value Type",
                                                      "Constant Type",
                                                      "Argument Count"
                                                  };

        protected readonly ISignalBus SignalBus;
        private readonly IParameterBrowserController parameterBrowserController;

        #endregion

        #region Constructors

        public ParameterBrowserViewModel(ILogger logger,
                                         ISignalBus signalBus,
                                         IGroupedBrowserAggregatorController groupedBrowserAggregatorController,
                                         IParameterBrowserController parameterBrowserController,
                                         IDispatcherSchedulerProvider
                                             schedulerProvider,
                                         [NotNull] IContextMenuManager contextMenuManager)
            : base(logger,
                   groupedBrowserAggregatorController,
                   schedulerProvider,
                   contextMenuManager)
        {
            SignalBus = signalBus;
            this.parameterBrowserController = parameterBrowserController;

            // The selection is null when the controller has no groups.
            groupedBrowserAggregatorController.RegisterBrowserController(parameterBrowserController);
            groupedBrowserAggregatorController.SelectedGroup = this.parameterBrowserController.Groups.FirstOrDefault();

            // OnDisposeManagedResources removes the handler subscribed here.
            SubscribeToEvents();
        }

        #endregion

        #region Properties

        public bool ShowFunctions
        {
            get { return parameterBrowserController.ShowFunctions; }
            set { parameterBrowserController.ShowFunctions = value; }
        }

        public bool ShowSlowRowParameters
        {
            get { return parameterBrowserController.ShowSlowRowParameters; }
            set { parameterBrowserController.ShowSlowRowParameters = value; }
        }

        public bool ShowVirtualParameters
        {
            get { return parameterBrowserController.ShowVirtualParameters; }
            set { parameterBrowserController.ShowVirtualParameters = value; }
        }

        #endregion

        #region Methods

        private void SubscribeToEvents()
        {
            parameterBrowserController.BrowserGroupItemActionRequested += HandleParameterActionRequested;
        }

        /// <summary>
        /// Called from OnDisposeManagedResources; an override that skips this base version leaves
        /// the handler attached, so the controller keeps this view model reachable.
        /// </summary>
        protected virtual void UnsubscribeFromEvents()
        {
            parameterBrowserController.BrowserGroupItemActionRequested -= HandleParameterActionRequested;
        }

        #endregion

        #region IParameterBrowserViewModel Members

        public event EventHandler<BrowserGroupItemActionRequestedEventArgs> ParameterActionRequested;

        /// <summary>
        /// Clearing passes null to the controller as the selected session.
        /// </summary>
        public void ClearSelectedSession()
        {
            SetSelectedSession(null);
        }

        public void SetSelectedSession(ICompositeSessionController selectedSession)
        {
            parameterBrowserController.SetSelectedSession(selectedSession);
        }

        #endregion

        /// <summary>
        /// Numbering continues after the highest base index: Units next, visible, width 100, then
        /// the nine headers at width 50. Example: base indices up to 3 give Units 4, Display Min 5
        /// and so on to Argument Count 13. The base must return at least one column, since Max
        /// throws on an empty sequence.
        /// </summary>
        protected override IEnumerable<BrowserGroupItemColumnDefinition> GetAvailableColumns()
        {
            List<BrowserGroupItemColumnDefinition> columns = base.GetAvailableColumns().ToList();
            int highestIndex = columns.Max(x => x.Index);

            // Same list as columns, so the Units column is added to columns itself.
            List<BrowserGroupItemColumnDefinition> allColumns = columns;

            allColumns.Add(new BrowserGroupItemColumnDefinition()
            {
                Header = @"Units",
                Index = ++highestIndex,
                Width = UnitsColumnDefaultWidth,
                IsVisible =  true
            });

            // Deferred: the projection runs when the result is enumerated and advances the
            // captured highestIndex each time, so a second enumeration builds new columns with
            // higher indices.
            IEnumerable<BrowserGroupItemColumnDefinition> addedColumns = columnHeaders.Select(h => new BrowserGroupItemColumnDefinition()
            {
                Header = h,
                Index = ++highestIndex,
                Width = StandardColumnDefaultWidth
            });

            // Union drops any added column equal to an existing one under the column type's
            // equality and keeps first-seen order.
            return columns.Union(addedColumns);
        }

        #region Overrides of DisposableObject

        protected override void OnDisposeManagedResources()
        {
            UnsubscribeFromEvents();

            base.OnDisposeManagedResources();
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Re-raises with this view model as sender instead of the controller; without subscribers
        /// nothing happens.
        /// </summary>
        private void HandleParameterActionRequested(object sender, BrowserGroupItemActionRequestedEventArgs e)
        {
            ParameterActionRequested?.Invoke(this, e);
        }

        #endregion
    }
}
