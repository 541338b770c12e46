using System.Text;
using ZenteRix.Api.Data.Functions;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Plugins.FunctionEditor.Interfaces;
using ZenteRix.Plugins.FunctionEditor.Validation;

namespace ZenteRix.Plugins.FunctionEditor.ViewModels
{
    /// <summary>
    /// This is the View Model for the tool window that displays function build output.
    /// </summary>
    internal sealed class FunctionBuildOutputViewModel : FunctionEditorToolWindowViewModel, IFunctionBuildOutputViewModel
    {
        #region Fields

        /// <summary>
        /// The controller is shared with other tool windows; this view model only attaches handlers
        /// to its events and detaches them again on dispose.
        /// </summary>
        private readonly IFunctionEditorController functionEditorController;
        private readonly IFunctionService functionService;
        private readonly IDispatcherSchedulerProvider schedulerProvider;
        private string outputText;

        #endregion

        #region Constructor

        public FunctionBuildOutputViewModel(IFunctionService functionService, IFunctionEditorController functionEditorController, IDispatcherSchedulerProvider schedulerProvider)
        {
            this.functionService = functionService;
            this.functionEditorController = functionEditorController;
            this.schedulerProvider = schedulerProvider;
            Title = Properties.Resources.FunctionBuildOutputTitle;
            Identity = Properties.Resources.FunctionBuildOutputWindowIdentity;
            DefaultDock = ActiproSoftware.Windows.Controls.Side.Bottom;
            DockGroup = Properties.Resources.DockGroupOutput;
            IsInitiallyAutoHidden = false;

            // Subscribing in the constructor means output from a build that finishes before this
            // window exists is never shown.
            SubscribeToEvents();
        }

        #endregion

        #region Properties

        /// <summary>
        ///  This property provides the text to display in the build output panel
        /// </summary>
        public string OutputText
        {
            get
            {
                return outputText;
            }
            set
            {
                // Setting the same text again raises no change notification, so a repeated
                // identical build result leaves the panel untouched.
                if (outputText != value)
                {
                    outputText = value;
                    NotifyPropertyChanged("OutputText");
                }
            }
        }

        #endregion

        #region Methods

        protected override void OnDisposeManagedResources()
        {
            base.OnDisposeManagedResources();
            // Detaching the handlers lets the controller stop holding a reference to this disposed
            // view model through its event delegates.
            UnsubscribeFromEvents();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Formats the results from the specified build into a string.
        /// </summary>
        /// <param name="validationResults">The validation results to make printable.</param>
        /// <returns>The validation results formatted.</returns>
        private static string FormatValidationResults(FunctionValidationResults validationResults)
        {
            // Each error is followed by a blank line, and the summary line always comes last. For
            // example, two errors give "a", blank, "b", blank, then "... failed, 2 errors ...".
            // With no errors only the "succeeded, 0 errors" line appears.
            StringBuilder builder = new StringBuilder();
            int errorCount = 0;
            foreach (string message in validationResults.Errors)
            {
                builder.AppendLine(message);
                builder.AppendLine();
                errorCount++;
            }
            builder.AppendFormat("============ Function validation {0}, {1} errors ============", errorCount == 0 ? "succeeded" : "failed", errorCount);
            return builder.ToString();
        }

        /// <summary>
        /// Handles the FunctionBuildFinished event of the functionEditorController control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="FunctionBuildFinishedEventArgs"/> instance containing the event data.</param>
        private void HandleFunctionBuildFinished(object sender, FunctionBuildFinishedEventArgs e)
        {
            // The build may finish off the UI thread, so the update is queued on the dispatcher
            // scheduler. The bound OutputText therefore changes on the thread that owns the view.
            System.Reactive.Concurrency.Scheduler.Schedule(schedulerProvider.Dispatcher, () =>
                {
                    OutputText = functionService.FormatBuildResults(e.BuildResults);
                });
        }

        /// <summary>
        /// Handles the FunctionValidationFailed event of the functionEditorController control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="ZenteRix.Plugins.FunctionEditor.Interfaces.FunctionValidationResultsEventArgs"/> instance containing the event data.</param>
        private void HandleFunctionValidationFailed(object sender, FunctionValidationResultsEventArgs e)
        {
            // A failure event with no results leaves the previous output in place instead of
            // clearing it.
            var validationResults = e.ValidationResults;
            if (validationResults != null)
            {
                OutputText = FormatValidationResults(validationResults);
            }
        }

        /// <summary>
        /// Subscribes to events.
        /// </summary>
        private void SubscribeToEvents()
        {
            functionEditorController.FunctionBuildFinished += HandleFunctionBuildFinished;
            functionEditorController.FunctionValidationFailed += HandleFunctionValidationFailed;
        }

        /// <summary>
        /// Unsubscribes from events.
        /// </summary>
        private void UnsubscribeFromEvents()
        {
            functionEditorController.FunctionBuildFinished -= HandleFunctionBuildFinished;
            functionEditorController.FunctionValidationFailed -= HandleFunctionValidationFailed;
        }

        #endregion
    }
}
