/*
 * Keeps an observable list of function definition controllers in step with the function service,
 * tracks which one is selected, and creates, removes, saves and builds functions on the user's
 * behalf. The constructor subscribes to the service's add, modify, remove, rename and save events,
 * loads the list, and listens on the signal bus for quick-access additions; most service event
 * handlers marshal their work onto the dispatcher before touching the list and re-raising their
 * own events. A build validates the selection, runs the service build on the task pool, then
 * returns to the dispatcher to refresh the list, reselect by instance id and report the result.
 * Tool windows are opened by sending signals that carry views created by the view factory.
 * Disposal drops the signal subscription and unhooks the service events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.IO;
using System.Globalization;

using ZenteRix.Api;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Functions;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Dialogs;
using ZenteRix.Api.Presentation.Views;
using ZenteRix.Api.Signals;
using ZenteRix.Api.Status;
using ZenteRix.Plugins.FunctionEditor.Interfaces;
using ZenteRix.Plugins.FunctionEditor.Properties;
using ZenteRix.Plugins.FunctionEditor.Signal;
using ZenteRix.Plugins.FunctionEditor.Validation;
using ZenteRix.Plugins.GroupedBrowser.Interfaces;

namespace ZenteRix.Plugins.FunctionEditor.Controllers
{
    internal sealed class FunctionEditorController : Api.Core.System.DisposableBase, IFunctionEditorController
    {
        #region Fields

        /// <summary>
        /// Holds only the quick-access signal subscription; the service event handlers are hooked
        /// and unhooked separately through SubscribeToEvents and UnsubscribeFromEvents.
        /// </summary>
        private readonly CompositeDisposable disposables = new CompositeDisposable();

        private readonly IDialogProvider dialogProvider;
        private readonly IFunctionConstants functionConstants;
        private readonly IFunctionDefinitionControllerFactory functionDefinitionControllerFactory;
        private readonly IFunctionService functionService;
        private readonly IFunctionsFactory functionsFactory;
        /// <summary>
        /// Built once in the constructor from the factory's FDL v1 validator and used only by
        /// ValidateSelectedFunction.
        /// </summary>
        private readonly IFunctionValidator functionValidator;
        private readonly ILogger logger;
        private readonly INameGenerator nameGenerator;
        /// <summary>
        /// TaskPool runs the build off the UI thread; Dispatcher is where the list is changed and
        /// events are raised after service notifications and builds.
        /// </summary>
        private readonly IDispatcherSchedulerProvider schedulerProvider;
        private readonly ISignalBus signalBus;
        private readonly IViewFactory viewFactory;

        #endregion

        #region Constructors

        public FunctionEditorController(
            IFunctionService functionService,
            IViewFactory viewFactory,
            ISignalBus signalBus,
            ILogger logger,
            IFunctionDefinitionControllerFactory functionDefinitionControllerFactory,
            IFunctionValidatorFactory functionValidatorFactory,
            INameGenerator nameGenerator,
            IDispatcherSchedulerProvider schedulerProvider,
            IDialogProvider dialogProvider,
            IFunctionConstants functionConstants,
            IFunctionsFactory functionsFactory)
        {
            this.functionService = functionService;
            this.viewFactory = viewFactory;
            this.signalBus = signalBus;
            this.logger = logger;
            this.functionDefinitionControllerFactory = functionDefinitionControllerFactory;
            this.nameGenerator = nameGenerator;

            functionValidator = functionValidatorFactory.CreateFdlV1FunctionValidator();
            this.schedulerProvider = schedulerProvider;
            this.dialogProvider = dialogProvider;
            this.functionConstants = functionConstants;
            this.functionsFactory = functionsFactory;

            // The collection must exist before SubscribeToEvents and RefreshFunctions run, because
            // the initial refresh fills it and the handlers add to it.
            FunctionDefinitions = new DeferredNotificationObservableCollection<IFunctionDefinitionController>();

            // Service handlers are attached before the initial load, and the signal subscription
            // goes into disposables so OnDisposeManagedResources can release it.
            SubscribeToEvents();
            RefreshFunctions();
            disposables.Add(this.signalBus.Subscribe<QuickAccessFunctionAdded>(QuickAccessFunctionAdded));
        }

        #endregion

        #region Properties

        /// <summary>
        /// RefreshFunctions locks on this instance and replaces its contents in a single
        /// ClearAndAddRange call.
        /// </summary>
        public DeferredNotificationObservableCollection<IFunctionDefinitionController> FunctionDefinitions { get; }

        private IFunctionDefinitionController selectedFunctionDefinition;
        public IFunctionDefinitionController SelectedFunctionDefinition
        {
            get => selectedFunctionDefinition;
            set
            {
                // Setting the same reference again returns early, so no
                // SelectedFunctionDefinitionChanged event and no properties signal are sent.
                if (selectedFunctionDefinition == value)
                {
                    return;
                }

                var old = selectedFunctionDefinition;
                selectedFunctionDefinition = value;
                var selectedFunctionDefinitionChangedEventArgs = new SelectedFunctionDefinitionChangedEventArgs(old, value);

                SelectedFunctionDefinitionChanged?.Invoke(this, selectedFunctionDefinitionChangedEventArgs);
                // Sends the first output parameter definition of the new selection, or null when
                // the selection is cleared or the controller has none.
                signalBus.Send(new OpenOutputParameterDefinitionProperties(value?.OutputParameterDefinitions.FirstOrDefault()));
            }
        }

        #endregion

        #region Events

        public event EventHandler<FunctionEventArgs> FunctionAdded;

        public event EventHandler<FunctionBuildFinishedEventArgs> FunctionBuildFinished;

        public event EventHandler<FunctionBuildStartedEventArgs> FunctionBuildStarted;

        public event EventHandler<FunctionEventArgs> FunctionModified;

        public event EventHandler<FunctionEventArgs> FunctionRemoved;

        public event EventHandler<FunctionEventArgs> FunctionRenamed;

        public event EventHandler FunctionsRefreshed;

        public event EventHandler<FunctionValidationResultsEventArgs> FunctionValidationFailed;

        public event EventHandler<SelectedFunctionDefinitionChangedEventArgs> SelectedFunctionDefinitionChanged;

        #endregion

        #region Methods

        /// <summary>
        /// Returns silently when nothing is selected or validation fails; on a validation failure
        /// ValidateSelectedFunction has already shown the build output and raised
        /// FunctionValidationFailed.
        /// </summary>
        public void BuildSelectedFunction()
        {
            if (SelectedFunctionDefinition == null ||
                !ValidateSelectedFunction())
            {
                return;
            }

            var msg = new StatusMessageDetails(
                string.Format(Resources.BuildingFunctionFormatString, SelectedFunctionDefinition.Name),
                StatusMessageState.InProcess);
            this.signalBus.Send(new FunctionStatusMessage(msg));

            // Captured locally because the background build and the later dispatcher callback run
            // after SelectedFunctionDefinition may have changed or been cleared.
            var selectedFunctionDef = SelectedFunctionDefinition;

            FunctionBuildStarted?.Invoke(this, new FunctionBuildStartedEventArgs(selectedFunctionDef));

            // The service build runs on the task pool; everything that touches the list or raises
            // FunctionBuildFinished is scheduled back onto the dispatcher.
            schedulerProvider.TaskPool.Schedule(() =>
            {
                IFunctionBuildResults buildResults;

                try
                {
                    buildResults = functionService.BuildFunction(selectedFunctionDef.FunctionDefinition);
                }
                catch (DirectoryNotFoundException ex)
                {
                    // A missing function-files directory only posts an error status and returns,
                    // so neither the refresh nor OnFunctionBuildFinished runs for this build.
                    var err = new StatusMessageDetails(
                        string.Format(Resources.ErrorFunctionFilesDirectoryMissing, ex.Message),
                        StatusMessageState.Error);

                    signalBus.Send(new FunctionStatusMessage(err));

                    return;
                }
                catch (Exception ex)
                {
                    // Any other exception becomes a build result holding one error with the
                    // exception message, so the normal finish path reports it as a failed build.
                    buildResults = functionsFactory.CreateFunctionBuildResults();
                    buildResults.Errors.Add(functionsFactory.CreateFunctionBuildError(ex.Message));
                }

                schedulerProvider.Dispatcher.Schedule(() =>
                {
                    // Refreshing may add or drop controllers, so the function is reselected by its
                    // instance id rather than by the captured reference.
                    RefreshFunctionsAndSelectFunction(selectedFunctionDef.InstanceIdentifier);
                    // Falls back to the captured controller when reselection found no entry with
                    // that id and the selection is null.
                    OnFunctionBuildFinished(SelectedFunctionDefinition ?? selectedFunctionDef, buildResults);
                });
            });
        }


        public IFunctionDefinitionController CreateNewFunction()
        {
            // Returns null when the service cannot create an FDL definition;
            // CreateNewFunctionExample passes that null on.
            var newFunctionDefinition = functionService.CreateFunctionDefinition(functionConstants.FdlUniqueId);
            if (newFunctionDefinition == null)
            {
                return null;
            }

            // get a unique name
            var newName = nameGenerator.GenerateNewName(DefaultFunctionNameRoot, IsNewFunctionNameValid);

            // Only a definition without output parameters gets a default one, named after the new
            // function. The display maximum is parsed with NumberStyles.Any in the invariant
            // culture, so a resource value of "1,000" parses to 1000 and is written back as
            // "1000"; an unparsable value falls back to 1000.
            if (newFunctionDefinition.OutputParameterDefinitions.Count == 0)
            {
                // Get and reformat the default display maximum.
                if (!double.TryParse(Resources.DefaultDisplayMaximum, NumberStyles.Any, CultureInfo.InvariantCulture, out var displayMaximum))
                {
                    displayMaximum = 1000;
                }

                var outputParameterDefinition = functionsFactory.CreateFunctionOutputParameterDefinition(
                    newName,
                    Resources.FunctionsApplicationName,
                    string.Empty,
                    null,
                    ByteOrderType.NotApplicable,
                    null,
                    null,
                    null,
                    Resources.DefaultFunctionFormat,
                    Resources.DefaultFunctionFormat,
                    displayMaximum.ToString(CultureInfo.InvariantCulture),
                    "0.0",
                    null,
                    null,
                    string.Empty,
                    null,
                    null);

                newFunctionDefinition.AddOutputParameterDefinition(outputParameterDefinition);
            }

            // Only FDL implementations receive the placeholder code; other implementation kinds
            // are left as the service created them.
            if (newFunctionDefinition.ImplementationDefinition is IFdlFunctionImplementationDefinition fdlFunctionImplementationDefinition)
            {
                fdlFunctionImplementationDefinition.FunctionCode = ExampleFdlFunctionCode;
            }

            var newFunctionDefinitionController = this.functionDefinitionControllerFactory.Create(newFunctionDefinition, this);

            newFunctionDefinitionController.Name = newName;

            // Adding to the list makes the generated name count as taken for the next
            // IsNewFunctionNameValid check.
            FunctionDefinitions.Add(newFunctionDefinitionController);

            return newFunctionDefinitionController;
        }

        /// <summary>
        /// Placeholder body given to every new FDL function; CreateNewFunctionExample overwrites it
        /// with the example code from the resources.
        /// </summary>
        const string ExampleFdlFunctionCode = "\r\n\r\nreturn ()";
        public IFunctionDefinitionController CreateNewFunctionExample()
        {
            var newFunctionDefinitionController = CreateNewFunction();
            // The null-conditional covers the null that CreateNewFunction returns when the service
            // could not create a definition.
            if (newFunctionDefinitionController?.FunctionDefinition.ImplementationDefinition is IFdlFunctionImplementationDefinition fdlFunctionImplementationDefinition)
            {
                fdlFunctionImplementationDefinition.FunctionCode = Resources.FDLFunctionExample;
            }
            return newFunctionDefinitionController;
        }


        /// <summary>
        /// Any dialog answer other than Yes cancels the removal. The list entry itself is taken out
        /// by HandleFunctionRemoved if the service raises FunctionRemoved.
        /// </summary>
        public void RemoveFunction(IFunctionDefinitionController controller)
        {
            var alertMessage = string.Format(Resources.ConfirmFunctionDeleteMessage, controller.Name);
            var result = dialogProvider.ShowYesNoMessageBox(alertMessage, null);

            if (result != DialogResult.Yes)
            {
                return;
            }

            // The controller is flagged deleted before the service removes its definition.
            controller.IsDeleted = true;
            functionService.RemoveFunction(controller.FunctionDefinition);
            // Sent explicitly because the setter below sends nothing when the selection is already
            // null, which would leave the properties view showing the removed function.
            signalBus.Send(new OpenOutputParameterDefinitionProperties(null));
            SelectedFunctionDefinition = null;
        }

        public void Save(IFunctionDefinitionController functionDefinition)
        {
            // IsDirty is cleared only after the service save returns; if Save throws, the flag
            // stays set.
            functionService.Save(functionDefinition.FunctionDefinition);
            functionDefinition.IsDirty = false;
        }

        /// <summary>
        /// An id with no matching controller leaves the selection unchanged.
        /// </summary>
        public void SetSelectedFunctionDefinition(Guid instanceIdentifier)
        {
            var functionDefinition = GetFunctionDefinition(instanceIdentifier);
            if (functionDefinition == null)
            {
                return;
            }

            SelectedFunctionDefinition = functionDefinition;
        }

        public void ShowFunctionBrowser()
        {
            ShowToolWindow<IFunctionBrowserView>(Resources.FunctionBrowserWindowIdentity, Resources.FunctionBrowserTitle);
        }

        public void ShowFunctionBuildOutput()
        {
            ShowToolWindow<IFunctionBuildOutputView>(Resources.FunctionBuildOutputWindowIdentity, Resources.FunctionBuildOutputTitle);
        }

        public void ShowFunctionParameterBrowser()
        {
            ShowToolWindow<IGroupedBrowserToolView>(Resources.FunctionParameterBrowserWindowIdentity, Resources.FunctionParameterBrowserTitle);
        }

        public void ShowFunctionParameters()
        {
            ShowToolWindow<IFunctionParametersView>(Resources.FunctionParametersWindowIdentity, Resources.FunctionParametersTitle);
        }

        public void ShowFunctionProperties()
        {
            ShowToolWindow<IFunctionDefinitionPropertiesView>(Resources.FunctionDefinitionPropertiesWindowIdentity, Resources.FunctionDefinitionPropertiesTitle);
        }

        /// <summary>
        /// Releases the signal subscription first, then detaches from the service events.
        /// </summary>
        protected override void OnDisposeManagedResources()
        {
            this.disposables.Dispose();
            UnsubscribeFromEvents();
        }

        /// <summary>
        /// Returns the first controller with the given instance id, or null when none matches.
        /// </summary>
        private IFunctionDefinitionController GetFunctionDefinition(Guid instanceIdentifier)
        {
            return FunctionDefinitions.FirstOrDefault(x => x.InstanceIdentifier == instanceIdentifier);
        }

        private void HandleFunctionAdded(object sender, FunctionEventArgs e)
        {
            logger.Debug($"Received function added notification about {e.FunctionDefinitionInstanceId}");

            // The service may raise this event off the UI thread, so the lookup and list change
            // run on the dispatcher. If the definition is gone by then, nothing is added and
            // FunctionAdded is not raised.
            schedulerProvider.Dispatcher.Schedule(() =>
            {
                var functionDefinition = functionService.GetFunctionDefinition(e.FunctionDefinitionInstanceId);

                if (functionDefinition == null)
                {
                    return;
                }

                var newFunctionDefinitionController = functionDefinitionControllerFactory.Create(functionDefinition, this);

                FunctionDefinitions.Add(newFunctionDefinitionController);

                FunctionAdded?.Invoke(this, e);
            });
        }

        private void HandleFunctionModified(object sender, FunctionEventArgs e)
        {
            logger.Debug($"Received function modified notification about {e.FunctionDefinitionInstanceId}");

            schedulerProvider.Dispatcher.Schedule(() =>
            {
                // FunctionModified is raised only when both the service and the list still hold
                // the id and the controller was replaced.
                if (ReplaceFunctionDefinition(e.FunctionDefinitionInstanceId))
                {
                    FunctionModified?.Invoke(this, e);
                }
            });
        }

        private void HandleFunctionRemoved(object sender, FunctionEventArgs e)
        {
            logger.Debug($"Received function removed notification about {e.FunctionDefinitionInstanceId}");

            schedulerProvider.Dispatcher.Schedule(() =>
            {
                // FunctionRemoved is raised even when no matching controller was in the list.
                var oldFunctionDefinition = FunctionDefinitions.FirstOrDefault(x => x.InstanceIdentifier == e.FunctionDefinitionInstanceId);
                if (oldFunctionDefinition != null)
                {
                    FunctionDefinitions.Remove(oldFunctionDefinition);
                }

                FunctionRemoved?.Invoke(this, e);
            });
        }

        private void HandleFunctionRenamed(object sender, FunctionEventArgs e)
        {
            logger.Debug($"Received function renamed notification about {e.FunctionDefinitionInstanceId}");

            schedulerProvider.Dispatcher.Schedule(() =>
            {
                // Shares ReplaceFunctionDefinition with the modified handler; FunctionRenamed is
                // raised only when a replacement happened.
                if (ReplaceFunctionDefinition(e.FunctionDefinitionInstanceId))
                {
                    FunctionRenamed?.Invoke(this, e);
                }
            });
        }

        private void HandleFunctionSaved(object sender, FunctionSavedEventArgs e)
        {
            // Unlike the other handlers, this refresh and reselect run on the thread that raised
            // FunctionSaved.
            RefreshFunctionsAndSelectFunction(e.FunctionDefinition.InstanceIdentifier);
        }

        /// <summary>
        /// Name-generator predicate: true when no controller has exactly this name, compared with
        /// case-sensitive ordinal equality; "NewFunction" is taken while "newfunction" is still
        /// allowed.
        /// </summary>
        private bool IsNewFunctionNameValid(string newName)
        {
            return FunctionDefinitions.All(x => x.Name != newName);
        }

        private void OnFunctionBuildFinished(IFunctionDefinitionController functionDef, IFunctionBuildResults buildResults)
        {
            // The output window is queued on the dispatcher, while the status message and event
            // below are sent immediately.
            schedulerProvider.Dispatcher.Schedule(ShowFunctionBuildOutput);

            StatusMessageDetails msg;
            // A single build error is enough to report the whole build as failed.
            if (buildResults.Errors.Any())
            {
                msg = new StatusMessageDetails(
                    string.Format(Resources.ErrorBuildingFunctionFormatString, functionDef.Name),
                    StatusMessageState.Error);
            }
            else
            {
                msg = new StatusMessageDetails(
                    string.Format(Resources.BuiltFunctionFormatString, functionDef.Name),
                    StatusMessageState.Success);
            }

            this.signalBus.Send(new FunctionStatusMessage(msg));

            var functionBuildFinishedEventArgs = new FunctionBuildFinishedEventArgs(functionDef, buildResults);
            FunctionBuildFinished?.Invoke(this, functionBuildFinishedEventArgs);
        }

        /// <summary>
        /// The signal's payload is ignored; any quick-access addition triggers a full reload.
        /// </summary>
        private void QuickAccessFunctionAdded(QuickAccessFunctionAdded obj)
        {
            RefreshFunctions();
        }

        /// <summary>
        /// Snapshots the service's definitions and reuses the existing controller for each known
        /// id, so its in-memory state survives, creating controllers only for new ids. Dirty
        /// controllers the service does not know are appended after them, and clean ones it does
        /// not know are dropped. Example: list {A, B dirty, C clean}, service {A, D} gives {A (same
        /// instance), D (new), B}.
        /// </summary>
        private void RefreshFunctions()
        {
            var functionDefinitions = functionService.FunctionDefinitions.ToList();

            var newFunctionDefinitionControllers = new List<IFunctionDefinitionController>();

            lock (FunctionDefinitions)
            {
                foreach (var functionDefinition in functionDefinitions)
                {
                    // see if we already have a function with this id
                    var oldFunctionDefinition = FunctionDefinitions.FirstOrDefault(x => x.InstanceIdentifier == functionDefinition.InstanceIdentifier);

                    if (oldFunctionDefinition != null)
                    {
                        // Reused entries are taken out so that only leftovers remain for the dirty
                        // pass; whatever is left after that pass is discarded by ClearAndAddRange.
                        FunctionDefinitions.Remove(oldFunctionDefinition);
                    }

                    var newFunctionDefinitionController = oldFunctionDefinition ?? functionDefinitionControllerFactory.Create(functionDefinition, this);

                    newFunctionDefinitionControllers.Add(newFunctionDefinitionController);
                }

                // if we have dirty function that may not have been saved yet, don't overwrite it
                foreach (var dirtyFdr in FunctionDefinitions.Where(x => x.IsDirty && functionDefinitions.All(y => y.InstanceIdentifier != x.InstanceIdentifier))
                    .ToList())
                {
                    FunctionDefinitions.Remove(dirtyFdr);
                    newFunctionDefinitionControllers.Add(dirtyFdr);
                }

                // A single ClearAndAddRange replaces the contents rather than applying many
                // individual adds and removes.
                FunctionDefinitions.ClearAndAddRange(newFunctionDefinitionControllers);
            }

            // Raised after the lock is released.
            FunctionsRefreshed?.Invoke(this, EventArgs.Empty);
        }

        private void RefreshFunctionsAndSelectFunction(Guid instanceIdentifier)
        {
            // The refresh must come first so the id lookup in SetSelectedFunctionDefinition sees
            // the reloaded list.
            RefreshFunctions();
            SetSelectedFunctionDefinition(instanceIdentifier);
        }

        /// <summary>
        /// Returns false when the service no longer has the id or the list has no controller for
        /// it. Otherwise a fresh controller built from the updated definition replaces the old one
        /// and is appended at the end of the list rather than at the old position.
        /// </summary>
        private bool ReplaceFunctionDefinition(Guid functionDefinitionInstanceId)
        {
            var updatedFunctionDefinition = functionService.GetFunctionDefinition(functionDefinitionInstanceId);

            if (updatedFunctionDefinition == null)
            {
                return false;
            }

            var oldFunctionDefinition = FunctionDefinitions.FirstOrDefault(fd => fd.InstanceIdentifier == functionDefinitionInstanceId);
            if (oldFunctionDefinition == null)
            {
                return false;
            }

            var newFunctionDefinition = functionDefinitionControllerFactory.Create(updatedFunctionDefinition, this);
            FunctionDefinitions.Remove(oldFunctionDefinition);
            FunctionDefinitions.Add(newFunctionDefinition);

            return true;
        }

        private void ShowToolWindow<TView>(string viewName, string title) where TView : class, IView
        {
            // A null view or a view that is not a TView ends the call without sending any signal.
            if (!(viewFactory.CreateView<TView>(viewName, null) is TView view))
            {
                return;
            }

            ShowToolWindow(view, viewName, title);
        }

        private void ShowToolWindow(IView view, string viewName, string title)
        {
            logger.Trace("Display Properties Controller activating view: {0}", title);

            // Each request carries a new Guid, so two requests for the same window are distinct
            // messages.
            var msg = new ShowFunctionEditorToolWindowDetails(Guid.NewGuid(), view, viewName, title);

            this.signalBus.Send(new ShowFunctionEditorToolWindow(msg));
        }

        /// <summary>
        /// Every handler attached here is detached in UnsubscribeFromEvents; the two lists must be
        /// kept in step.
        /// </summary>
        private void SubscribeToEvents()
        {
            functionService.FunctionAdded += HandleFunctionAdded;
            functionService.FunctionModified += HandleFunctionModified;
            functionService.FunctionRemoved += HandleFunctionRemoved;
            functionService.FunctionRenamed += HandleFunctionRenamed;
            functionService.FunctionSaved += HandleFunctionSaved;
        }

        private void UnsubscribeFromEvents()
        {
            functionService.FunctionAdded -= HandleFunctionAdded;
            functionService.FunctionModified -= HandleFunctionModified;
            functionService.FunctionRemoved -= HandleFunctionRemoved;
            functionService.FunctionRenamed -= HandleFunctionRenamed;
            functionService.FunctionSaved -= HandleFunctionSaved;
        }

        private const string DefaultFunctionNameRoot = "NewFunction";

        /// <summary>
        /// Returns false with no selection. When the validator reports errors, the build output
        /// window is shown and FunctionValidationFailed carries the results before false is
        /// returned; warnings alone do not block the build.
        /// </summary>
        private bool ValidateSelectedFunction()
        {
            if (SelectedFunctionDefinition == null)
            {
                return false;
            }

            var functionValidationResults = functionValidator.Validate(SelectedFunctionDefinition);
            if (!functionValidationResults.Errors.Any())
            {
                return true;
            }

            ShowFunctionBuildOutput();
            FunctionValidationFailed?.Invoke(this, new FunctionValidationResultsEventArgs(functionValidationResults));

            return false;
        }

        #endregion
    }
}
