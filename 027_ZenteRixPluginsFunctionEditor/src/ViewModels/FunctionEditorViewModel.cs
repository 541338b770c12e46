/*
 * The view model behind the function editor window. It holds the open function documents and tool
 * windows as collections the view binds to, and exposes commands that create, save, build and
 * remove functions. It also holds the window geometry that the layout serializer registers and
 * loads. The constructor's order matters: defaults are registered before the layout loads,
 * commands exist before binding, and the controller's show calls run last, after the signal and
 * event subscriptions are in place. Controller events and bus signals lead to handlers that add,
 * replace or remove documents; those changes take a lock and are often scheduled on the
 * dispatcher. Disposal detaches controller and dock-site events and drops the shutdown
 * registration.
 */
using ActiproSoftware.Windows;
using ActiproSoftware.Windows.Extensions;
using ZenteRix.Api.Extensions;
using ZenteRix.Api;
using ZenteRix.Api.Configuration;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Functions;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Api.Presentation.Views;
using ZenteRix.Api.Presentation.Windows;
using ZenteRix.Api.Signals;
using ZenteRix.Api.Status;
using ZenteRix.Plugins.FunctionEditor.Interfaces;
using ZenteRix.Plugins.FunctionEditor.Properties;
using ZenteRix.Plugins.FunctionEditor.Signal;
using ZenteRix.Platform.Presentation.Wpf.Interfaces.StatusBar;
using System;
using System.Linq;
using ZenteRix.Api.Presentation.Commands;
using System.Collections.ObjectModel;
using System.Reactive.Concurrency;
using System.Windows;
using System.Windows.Input;

namespace ZenteRix.Plugins.FunctionEditor.ViewModels
{
    internal sealed class FunctionEditorViewModel : ViewModelBase, IFunctionEditorViewModel
    {
        private readonly IConfigurationService configurationService;
        private readonly IDispatcherSchedulerProvider dispatcherSchedulerProvider;
        private readonly IFdlFunctionDocumentViewModelFactory fdlFunctionDocumentViewModelFactory;
        private readonly IFunctionEditorController functionEditorController;
        private readonly ILogger logger;
        /// <summary>
        /// Taken around every change to FunctionDocuments in the open, remove and replace paths.
        /// ReplaceFunctionDocument holds it from its lookup through its insert, so the index it
        /// reads stays valid.
        /// </summary>
        private readonly object functionDocumentLock = new object();
        private readonly IShutdownProcessRegistry shutdownProcessRegistry;
        private readonly ISignalBus signalBus;
        private readonly ISyntaxEditorController syntaxEditorController;
        private readonly IViewFactory viewFactory;
        private readonly IViewRegistry viewRegistry;
        private readonly IWindowLayoutSerializer windowLayoutSerializer;
        /// <summary>
        /// Holds the string form of a document Guid. It is parsed only when it changes, and text
        /// that is not a Guid is stored but selects nothing.
        /// </summary>
        private string activeDocumentIdentity;
        private bool buildRunning;
        private bool hasKeyboardFocus;
        /// <summary>
        /// Window geometry and state exposed for binding. SetDefaultValues registers defaults of
        /// 600 for height and 800 for width.
        /// </summary>
        private double height;
        private double left;
        private double top;
        private double width;
        private WindowState windowState;

        /// <summary>
        /// Dependencies are stored before the Initialise and Subscribe calls run, because those
        /// methods use the fields at once.
        /// </summary>
        public FunctionEditorViewModel(ILogger logger, IConfigurationService configurationService,
            IWindowLayoutSerializer windowLayoutSerializer, IShutdownProcessRegistry shutdownProcessRegistry,
            IFunctionEditorController functionEditorController, ISignalBus signalBus,
            IFunctionDockSiteManager functionDockSiteManager,
            IFdlFunctionDocumentViewModelFactory fdlFunctionDocumentViewModelFactory,
            IKeyHandlingServiceFactory keyHandlingServiceFactory, IViewFactory viewFactory,
            IViewRegistry viewRegistry, IDispatcherSchedulerProvider dispatcherSchedulerProvider,
            ISyntaxEditorController syntaxEditorController,
            IStatusBarViewModel statusBarViewModel)
        {
            FunctionDockSiteManager = functionDockSiteManager;
            // A fresh Guid per instance keys both the key handling service and the shutdown
            // registration, so each editor window gets its own entries.
            InstanceIdentifier = Guid.NewGuid();

            ToolWindows = new DeferredNotificationObservableCollection<IFunctionEditorToolWindowViewModel>();
            FunctionDocuments = new DeferredNotificationObservableCollection<IFunctionDocumentViewModel>();

            // The returned service is not kept; only its PreviewKeyHandler event is used, and it
            // points at the static HandlePreviewKeyHandler.
            keyHandlingServiceFactory.Create(InstanceIdentifier).PreviewKeyHandler += HandlePreviewKeyHandler;

            this.logger = logger;
            this.configurationService = configurationService;
            this.windowLayoutSerializer = windowLayoutSerializer;
            this.functionEditorController = functionEditorController;
            this.signalBus = signalBus;
            this.fdlFunctionDocumentViewModelFactory = fdlFunctionDocumentViewModelFactory;
            this.viewFactory = viewFactory;
            this.viewRegistry = viewRegistry;
            this.dispatcherSchedulerProvider = dispatcherSchedulerProvider;
            this.syntaxEditorController = syntaxEditorController;
            StatusBarViewModel = statusBarViewModel;

            // Added to Disposables so the status bar view model is disposed along with this one.
            Disposables.Add(StatusBarViewModel);

            this.shutdownProcessRegistry = shutdownProcessRegistry;
            // SaveLayout runs during shutdown under this instance's key; OnDisposeManagedResources
            // removes the entry again.
            this.shutdownProcessRegistry.Register(InstanceIdentifier, SaveLayout);

            // Defaults go into the configuration service before InitialiseLayout, so they are
            // already registered when LoadLayout reads the layout settings.
            SetDefaultValues();

            InitialiseLayout();

            InitialiseCommands();
            SubscribeToSignals();
            SubscribeToEvents();

            // These run after SubscribeToSignals, so any ShowFunctionEditorToolWindow signal they
            // lead to already has a handler.
            this.functionEditorController.ShowFunctionBuildOutput();
            this.functionEditorController.ShowFunctionParameterBrowser();
            this.functionEditorController.ShowFunctionBrowser();
            this.functionEditorController.ShowFunctionProperties();
        }

        public string ActiveDocumentIdentity
        {
            get => activeDocumentIdentity;
            set
            {
                // An unchanged value returns early, so the controller selection is not reset and
                // no notification is raised.
                if (activeDocumentIdentity == value)
                {
                    return;
                }

                activeDocumentIdentity = value;
                // The controller selection is updated before listeners hear of the change, so they
                // see the new selected function.
                OnActiveDocumentIdentityChanged();
                NotifyPropertyChanged(nameof(ActiveDocumentIdentity));
            }
        }

        public ICommand BuildAllFunctionsCommand { get; set; }

        public ICommand BuildFunctionCommand { get; set; }

        /// <summary>
        /// Set by the build started and finished handlers, and read by BuildFunctionCommand's
        /// can-execute check.
        /// </summary>
        public bool BuildRunning
        {
            get => buildRunning;
            set
            {
                if (buildRunning == value)
                {
                    return;
                }

                buildRunning = value;
                NotifyPropertyChanged(nameof(BuildRunning));
            }
        }

        public ICommand CloseWindowCommand { get; set; }

        public IFunctionDockSiteManager FunctionDockSiteManager { get; }

        public ObservableCollection<IFunctionDocumentViewModel> FunctionDocuments { get; }

        public bool HasKeyboardFocus
        {
            get => hasKeyboardFocus;
            set
            {
                if (hasKeyboardFocus == value)
                {
                    return;
                }

                hasKeyboardFocus = value;
                NotifyPropertyChanged(nameof(HasKeyboardFocus));
            }
        }

        public double Height
        {
            get => height;
            set
            {
                // double.Equals treats NaN as equal to NaN, so assigning NaN twice raises no
                // second notification; the == operator would not behave this way.
                if (height.Equals(value))
                {
                    return;
                }

                height = value;
                NotifyPropertyChanged(nameof(Height));
            }
        }

        public double Left
        {
            get => left;
            set
            {
                if (left.Equals(value))
                {
                    return;
                }

                left = value;
                NotifyPropertyChanged(nameof(Left));
            }
        }

        public ICommand NewFunctionCommand { get; set; }

        public ICommand NewFunctionExampleCommand { get; set; }

        public ICommand RemoveFunctionCommand { get; set; }

        public ICommand SaveFunctionCommand { get; set; }

        /// <summary>
        /// This is false when nothing is selected, because the null-conditional gives null and null
        /// == true is false.
        /// </summary>
        private bool SelectedFunctionIsDirty => functionEditorController.SelectedFunctionDefinition?.IsDirty == true;

        public ICommand ShowFunctionBrowserCommand { get; set; }

        public ICommand ShowFunctionBuildOutputCommand { get; set; }

        public ICommand ShowFunctionParameterBrowserCommand { get; private set; }

        public ICommand ShowFunctionParametersCommand { get; set; }

        public ICommand ShowFunctionPropertiesCommand { get; set; }

        public IStatusBarViewModel StatusBarViewModel { get; }

        /// <summary>
        /// Read from resources on every get rather than stored, so no change notification is ever
        /// raised for it.
        /// </summary>
        public string Title => GetTitle();

        public ObservableCollection<IFunctionEditorToolWindowViewModel> ToolWindows { get; }

        public double Top
        {
            get => top;
            set
            {
                if (top.Equals(value))
                {
                    return;
                }

                top = value;
                NotifyPropertyChanged(nameof(Top));
            }
        }

        public ICommand ViewConstantsCommand { get; set; }

        public double Width
        {
            get => width;
            set
            {
                if (width.Equals(value))
                {
                    return;
                }

                width = value;
                NotifyPropertyChanged(nameof(Width));
            }
        }

        public WindowState WindowState
        {
            get => windowState;
            set
            {
                if (windowState == value)
                {
                    return;
                }

                windowState = value;
                NotifyPropertyChanged(nameof(WindowState));
            }
        }

        /// <summary>
        /// Detaches the handlers added in SubscribeToEvents and removes the shutdown entry before
        /// base disposal runs.
        /// </summary>
        protected override void OnDisposeManagedResources()
        {
            UnsubscribeFromEvents();
            shutdownProcessRegistry.Unregister(InstanceIdentifier);
            base.OnDisposeManagedResources();
        }

        /// <summary>
        /// Sends BuildAllFunctions on the task pool scheduler, so the command returns without
        /// waiting for the send. The cast exposes TaskPool through ISchedulerProvider.
        /// </summary>
        private void BuildAllFunctions()
        {
            ((ISchedulerProvider)dispatcherSchedulerProvider).TaskPool.Schedule(() =>
                signalBus.Send(new BuildAllFunctions()));
        }

        /// <summary>
        /// With no selection nothing happens. A dirty function is saved first so the build works on
        /// saved content, and a failed save only posts an error before the build still runs.
        /// </summary>
        private void BuildSelectedFunction()
        {
            if (functionEditorController.SelectedFunctionDefinition == null)
            {
                return;
            }

            if (SelectedFunctionIsDirty)
            {
                SaveSelectedFunction();
            }

            functionEditorController.BuildSelectedFunction();
        }

        private static void CloseWindowCommandExecuted(IWindow window)
        {
            window.Close();
        }

        /// <summary>
        /// A null controller from CreateNewFunction leaves the documents and the dock site
        /// untouched.
        /// </summary>
        private void CreateNewFunction()
        {
            var newFunctionDefinitionController = functionEditorController.CreateNewFunction();
            if (newFunctionDefinitionController == null)
            {
                return;
            }

            OpenFunctionDefinition(newFunctionDefinitionController);
        }

        /// <summary>
        /// Follows the same path as CreateNewFunction, but gets its controller from
        /// CreateNewFunctionExample.
        /// </summary>
        private void CreateNewFunctionExample()
        {
            var newFunctionDefinitionController = functionEditorController.CreateNewFunctionExample();
            if (newFunctionDefinitionController == null)
            {
                return;
            }

            OpenFunctionDefinition(newFunctionDefinitionController);
        }

        /// <summary>
        /// Returns the first document whose InstanceIdentifier matches, or null when none is open.
        /// </summary>
        private IFunctionDocumentViewModel GetFunctionDocument(Guid instanceIdentifier)
        {
            return FunctionDocuments.FirstOrDefault(x => x.InstanceIdentifier == instanceIdentifier);
        }

        private static string GetTitle()
        {
            return Resources.Title;
        }

        /// <summary>
        /// ShowToolWindow passes the view type name, so a match needs the tool window's Identity to
        /// equal that name exactly.
        /// </summary>
        private IFunctionEditorToolWindowViewModel GetToolWindow(string name)
        {
            return ToolWindows.FirstOrDefault(a => a.Identity.Equals(name));
        }

        private void HandleFunctionBuildFinished(object sender, FunctionBuildFinishedEventArgs e)
        {
            BuildRunning = false;
        }

        /// <summary>
        /// Marks the build as running and brings the build output tool window forward, so its
        /// output is visible.
        /// </summary>
        private void HandleFunctionBuildStarted(object sender, FunctionBuildStartedEventArgs e)
        {
            BuildRunning = true;

            FunctionDockSiteManager.ActivateToolWindow(Resources.FunctionBuildOutputWindowIdentity);
        }

        private void HandleFunctionDocumentClosed(object sender, FunctionDocumentClosedEventArgs eventArgs)
        {
            RemoveFunctionDocument(eventArgs.InstanceIdentifier);
        }

        /// <summary>
        /// Modification and renaming both rebuild the document, so the tab reflects the
        /// controller's current definition.
        /// </summary>
        private void HandleFunctionModified(object sender, FunctionEventArgs e)
        {
            ReplaceFunctionDocument(e);
        }

        /// <summary>
        /// The removed function's instance id doubles as the document key, because documents are
        /// keyed by the definition controller's InstanceIdentifier.
        /// </summary>
        private void HandleFunctionRemoved(object sender, FunctionEventArgs e)
        {
            RemoveFunctionDocument(e.FunctionDefinitionInstanceId);
        }

        private void HandleFunctionRenamed(object sender, FunctionEventArgs e)
        {
            ReplaceFunctionDocument(e);
        }

        private void HandleOpenFunctionDefinition(OpenFunctionDefinition payload)
        {
            OpenFunctionDefinition(payload.Data);
        }

        /// <summary>
        /// Marks a key as suppressed only when it comes from an IFunctionEditorWindow; keys from
        /// other senders pass through unchanged.
        /// </summary>
        private static void HandlePreviewKeyHandler(object sender, KeyInputInfo e)
        {
            if (sender is IFunctionEditorWindow)
            {
                e.IsSuppressed = true;
            }
        }

        /// <summary>
        /// A signal with null Data is ignored.
        /// </summary>
        private void HandleRemoveFunctionMessage(RemoveFunctionDefinition obj)
        {
            if (obj.Data != null)
            {
                RemoveFunction(obj.Data);
            }
        }

        private void HandleShowFunctionEditorToolWindow(ShowFunctionEditorToolWindow payload)
        {
            ShowToolWindow(payload.Data);
        }

        /// <summary>
        /// Only BuildFunctionCommand has a can-execute condition, which is false while a build
        /// runs; the show commands bind straight to controller methods.
        /// </summary>
        private void InitialiseCommands()
        {
            NewFunctionCommand = new DelegateCommand(CreateNewFunction);
            BuildAllFunctionsCommand = new DelegateCommand(BuildAllFunctions);
            NewFunctionExampleCommand = new DelegateCommand(CreateNewFunctionExample);
            BuildFunctionCommand = new DelegateCommand(BuildSelectedFunction, () => !BuildRunning);
            ViewConstantsCommand = new DelegateCommand(ViewConstants);
            SaveFunctionCommand = new DelegateCommand(SaveSelectedFunction);
            RemoveFunctionCommand = new DelegateCommand(RemoveSelectedFunction);
            ShowFunctionBuildOutputCommand = new DelegateCommand(functionEditorController.ShowFunctionBuildOutput);
            ShowFunctionBrowserCommand = new DelegateCommand(functionEditorController.ShowFunctionBrowser);
            ShowFunctionParameterBrowserCommand =
                new DelegateCommand(functionEditorController.ShowFunctionParameterBrowser);
            ShowFunctionPropertiesCommand = new DelegateCommand(functionEditorController.ShowFunctionProperties);
            ShowFunctionParametersCommand = new DelegateCommand(functionEditorController.ShowFunctionParameters);
            // The window to close comes in as the command parameter.
            CloseWindowCommand = new DelegateCommand<IWindow>(CloseWindowCommandExecuted);
        }

        /// <summary>
        /// The window must be registered under the function editor settings category before
        /// LoadLayout can read its stored layout.
        /// </summary>
        private void InitialiseLayout()
        {
            windowLayoutSerializer.RegisterWindow(this, Resources.SettingsCategoryFunctionEditor);
            windowLayoutSerializer.LoadLayout(this);
        }

        /// <summary>
        /// Null or non-Guid text makes TryParse return false, leaving the selection as it was; for
        /// example, "abc" changes nothing.
        /// </summary>
        private void OnActiveDocumentIdentityChanged()
        {
            if (Guid.TryParse(ActiveDocumentIdentity, out var id))
            {
                functionEditorController.SetSelectedFunctionDefinition(id);
            }
        }

        /// <summary>
        /// Reuses an open document with the controller's InstanceIdentifier, or creates one through
        /// the factory and adds it. Either way the document is then activated, so opening twice
        /// gives a single tab.
        /// </summary>
        private void OpenFunctionDefinition(IFunctionDefinitionController functionDefinitionController)
        {
            var openDocument = GetFunctionDocument(functionDefinitionController.InstanceIdentifier);
            if (openDocument == null)
            {
                openDocument = fdlFunctionDocumentViewModelFactory.Create(functionDefinitionController);

                lock (functionDocumentLock)
                {
                    FunctionDocuments.Add(openDocument);
                }
            }

            FunctionDockSiteManager.ActivateDocument(openDocument.InstanceIdentifier);
        }

        /// <summary>
        /// Every default goes under the function editor category and its layout subcategory, keyed
        /// by the setting name.
        /// </summary>
        private void RegisterDefaultLayoutSetting(string setting, int value)
        {
            configurationService.RegisterDefaultValue(Resources.SettingsCategoryFunctionEditor,
                Resources.SettingsSubCategoryLayout, setting, value);
        }

        /// <summary>
        /// Exceptions from the controller are not rethrown; they become an error status message
        /// that holds the function name and the exception text.
        /// </summary>
        private void RemoveFunction(IFunctionDefinitionController definition)
        {
            try
            {
                functionEditorController.RemoveFunction(definition);
            }
            catch (Exception ex)
            {
                SendErrorSignal(string.Format(Resources.UnableToRemoveFunction, definition.Name, ex.Message));
            }
        }

        /// <summary>
        /// The lookup runs on the calling thread, while removal and disposal are scheduled on the
        /// dispatcher. An unknown id returns at once.
        /// </summary>
        private void RemoveFunctionDocument(Guid instanceIdentifier)
        {
            var document = GetFunctionDocument(instanceIdentifier);
            if (document == null)
            {
                return;
            }

            dispatcherSchedulerProvider.Dispatcher.Schedule(
                () =>
                {
                    lock (functionDocumentLock)
                    {
                        FunctionDocuments.Remove(document);
                        document.TryDispose();
                    }
                });
        }

        private void RemoveSelectedFunction()
        {
            var selectedFunction = functionEditorController.SelectedFunctionDefinition;
            if (selectedFunction != null)
            {
                RemoveFunction(selectedFunction);
            }
        }

        /// <summary>
        /// Keeps the tab position. With documents [A, B, C] and B modified, index 1 is read, B is
        /// removed and disposed, and the new document goes in at 1, giving [A, B', C]. If the
        /// definition is no longer in the controller's list, the old document stays open.
        /// </summary>
        private void ReplaceFunctionDocument(Guid functionInstanceIdentifier)
        {
            //Replace the document with a new document using the updated function definition.
            lock (functionDocumentLock)
            {
                var document = GetFunctionDocument(functionInstanceIdentifier);
                if (document == null)
                {
                    return;
                }

                var functionDefinition =
                    functionEditorController.FunctionDefinitions.FirstOrDefault(fd =>
                        fd.InstanceIdentifier == functionInstanceIdentifier);
                if (functionDefinition == null)
                {
                    return;
                }

                // The index must be read before Remove, or IndexOf would return -1.
                var index = FunctionDocuments.IndexOf(document);

                FunctionDocuments.Remove(document);
                document.TryDispose();

                var newDocument = fdlFunctionDocumentViewModelFactory.Create(functionDefinition);
                FunctionDocuments.Insert(index, newDocument);
                FunctionDockSiteManager.ActivateDocument(newDocument.InstanceIdentifier);
            }
        }

        /// <summary>
        /// Controller events may fire off the UI thread, so the replacement is scheduled on the
        /// dispatcher.
        /// </summary>
        private void ReplaceFunctionDocument(FunctionEventArgs e)
        {
            dispatcherSchedulerProvider.Dispatcher.Schedule(
                () => ReplaceFunctionDocument(e.FunctionDefinitionInstanceId));
        }

        /// <summary>
        /// Called through the shutdown registry with this view model as the layout source.
        /// </summary>
        private void SaveLayout()
        {
            windowLayoutSerializer.SaveLayout(this);
        }

        /// <summary>
        /// With no selection it returns at once. After a successful save, it marks the syntax
        /// editor document saved by function name and posts an information status; a failure posts
        /// an error status instead.
        /// </summary>
        private void SaveSelectedFunction()
        {
            var selectedFunction = functionEditorController.SelectedFunctionDefinition;
            if (selectedFunction == null)
            {
                return;
            }

            try
            {
                functionEditorController.Save(selectedFunction);
                syntaxEditorController.MarkDocumentSaved(selectedFunction.Name);
                SendFunctionStatusSignal(string.Format(Resources.SavedFunctionFormatString, selectedFunction.Name));
            }
            catch (Exception ex)
            {
                SendErrorSignal(string.Format(Resources.UnableToSaveFunction, selectedFunction.Name, ex.Message));
            }
        }

        private void SendErrorSignal(string errorMessage)
        {
            SendFunctionStatusSignal(errorMessage, StatusMessageState.Error);
        }

        /// <summary>
        /// Despite its name, errorMessage also carries information text; the state defaults to
        /// Information.
        /// </summary>
        private void SendFunctionStatusSignal(string errorMessage,
            StatusMessageState statusMessageState = StatusMessageState.Information)
        {
            // StatusBarViewModel subscribes to FunctionStatusMessage in SubscribeToSignals, so
            // these messages reach the status bar.
            signalBus.Send(
                new FunctionStatusMessage(
                    new StatusMessageDetails(errorMessage, statusMessageState)));
        }

        private void SetDefaultValues()
        {
            RegisterDefaultLayoutSetting(Resources.SettingHeight, 600);
            RegisterDefaultLayoutSetting(Resources.SettingWidth, 800);
        }

        /// <summary>
        /// A tool window that is not known yet is added only when its view's DataContext is an
        /// IFunctionEditorToolWindowViewModel, and is silently skipped otherwise. A known one is
        /// activated instead of added again, which avoids duplicates.
        /// </summary>
        private void ShowToolWindow(ShowFunctionEditorToolWindowDetails details)
        {
            var existing = GetToolWindow(details.ViewTypeName);

            //If it doesn't exist, add it to the view model.
            if (existing == null)
            {
                if (details.View?.DataContext is IFunctionEditorToolWindowViewModel viewModel)
                {
                    ToolWindows.Add(viewModel);
                }
            }
            else
            {
                FunctionDockSiteManager.ActivateToolWindow(existing.Identity);
            }
        }

        private void SubscribeToEvents()
        {
            FunctionDockSiteManager.FunctionDocumentClosed += HandleFunctionDocumentClosed;
            functionEditorController.FunctionModified += HandleFunctionModified;
            functionEditorController.FunctionRemoved += HandleFunctionRemoved;
            functionEditorController.FunctionRenamed += HandleFunctionRenamed;
            functionEditorController.FunctionBuildStarted += HandleFunctionBuildStarted;
            functionEditorController.FunctionBuildFinished += HandleFunctionBuildFinished;
        }

        /// <summary>
        /// The subscription handle goes into Disposables, so the handler stays attached for this
        /// view model's lifetime.
        /// </summary>
        private void SubscribeToSignal<TSignal>(Action<TSignal> signalHandler) where TSignal : ISignal
        {
            Disposables.Add(signalBus.Subscribe(signalHandler));
        }

        private void SubscribeToSignals()
        {
            SubscribeToSignal<ShowFunctionEditorToolWindow>(HandleShowFunctionEditorToolWindow);
            SubscribeToSignal<OpenFunctionDefinition>(HandleOpenFunctionDefinition);
            StatusBarViewModel.SubscribeToSignal<FunctionStatusMessage>();
            SubscribeToSignal<RemoveFunctionDefinition>(HandleRemoveFunctionMessage);
        }

        /// <summary>
        /// Mirrors SubscribeToEvents handler for handler, so the controller and dock site stop
        /// referencing this instance.
        /// </summary>
        private void UnsubscribeFromEvents()
        {
            FunctionDockSiteManager.FunctionDocumentClosed -= HandleFunctionDocumentClosed;
            functionEditorController.FunctionModified -= HandleFunctionModified;
            functionEditorController.FunctionRemoved -= HandleFunctionRemoved;
            functionEditorController.FunctionRenamed -= HandleFunctionRenamed;
            functionEditorController.FunctionBuildStarted -= HandleFunctionBuildStarted;
            functionEditorController.FunctionBuildFinished -= HandleFunctionBuildFinished;
        }

        /// <summary>
        /// If the view cannot be created, it logs an error and shows nothing. Otherwise the host
        /// window is set before Show, and the window is then activated to bring it forward.
        /// </summary>
        private void ViewConstants()
        {
            var window = viewFactory.CreateView<IConstantEditorWindow>(Resources.ConstantEditorWindowIdentity);
            if (window == null)
            {
                logger.Error("Failed to create view for the Constant Editor.");
                return;
            }

            viewRegistry.SetHostWindowOn(window);
            window.Show();
            window.Activate();
        }
    }
}
