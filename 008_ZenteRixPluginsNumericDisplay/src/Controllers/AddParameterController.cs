using System;
using System.Collections.Concurrent;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Work;
using ZenteRix.Plugins.NumericDisplay.Helpers;
using ZenteRix.Plugins.NumericDisplay.Interfaces;

namespace ZenteRix.Plugins.NumericDisplay.Controllers
{
    /// <summary>
    /// Queues controllers and processes them into the model.
    /// </summary>
    internal sealed class AddParameterController
    {
        /// <summary>
        /// Generated per process, so this id only matches work enqueued by this run; one id is
        /// reused for every queued parameter.
        /// </summary>
        public static readonly Guid ProcessParameterWorkId = Guid.NewGuid();

        private readonly IParameterDisplayItemHelper displayItemHelper;

        /// <summary>
        /// Concurrent because Enqueue can run on a different thread from ProcessParameter on the
        /// work queue.
        /// </summary>
        private readonly ConcurrentQueue<IParameterController> parametersToProcess;

        private IWorkQueue workQueue;
        private INumericDisplayView view;

        /// <summary>
        /// Initializes a new instance of this class. This should be done through NumericDisplayController.
        /// </summary>
        /// <param name="displayItemHelper">An IParameterDisplayItemHelper that handles the model logic.</param>
        public AddParameterController(IParameterDisplayItemHelper displayItemHelper)
        {
            this.displayItemHelper = displayItemHelper;
            this.parametersToProcess = new ConcurrentQueue<IParameterController>();
        }

        /// <summary>
        /// Initializes the controller with required variables. This should be done through NumericDisplayController.
        /// </summary>
        /// <param name="workQueue">An IWorkQueue, which is the main thread.</param>
        public void Initialize(IWorkQueue workQueue)
        {
            this.workQueue = workQueue;
        }

        /// <summary>
        /// Queues a IParameterController to be processed.
        /// </summary>
        /// <param name="parameterController">A controller to add to the view.</param>
        public void Enqueue(IParameterController parameterController)
        {
            // Parameters without an identifier or already displayed are not processed.
            if (string.IsNullOrEmpty(parameterController.Identifier) || this.displayItemHelper.Contains(parameterController.InstanceIdentifier))
            {
                // Returns without touching the queue, so a duplicate or unnamed controller never
                // triggers a processing pass.
                return;
            }
            
            // The controller is queued before the work item so that the pass it triggers finds
            // something to dequeue.
            this.parametersToProcess.Enqueue(parameterController);
            // Must be called after Initialize, since workQueue is null until then.
            this.workQueue.Enqueue(ProcessParameterWorkId);
        }

        /// <summary>
        /// Determines if there is work still to do.
        /// </summary>
        /// <returns>True if there are more parameters to process, false otherwise.</returns>
        public bool PendingWork()
        {
            return this.parametersToProcess.Count > 0;
        }

        /// <summary>
        /// Processes a single parameter.
        /// </summary>
        public void ProcessParameter()
        {
            // Try to dequeue the first parameter controller in the queue and process it.
            if (this.parametersToProcess.TryDequeue(out IParameterController parameterController))
            {
                // Handles exactly one controller per call; with nothing dequeued, the call still
                // falls through to the pending check below.
                this.displayItemHelper.ProcessParameter(parameterController);
            }

            // Work is re-enqueued one item at a time, so the queue stays responsive during large
            // batches.
            if (this.PendingWork())
            {
                this.view?.UpdateIsBusy(true);
                this.workQueue.Enqueue(ProcessParameterWorkId);
            }
            else
            {
                // Synchronisation and the UI update run once, only when the queue is empty, not
                // per parameter.
                this.view?.UpdateIsBusy(false);
                this.displayItemHelper.PerformSynchronisation();
                this.workQueue.Enqueue(NumericDisplayController.UpdateUiWorkId, true);
            }
        }
        /// <summary>
        /// Sets the view. This should be done through NumericDisplayController.
        /// </summary>
        /// <param name="view">A INumericDisplayView.</param>
        public void SetView(INumericDisplayView view)
        {
            this.view = view;
        }
    }
}
