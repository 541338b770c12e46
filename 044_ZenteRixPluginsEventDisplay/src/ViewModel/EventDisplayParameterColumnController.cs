/*
 * Keeps the parameter columns of an event display in step with a parameter set provider. The
 * constructor creates a column for each current parameter set that has a primary, then subscribes
 * to five provider events. Added parameters create columns, and removed parameters drop the column
 * of their parent set along with its data. Either session-sync event runs column creation again,
 * and a display index refresh reorders the columns. The columns live in the event display view
 * model, which this class only forwards to, and disposal detaches the same handlers.
 */
using System;
using System.Linq;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.System;
using ZenteRix.Api.Data.Parameters;

namespace ZenteRix.Plugins.EventDisplay.ViewModel
{
    public sealed class EventDisplayParameterColumnController: DisposableBase
    {
        private readonly EventDisplayViewModel eventDisplayViewModel;
        private readonly ILogger logger;
        private readonly IParameterSetProvider parameterSetProvider;

        public EventDisplayParameterColumnController(
            IParameterSetProvider parameterSetProvider,
            EventDisplayViewModel eventDisplayViewModel,
            ILogger logger)
        {
            this.parameterSetProvider = parameterSetProvider;
            this.eventDisplayViewModel = eventDisplayViewModel;
            this.logger = logger;

            // Columns are created before subscribing, so this pass covers the sets that already
            // exist and the handlers cover later changes.
            InitializeParameterColumns();
            SubscribeToEvents();
        }

        /// <summary>
        /// Builds a new list from the view model's column map on every read, so callers get a
        /// snapshot that later additions or removals do not change; order follows the map's
        /// enumeration.
        /// </summary>
        public System.Collections.Generic.List<ParameterColumnViewModel> ParameterColumnItems =>
            eventDisplayViewModel.ParameterColumns.Values.ToList();

        /// <summary>
        /// Public so it can run again; it is also the body of the handler for both session-sync
        /// events. With no parameter sets it returns without touching the view model.
        /// </summary>
        public void InitializeParameterColumns()
        {
            if (parameterSetProvider.ParameterSetControllers.Count == 0)
            {
                return;
            }

            foreach (IParameterSetController pset in parameterSetProvider.ParameterSetControllers)
            {
                CreateParameterColumn(pset);
            }
        }

        /// <summary>
        /// Detaches every handler that SubscribeToEvents attached; both sync events share one
        /// handler, so it is removed from each. Called from disposal.
        /// </summary>
        public void UnsubscribeToEvents()
        {
            parameterSetProvider.DisplayIndexesRefreshed -= HandleParameterSetProviderDisplayIndexesRefreshed;
            parameterSetProvider.ParameterControllerAdded -= HandleParameterControllerAdded;
            parameterSetProvider.ParameterControllerRemoved -= HandleParameterControllerRemoved;
            parameterSetProvider.ParameterSetControllerSyncedToSession -= HandleParameterSetControllerSyncedToSession;
            parameterSetProvider.AllParameterSetControllersSyncedToSession -= HandleParameterSetControllerSyncedToSession;
        }

        public void UpdateParameterControllerData()
        {
            // clear column data so that we don't re-add existing events
            ClearColumnData();

            // Sets are refreshed in the provider's order; a null set is logged and skipped, and a
            // set without a primary is skipped quietly.
            foreach (IParameterSetController pset in parameterSetProvider.ParameterSetControllers)
            {
                UpdateParameterColumn(pset);
            }
        }

        protected override void OnDisposeManagedResources()
        {
            UnsubscribeToEvents();
        }

        private void AddColumn(IParameterSetController parameterSetController)
        {
            eventDisplayViewModel.AddColumn(parameterSetController);
        }

        private void ClearColumnData()
        {
            eventDisplayViewModel.ClearColumnData();
        }

        /// <summary>
        /// Shared by the start-up, sync and add paths. A null set throws, whereas a set whose
        /// Primary is null just gets no column on this call; any later add or sync checks it again.
        /// </summary>
        private void CreateParameterColumn(IParameterSetController parameterSetController)
        {
            if (parameterSetController is null)
            {
                throw new ArgumentNullException("ParameterSetController cannot be null");
            }

            if (parameterSetController.Primary is null)
            {
                return;
            }

            AddColumn(parameterSetController);
        }

        /// <summary>
        /// Both the set and the added parameter must be present, otherwise the error is logged and
        /// nothing changes; only the set is passed on, so columns are per set, not per parameter.
        /// </summary>
        private void HandleParameterControllerAdded(object sender, ParameterControllerEventArgs e)
        {
            IParameterSetController parameterSetController = e.ParameterSetController;
            IParameterController parameterController = e.Parameter;
            if (parameterSetController is null || parameterController is null)
            {
                logger.Error("Parameter set and parameter cannot be null");
                return;
            }

            CreateParameterColumn(parameterSetController);
        }

        /// <summary>
        /// The column is looked up by the removed parameter's ParentInstanceIdentifier, so removing
        /// any one parameter drops the column for its whole set; if no column matches, nothing
        /// happens.
        /// </summary>
        private void HandleParameterControllerRemoved(object sender, ParameterControllerEventArgs e)
        {
            IParameterController parameterController = e.Parameter;
            if (parameterController is null)
            {
                logger.Error("Parameter cannot be null");
                return;
            }

            // Find the corresponding column
            if (!eventDisplayViewModel.ParameterColumns.TryGetValue(parameterController.ParentInstanceIdentifier,
                                                                    out ParameterColumnViewModel parameterColumnInfo))
            {
                return;
            }

            // remove the  column from the view.
            RemoveColumn(parameterColumnInfo);

            // remove the column data
            RemoveColumnData(parameterColumnInfo);
        }

        /// <summary>
        /// Attached to both the single-set and the all-sets sync event; either way every set in the
        /// provider goes through column creation again, not only the synced one.
        /// </summary>
        private void HandleParameterSetControllerSyncedToSession(object sender, ParameterSetControllersEventArgs e)
        {
            InitializeParameterColumns();
        }

        /// <summary>
        /// Passes the reordered sets straight to the view model, which owns the column indexes.
        /// </summary>
        private void HandleParameterSetProviderDisplayIndexesRefreshed(object sender,
                                                                       ParameterSetControllersIndexChangeEventArgs e)
        {
            UpdateColumnIndices(e.ParameterSetControllers);
        }

        private void RemoveColumn(ParameterColumnViewModel parameterColumnInfo)
        {
            eventDisplayViewModel.RemoveColumn(parameterColumnInfo);
        }

        private void RemoveColumnData(ParameterColumnViewModel parameterColumnInfo)
        {
            eventDisplayViewModel.RemoveColumnData(parameterColumnInfo);
        }

        private void SubscribeToEvents()
        {
            parameterSetProvider.DisplayIndexesRefreshed +=
                HandleParameterSetProviderDisplayIndexesRefreshed;
            parameterSetProvider.ParameterControllerAdded +=
                HandleParameterControllerAdded;
            parameterSetProvider.ParameterControllerRemoved +=
                HandleParameterControllerRemoved;
            parameterSetProvider.ParameterSetControllerSyncedToSession +=
                HandleParameterSetControllerSyncedToSession;
            parameterSetProvider.AllParameterSetControllersSyncedToSession +=
                HandleParameterSetControllerSyncedToSession;
        }

        private void UpdateColumnIndices(
            System.Collections.Generic.IEnumerable<IParameterSetController> parameterSetControllers)
        {
            eventDisplayViewModel.UpdateColumnIndexes(parameterSetControllers);
        }

        /// <summary>
        /// Unlike CreateParameterColumn, a null set is logged rather than thrown, so one bad entry
        /// does not stop the refresh of the remaining sets.
        /// </summary>
        private void UpdateParameterColumn(IParameterSetController parameterSetController)
        {
            if (parameterSetController is null)
            {
                logger.Error("Parameter set cannot be null");
                return;
            }

            if (parameterSetController.Primary is null)
            {
                return;
            }

            eventDisplayViewModel.UpdateColumn(parameterSetController);
        }
    }
}
