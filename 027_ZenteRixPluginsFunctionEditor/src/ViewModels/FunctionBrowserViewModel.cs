/*
 * Backs the function browser tool window. It lists the function definitions held by the function
 * editor controller and shares that controller's selection: SelectedFunctionDefinition reads and
 * writes the controller's property and re-raises a notification when the controller reports a
 * change. The open and remove commands do not touch the list themselves; they send
 * OpenFunctionDefinition and RemoveFunctionDefinition signals on the signal bus. A key handling
 * service created under this window's own identifier filters key presses in preview.
 */
using System;
using System.Windows.Input;
using ZenteRix.Api;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Functions;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Plugins.FunctionEditor.Interfaces;
using ZenteRix.Plugins.FunctionEditor.Signal;
using ZenteRix.Plugins.FunctionEditor.Properties;

namespace ZenteRix.Plugins.FunctionEditor.ViewModels;

internal sealed class FunctionBrowserViewModel : FunctionEditorToolWindowViewModel, IFunctionBrowserViewModel
{
    private readonly IFunctionEditorController          functionEditorController;
    private readonly IInputCommandService               inputCommandService;
    private readonly IKeyHandlingService                keyHandlingService;
    private readonly ISignalBus                         signalBus;
    private readonly IFunctionConstants                 functionConstants;

    public FunctionBrowserViewModel(ISignalBus signalBus, IInputCommandService inputCommandService, IFunctionEditorController functionEditorController, IKeyHandlingServiceFactory keyHandlingServiceFactory, IFunctionConstants functionConstants)
    {
        this.functionEditorController = functionEditorController;
        this.functionConstants = functionConstants;
        this.inputCommandService = inputCommandService;
        this.signalBus = signalBus;

        // A fresh identifier per instance gives each browser its own key handling service.
        InstanceIdentifier               = Guid.NewGuid();

        keyHandlingService = keyHandlingServiceFactory.Create(InstanceIdentifier);

        keyHandlingService.PreviewKeyHandler += HandlePreviewKeyHandler;

        Title                            = Resources.FunctionBrowserTitle;
        Identity                         = Resources.FunctionBrowserWindowIdentity;
        DefaultDock                      = ActiproSoftware.Windows.Controls.Side.Left;
        DockGroup                        = Resources.DockGroupFunctions;
        IsInitiallyAutoHidden            = false;

        InitialiseCommands();
        SubscribeToEvents();
    }

    public DeferredNotificationObservableCollection<IFunctionDefinitionController> FunctionDefinitions =>
        functionEditorController.FunctionDefinitions;

    public ICommand OpenSelectedFunctionCommand { get; private set; } = null!;

    public ICommand RemoveFunctionCommand { get; private set; } = null!;

    public IFunctionDefinitionController? SelectedFunctionDefinition
    {
        get => functionEditorController.SelectedFunctionDefinition;
        set => functionEditorController.SelectedFunctionDefinition = value;
    }

    protected override void OnDisposeManagedResources()
    {
        UnsubscribeFromEvents();
        base.OnDisposeManagedResources();

        keyHandlingService.PreviewKeyHandler -= HandlePreviewKeyHandler;
    }

    /// <summary>
    /// Opening is enabled only for FDL functions. This matches the document view model, which
    /// requires an FDL implementation.
    /// </summary>
    private bool CanOpenSelectedFunction()
    {
        return SelectedFunctionDefinition != null && SelectedFunctionDefinition.ImplementationDefinition.ImplementationId == functionConstants.FdlUniqueId;
    }

    private void HandleFunctionEditorSelectedDefinitionChanged(object? sender, SelectedFunctionDefinitionChangedEventArgs selectedFunctionDefinitionChangedEventArgs)
    {
        NotifyPropertyChanged(nameof(SelectedFunctionDefinition));
    }

    /// <summary>
    /// Exactly Control+Q passes unsuppressed. Otherwise the key is first translated, and a digit,
    /// numpad digit or minus with Control or Shift held also passes. For example, Ctrl+5 passes,
    /// while plain 5 or Ctrl+Shift+Q is marked suppressed.
    /// </summary>
    private void HandlePreviewKeyHandler(object? sender, KeyInputInfo e)
    {
        if (e.Modifiers == ModifierKeys.Control && e.Key == Key.Q)
        {
            e.IsSuppressed = false;
            return;
        }

        var modifiers = e.Modifiers;
        // TranslateKey may rewrite both the key and the modifiers, and the checks below use the
        // translated values.
        var key = inputCommandService.TranslateKey(e.Key, ref modifiers);
        if (modifiers.HasFlag(ModifierKeys.Control) || modifiers.HasFlag(ModifierKeys.Shift))
        {
            if ((Key.D0 <= key && key <= Key.D9) || (Key.NumPad0 <= key && key <= Key.NumPad9) || key == Key.OemMinus)
            {
                e.IsSuppressed = false;
                return;
            }
        }
        e.IsSuppressed = true;
    }

    private void InitialiseCommands()
    {
        OpenSelectedFunctionCommand = new DelegateCommand(OpenSelectedFunction, CanOpenSelectedFunction);
        RemoveFunctionCommand       = new DelegateCommand(RemoveSelectedFunction, () => SelectedFunctionDefinition != null);
    }

    private void OpenSelectedFunction()
    {
        if (SelectedFunctionDefinition == null)
        {
            return;
        }
        // The signal is sent first, and then the controller's selection is set to the definition
        // that was opened.
        signalBus.Send(new OpenFunctionDefinition(SelectedFunctionDefinition));
        functionEditorController.SelectedFunctionDefinition = SelectedFunctionDefinition;
    }

    /// <summary>
    /// Removal is requested through the signal bus only; the list changes when the controller's
    /// collection does.
    /// </summary>
    private void RemoveSelectedFunction()
    {
        if (SelectedFunctionDefinition != null)
        {
            signalBus.Send(new RemoveFunctionDefinition(SelectedFunctionDefinition));
        }
    }

    private void SubscribeToEvents()
    {
        functionEditorController.SelectedFunctionDefinitionChanged += HandleFunctionEditorSelectedDefinitionChanged;
    }

    private void UnsubscribeFromEvents()
    {
        functionEditorController.SelectedFunctionDefinitionChanged -= HandleFunctionEditorSelectedDefinitionChanged;
    }
}
