/*
 * Provides the application's main window and exposes it through IWindow and IView. A two-way
 * IsBusy binding to the DataContext shows or removes a busy indicator built on a worker thread.
 * Once loaded, the window hooks its Win32 message loop. There it blocks activation when a click
 * lands on the main menu or a toolbar, brings itself to the front on the show-me message, and
 * re-arranges windows on display or non-client activation changes. A SystemInitialised signal
 * flashes its taskbar entry. PageUp and PageDown cycle the dock site's documents.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Presentation.Views;
using ZenteRix.Api.Presentation.Windows;
using ZenteRix.Api.Signals;
using ZenteRix.Host.Docking;
using ZenteRix.Host.Styles;
using ZenteRix.Host.WindowsOrganize;
using WinForms = System.Windows.Forms;

namespace ZenteRix.Host.Views;

/// <summary>
/// Interaction logic for MainWindow.xaml
/// </summary>
[ExcludeFromCodeCoverage]
internal sealed partial class MainWindow : Window, IMainWindow
{
    public static readonly DependencyProperty NotifyLoadedCommandProperty =
        DependencyProperty.Register(nameof(NotifyLoadedCommand), typeof(ICommand), typeof(MainWindow),
            new PropertyMetadata(null));

    public static readonly DependencyProperty IsBusyProperty =
        DependencyProperty.Register("IsBusy", typeof(bool), typeof(MainWindow), new PropertyMetadata(false,
            OnIsBusyChanged));

    /// <summary>
    /// Win32 WM_NCACTIVATE, sent when the non-client area is activated or deactivated;
    /// FilterMessage handles it like a display change.
    /// </summary>
    private const int WmNcactivate = 0x0086;

    /// <summary>
    /// Static so the static hit-test callback can set it; ClickedMainMenuOrToolBarItem resets it
    /// before each hit test and reads it afterwards.
    /// </summary>
    private static bool mainMenuOrToolBarClicked;
    private readonly ISignalBus signalBus;
    private readonly WindowsInScreenOrganizer windowsInScreenOrganizer;

    public MainWindow(ISignalBus signalBus)
    {
        InitializeComponent();
        BindIsBusyFlag();
        Icon = AtlasDockSite.CreateAtlasIcon();
        // Registered with handledEventsToo set to true, so PageUp and PageDown reach the handler
        // even when a child control already handled the key.
        AddHandler(KeyDownEvent, new KeyEventHandler(MainWindow_KeyEventHandler), true);
        this.signalBus = signalBus;
        this.signalBus.Subscribe<SystemInitialised>(HandleSystemInitialisedSignal);

        // Loaded, ContentRendered and Closed drive the window hooks and the lifespan actions.
        SubscribeToEvents();

        windowsInScreenOrganizer = new WindowsInScreenOrganizer(new ActiveWindowsProvider(), new DisplayScreenProvider(this));
    }

    public ICommand NotifyLoadedCommand
    {
        get => (ICommand) GetValue(NotifyLoadedCommandProperty);
        set => SetValue(NotifyLoadedCommandProperty, value);
    }

    private void BindIsBusyFlag()
    {
        var isBusyBinding = new System.Windows.Data.Binding
        {
            Path = new PropertyPath("IsBusy"),
            Mode = System.Windows.Data.BindingMode.TwoWay,
        };

        SetBinding(IsBusyProperty, isBusyBinding);
    }

    private bool ClickedMainMenuOrToolBarItem()
    {
        // The flag is reset first so a result from an earlier click can't carry over.
        mainMenuOrToolBarClicked = false;
        var absoluteMouseLocation = Mouse.GetPosition(this);
        // The hit test walks visuals under the mouse from top to bottom; HitTestCallback stops at
        // the first one inside the main menu or a toolbar, and otherwise the flag stays false.
        VisualTreeHelper.HitTest(
            this,
            null,
            HitTestCallback,
            new PointHitTestParameters(absoluteMouseLocation));
        return mainMenuOrToolBarClicked;
    }

    private nint FilterMessage(nint hwnd, int msg, nint wParam, nint lParam, ref bool handled)
    {
        // We ignore the window handle for now. This way, when we move to a multimonitored environment, we can figure it out from the window handle.
        if (msg == NativeMethods.WmMouseactivate)
        {
            //Stops the scenario where clicking on a toolbar button toggles menu to Edit or View
            if (ClickedMainMenuOrToolBarItem())
            {
                // Answering the mouse-activate message with MA_NOACTIVATE keeps the click from
                // activating the window, while the click itself still reaches the control.
                handled = true;
                return new nint(NativeMethods.MaNoactivate);
            }
        }
        else if (msg == NativeMethods.WmShowme)
        {
            // A minimized window is restored first, so bringing it forward has something visible
            // to show.
            if (WindowState == WindowState.Minimized)
            {
                WindowState = WindowState.Normal;
            }

            //Window merely activated doesn't come to front. But forcing it to top, and setting into non-topmost, brings it to front while retaining old state.
            var oldTopmost = Topmost;
            Topmost = true;
            Topmost = oldTopmost;
            handled = true;
        }
        else if (msg == NativeMethods.WmDisplayChange || msg == WmNcactivate)
        {
            // WindowsInScreenOrganizer re-arranges windows here; the message is not marked
            // handled, so default processing still runs.
            windowsInScreenOrganizer.Organize();
        }

        return System.IntPtr.Zero;
    }

    private static T? GetVisualParent<T>(object childObject) where T : System.Windows.Media.Visual
    {
        DependencyObject? child = childObject as DependencyObject;
        // The start object itself is tested first, so a hit that is already a T is returned as is;
        // null is returned when no ancestor matches.
        while ((child != null) && !(child is T))
        {
            child = VisualTreeHelper.GetParent(child);
        }

        return child as T;
    }

    private void HandleClosed(object sender, System.EventArgs eventArgs)
    {
        ClosedAction?.Invoke();
    }

    private void HandleContentRendered(object sender, System.EventArgs eventArgs)
    {
        LoadedAction?.Invoke();
        // Unsubscribing makes LoadedAction run only on the first render.
        ContentRendered -= HandleContentRendered;
    }

    private void HandleKeyboardAllFocusChangesExceptTextBoxSelection(KeyboardFocusChangedEventArgs e)
    {
        // Prevent mouse focus from going to other window components.
        //Obscure bug where when text is clicked in textbox, it highlights whole text. But don't do for textbox itself, which interprets the mouse clicks internally.
        if (e.NewFocus.GetType() != typeof(System.Windows.Controls.MenuItem) && e.NewFocus.GetType() != typeof(System.Windows.Controls.TextBox))
        {
            e.Handled = true;
        }
    }


    private void HandleLoaded(object sender, RoutedEventArgs e)
    {
        WinForms.Application.EnableVisualStyles();
        // The hooks need the window's HwndSource, which exists only once the window has loaded, so
        // this can't be done in the constructor.
        InitWindowHooks();
        NotifyLoadedCommand?.Execute(null);
    }

    private void HandleMenuPreviewGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
    {
        var menu = (System.Windows.Controls.Menu) sender;
        if (menu.IsMainMenu)
        {
            // Stops the main menu from taking keyboard focus.
            e.Handled = true;
        }
    }

    private void HandleSystemInitialisedSignal(SystemInitialised signal)
    {
        if (!Dispatcher.CheckAccess())
        {
            // Invoke runs the handler synchronously on the UI thread and blocks the signalling
            // thread until it finishes.
            Dispatcher.Invoke(() => HandleSystemInitialisedSignal(signal));
            return;
        }

        // The handle is read on the dispatcher thread; before the window is shown it is zero.
        nint hwnd = new WindowInteropHelper(this).Handle;

        HighlightedTaskbarEntry.FlashNotification(hwnd);
    }

    private void HandleToolBarPreviewGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
    {
        HandleKeyboardAllFocusChangesExceptTextBoxSelection(e);
    }

    private static HitTestResultBehavior HitTestCallback(HitTestResult result)
    {
        // Check if we hit one of our controls
        var hitObject = result.VisualHit;

        // A main menu is checked before a toolbar; either one sets the shared flag and stops the
        // walk.
        var menu = GetVisualParent<System.Windows.Controls.Menu>(hitObject);
        if (menu != null && menu.IsMainMenu)
        {
            mainMenuOrToolBarClicked = true;
            return HitTestResultBehavior.Stop;
        }

        var toolBar = GetVisualParent<System.Windows.Controls.ToolBar>(hitObject);
        if (toolBar != null)
        {
            mainMenuOrToolBarClicked = true;
            return HitTestResultBehavior.Stop;
        }

        return HitTestResultBehavior.Continue;
    }

    private void InitWindowHooks()
    {
        // Both settings are process-wide, not limited to this window.
        HwndSource.DefaultAcquireHwndFocusInMenuMode = true;

        // NOTE: "When the RestoreFocusMode property is set to Auto, KeyboardFocus is
        // restored when the focused element is moved from one focus scope to another,
        // presumably because of a mouse click.
        // See also this link see http://msdn2.microsoft.com/en-us/library/ms754953.aspx
        Keyboard.DefaultRestoreFocusMode = RestoreFocusMode.None;

        // Filters the messages needed for controlling window keyboard and mouse behaviors
        var presentationSource = (HwndSource) PresentationSource.FromVisual(this);
        // FilterMessage runs for every message this window receives from now on.
        presentationSource.AddHook(FilterMessage);
    }

    private void MainWindow_KeyEventHandler(object sender, KeyEventArgs e)
    {
        switch (e.Key)
        {
            case Key.PageUp:
                // PageUp moves to the next document and PageDown to the previous one; the event is
                // not marked handled.
                MainDockSite.ActivateNextDocument();
                break;
            case Key.PageDown:
                MainDockSite.ActivatePreviousDocument();
                break;
        }
    }

    private static void OnIsBusyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var simpleWindow = d as MainWindow;
        if (simpleWindow == null)
        {
            return;
        }

        var isBusy = (bool) e.NewValue;
        if (isBusy)
        {
            // True builds the indicator on a worker thread and false tears it down, so the
            // indicator's UI runs on its own thread.
            BusyIndicatorHelper.CreateBusyIndicatorOnWorkerThread(simpleWindow);
        }
        else
        {
            BusyIndicatorHelper.DestroyBusyIndicatorOnWorkerThread(simpleWindow);
        }
    }

    private void SubscribeToEvents()
    {
        ContentRendered += HandleContentRendered;
        Closed += HandleClosed;
        Loaded += HandleLoaded;
    }

    #region IWindow implementation

    event System.EventHandler IWindow.Closed
    {
        // Explicit interface members forward to the window's own members, so callers of IWindow
        // see the same state as WPF.
        add => Closed += value;
        remove => Closed -= value;
    }

    Dispatcher IWindow.Dispatcher => Dispatcher;

    double IWindow.Height { get => Height; set => Height = value; }

    double IWindow.Left { get => Left; set => Left = value; }

    Window? IWindow.Owner { get => Owner; set => Owner = value; }

    string IWindow.Title => Title;

    double IWindow.Top { get => Top; set => Top = value; }

    double IWindow.Width { get => Width; set => Width = value; }

    WindowState IWindow.WindowState { get => WindowState; set => WindowState = value; }

    bool IWindow.Activate()
    {
        return Activate();
    }

    void IWindow.Close()
    {
        Close();
    }

    void IWindow.Show()
    {
        Show();
    }

    bool? IWindow.ShowDialog()
    {
        return ShowDialog();
    }

    #endregion IWindow implementation
    #region IView implementation

    object? IView.DataContext { get => this.DataContext; set => this.DataContext = value; }

    #endregion IView implementation

    #region Lifespan Actions

    /// <summary>
    /// Set by the owner of the window: ClosedAction runs on every Closed event, LoadedAction once
    /// on the first content render.
    /// </summary>
    public System.Action? ClosedAction { get; set; }

    public System.Action? LoadedAction { get; set; }

    #endregion Lifespan Actions
}
