/*
 * Removes parameters from the display in batches driven by a work queue. Enqueue stores a
 * parameter controller and posts a work id. Each ProcessParameter call removes one queued entry
 * and, while more remain, sets the view busy and reposts the id. Once the queue drains it clears
 * busy, then synchronises and refreshes the helper. Initialize must run before Enqueue, as the
 * work queue field is used without a null check; SetView is optional and busy updates are skipped
 * without it.
 */
using System;
using System.Collections.Concurrent;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Work;
using ZenteRix.Plugins.NumericDisplay.Helpers;
using ZenteRix.Plugins.NumericDisplay.Interfaces;

namespace ZenteRix.Plugins.NumericDisplay.Controllers
{
    internal sealed class RemoveParameterController
    {
        /// <summary>
        /// Created once per process and shared by every instance of this class.
        /// </summary>
        public static readonly Guid ProcessParameterWorkId = Guid.NewGuid();
        private readonly IParameterDisplayItemHelper displayItemHelper;

        private readonly ConcurrentQueue<IParameterController> parametersToProcess;

        private INumericDisplayView view;
        private IWorkQueue workQueue;

        public RemoveParameterController(IParameterDisplayItemHelper displayItemHelper)
        {
            this.displayItemHelper = displayItemHelper;
            parametersToProcess = new ConcurrentQueue<IParameterController>();
        }

        public void Initialize(IWorkQueue workQueue)
        {
            this.workQueue = workQueue;
        }

        internal void Enqueue(IParameterController paramController)
        {
            // Identifiers the helper does not hold are dropped here, so no work is posted for
            // them.
            if (!displayItemHelper.Contains(paramController.InstanceIdentifier))
            {
                return;
            }

            parametersToProcess.Enqueue(paramController);
            workQueue.Enqueue(ProcessParameterWorkId);
        }

        internal bool PendingWork()
        {
            return parametersToProcess.Count > 0;
        }

        internal void ProcessParameter()
        {
            if (parametersToProcess.TryDequeue(out var controller))
            {
                displayItemHelper.RemoveParameterFromCollection(controller.InstanceIdentifier);
            }

            if (PendingWork())
            {
                view?.UpdateIsBusy(true);
                workQueue.Enqueue(ProcessParameterWorkId);
                return;
            }

            // Synchronisation and refresh run once per drained batch, not once per removal.
            view?.UpdateIsBusy(false);
            displayItemHelper.PerformSynchronisation();
            displayItemHelper.RefreshView();
        }

        internal void SetView(INumericDisplayView view)
        {
            this.view = view;
        }
    }
}
