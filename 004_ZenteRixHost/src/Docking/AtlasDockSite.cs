/*
 * Hosts docking windows and sorts them by their Description text into pages, displays and tool
 * windows, then handles each kind's open, close, drag and float events. Every instance registers
 * with one application-wide manager, which is fetched from the App object and kept in a static
 * field. Closes, drags, splitter moves and primary-document changes are reported to that manager.
 * Docking menus and the dock-site context menu are rebuilt from page and display view models, with
 * rename, colour and undock items that run through static delegate commands. Page closability is
 * recomputed whenever windows open, close or float, so that a lone docked page cannot be closed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ActiproSoftware.Windows.Controls.Docking;
using ActiproSoftware.Windows.Controls.Docking.Primitives;
using ActiproSoftware.Windows.Input;
using ZenteRix.Api.Presentation.Menu;
using ZenteRix.Api.Presentation.Pages;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Host.Interfaces.Presentation;
using ZenteRix.Host.Properties;
using ZenteRix.Platform.Presentation.Wpf.Docking.Interfaces;

namespace ZenteRix.Host.Docking {
  public class AtlasDockSite : DockSite, IAtlasDockSite, IDisposable {
    /// <summary>
    /// These are compared against DockingWindow.Description to classify windows. A window whose
    /// Description matches none of them gets none of the per-kind handling.
    /// </summary>
    private const string PageType = "Page";
    private const string DisplayType = "Display";
    private const string ToolWindowType = "Tool";

    /// <summary>
    /// Menu headers are compared to this as text to find the built-in float item, so the undock
    /// item is only added while that item's header reads exactly this.
    /// </summary>
    private const string FloatMenuItemHeader = "Float";

    /// <summary>
    /// Any change raises SerializationIdChanged through HandleSerializationIdChanged. The default
    /// value is null.
    /// </summary>
    public static readonly DependencyProperty SerializationIdProperty = DependencyProperty.Register("SerializationId", typeof(string), typeof(AtlasDockSite), new PropertyMetadata(null, HandleSerializationIdChanged));

    /// <summary>
    /// One field is shared by every instance and reassigned by each constructor. All static
    /// handlers and commands reach the manager only through it, so they need at least one instance
    /// to have been built outside design mode.
    /// </summary>
    private static AtlasDockSiteManager atlasDockSiteManager;

    private bool disposed;

    public AtlasDockSite() {
      // Design-time instances return here, before anything casts Application.Current to App or
      // touches the manager.
      if (DesignerProperties.GetIsInDesignMode(this)) {
        return;
      }

      InitialiseDockSiteManager();

      // The site is linked to the manager before the menu handlers are attached, so its windows
      // are already known when a menu first opens.
      atlasDockSiteManager.LinkDockSite(this);
      MenuOpening += HandleMenuOpening;
      ContextMenuOpening += HandleContextMenuOpening;
      ToolWindowsTitleBarContextContentAlignment = 0;

      // These commands are static, so each new instance replaces them with fresh commands bound to
      // the same static handlers.
      RenamePageCommand = new DelegateCommand<RenameParameters>(ExecuteRenamePageCommand);
      UnDockPageGroupCommand = new DelegateCommand<IScopedActiveViewModel>(ExecuteUnDockPageGroupCommand);
      PageColourCommand = new DelegateCommand<ChangeColourParameters>(ExecuteChangePageColourCommand);
      ShowContextMenuCommand = new DelegateCommand<ToolWindowContainer>(ExecuteShowContextMenuCommand);

      // Having this as false means that tool window visible states can be persisted (it just needs some additional code to set IsShownInToolbar when restoring state).
      UseHostedPopups = false;
    }


    private static ICommand PageColourCommand { get; set; }

    private static ICommand RenamePageCommand { get; set; }


    public string SerializationId {
      get { return (string)GetValue(SerializationIdProperty); }
      set { SetValue(SerializationIdProperty, value); }
    }

    public static ICommand ShowContextMenuCommand { get; private set; }

    private static ICommand UnDockPageGroupCommand { get; set; }

    public void LinkDockSite(IAtlasDockSite atlasDockSite) {
      base.LinkDockSite((DockSite)atlasDockSite);
    }

    public void UnlinkDockSite(IAtlasDockSite atlasDockSite) {
      // Any exception thrown by the base unlink is swallowed, so this method never throws to its
      // caller.
      try {
        base.UnlinkDockSite((DockSite)atlasDockSite);
      } catch {
      }
    }


    #region IDisposable Implementation
    public void Dispose() {
      Dispose(true);
      GC.SuppressFinalize(this);
    }
    #endregion

    public static ImageSource CreateAtlasIcon() {
      var uri = new Uri("pack://application:,,,/Resources/Images/MetroDark/Atlas10.ico", UriKind.RelativeOrAbsolute);
      return BitmapFrame.Create(uri);
    }

    protected override void OnFloatingWindowOpening(FloatingWindowOpeningEventArgs e) {
      base.OnFloatingWindowOpening(e);
      // A window leaving the docked set changes the docked page count, so closability is
      // recomputed before anything else.
      SetPageCanCloseFlag();

      // Check if this window is a tool window
      var window = e.DockHostChild as ToolWindowContainer;
      // Only non-tool hosts get the application title and icon. The callback lets the main view
      // model replace the title later, keyed by the host's UniqueId.
      if (window == null) {
        FloatingWindowTitle = Properties.Resources.ApplicationTitle;
        FloatingWindowIcon = CreateAtlasIcon();
      }

      // Tell the view model about this happening
      var viewModel = atlasDockSiteManager.GetMainDockSiteViewModel();
      var identity = e.DockHost.UniqueId;
      viewModel.NotifyFloatingWindowOpened(identity, title => {
        FloatingWindowTitle = title;
      });
    }

    protected override void OnMouseMove(MouseEventArgs e) {
      base.OnMouseMove(e);

      // This fires on every mouse move while a splitter is dragged, so one drag can mark the
      // workbook dirty many times.
      if (e.LeftButton == MouseButtonState.Pressed) {
        var splitContainerSplitter = e.OriginalSource as SplitContainerSplitter;
        if (splitContainerSplitter != null) {
          atlasDockSiteManager.NotifyWorkbookDirty();
        }
      }
    }

    protected override void OnPrimaryDocumentChanged(DockingWindowEventArgs e) {
      base.OnPrimaryDocumentChanged(e);
      atlasDockSiteManager.HandlePageChanged(e.Window);
    }

    protected override void OnWindowRegistered(DockingWindowEventArgs eventArgs) {
      // Only windows described as tools get the sizing and Escape-to-close setup.
      base.OnWindowRegistered(eventArgs);
      if (eventArgs.Window.Description == ToolWindowType) {
        InitialiseToolWindow(eventArgs.Window);
      }
    }

    protected override void OnWindowsClosed(DockingWindowsEventArgs eventArgs) {
      base.OnWindowsClosed(eventArgs);

      // Page windows
      var pageWindows = GetPages(eventArgs.Windows);
      if (pageWindows.Any()) {
        UnlinkPageDockSites(pageWindows);
      }
      SetPageCanCloseFlag();

      // Hide any tool windows that the user closed
      var toolWindows = GetToolWindows(eventArgs.Windows);
      foreach (var window in toolWindows) {
        var viewModel = (IToolWindowViewModel)window.DataContext;
        if (viewModel.ClosedByUser) {
          atlasDockSiteManager.HideToolWindow(window);
        }
      }

      // Display windows
      var displayWindows = GetDisplays(eventArgs.Windows);
      NotifyDisplayDockSitesRemoved(displayWindows);
    }

    protected override void OnWindowsClosing(DockingWindowsEventArgs eventArgs) {
      base.OnWindowsClosing(eventArgs);

      var pageViewModels = GetScopedActiveViewModels(eventArgs.Windows);
      // Closing more than one page at once lets the manager decide cancellation through
      // HandleCloseOtherPages. Otherwise the first scoped view model that cannot close with its
      // children cancels the whole close. For example, closing one page plus one display counts
      // only one page, so the per-item check runs.
      if (pageViewModels.OfType<IPageViewModel>().Count() > 1) {
        eventArgs.Cancel = atlasDockSiteManager.HandleCloseOtherPages();
      } else {
        foreach (var viewModel in pageViewModels) {
          if (!atlasDockSiteManager.CanCloseWithChildren(viewModel)) {
            eventArgs.Cancel = true;
            break;
          }
        }
      }
    }

    protected override void OnWindowsDragged(DockingWindowsEventArgs eventArgs) {
      base.OnWindowsDragged(eventArgs);

      // Only displays count as layout moves: each dragged display marks the workbook dirty and is
      // reported individually.
      foreach (var window in eventArgs.Windows) {
        var displayViewModel = window.DataContext as IDisplayViewModel;
        if (displayViewModel != null) {
          atlasDockSiteManager.NotifyWorkbookDirty();
          atlasDockSiteManager.NotifyWindowMoved(displayViewModel);
        }
      }
    }

    protected override void OnWindowsOpened(DockingWindowsEventArgs eventArgs) {
      base.OnWindowsOpened(eventArgs);
      SetPageCanCloseFlag();

      // New displays are floated with half the size of the main dock site
      var displayWindows = GetDisplays(eventArgs.Windows);
      foreach (var window in displayWindows) {
        var mainDockSite = atlasDockSiteManager.GetMainDockSite();
        var viewModel = (IViewModel)window.DataContext;
        // While a main site exists, CanAttach is set on every display. A model flagged IsNew has
        // the flag removed so the sizing happens once. Its docked size becomes half the main site,
        // for example 1600x900 gives 800x450, and then it floats.
        if (mainDockSite != null && viewModel != null) {
          window.CanAttach = true;
          if (viewModel.Model.GetValue("IsNew", false)) {
            viewModel.Model.RemoveValue("IsNew");
            window.ContainerDockedSize = new Size(mainDockSite.ActualWidth / 2d, mainDockSite.ActualHeight / 2d);
            window.Float();
          }
        }
      }
    }

    /// <summary>
    /// All visible properties are copied from the view model. Children are built by
    /// CreateSubMenuItem, recursing so nesting depth follows the view model tree.
    /// </summary>
    private static MenuItem CreateMenuItem(IContextMenuItemViewModel viewModel) {
      var menuItem = new MenuItem {
        Command = viewModel.Command,
        CommandParameter = viewModel.CommandParameter,
        Header = viewModel.Name,
        Icon = viewModel.Icon,
        InputGestureText = viewModel.InputGestureText,
        IsCheckable = viewModel.IsCheckable,
        IsChecked = viewModel.IsChecked,
        IsEnabled = viewModel.IsEnabled
      };
      foreach (var subItem in viewModel.MenuItems) {
        menuItem.Items.Add(CreateSubMenuItem(subItem));
      }
      return menuItem;
    }

    private static MenuItem CreateSubMenuItem(IMenuItemViewModel viewModel) {
      var menuItem = new MenuItem {
        Command = viewModel.Command,
        CommandParameter = viewModel.CommandParameter,
        Header = viewModel.Name,
        Icon = viewModel.Icon,
        InputGestureText = viewModel.InputGestureText,
        IsCheckable = viewModel.IsCheckable,
        IsChecked = viewModel.IsChecked,
        IsEnabled = viewModel.IsEnabled
      };
      foreach (var subItem in viewModel.MenuItems) {
        menuItem.Items.Add(CreateSubMenuItem(subItem));
      }
      return menuItem;
    }

    /// <summary>
    /// Managed cleanup runs only when disposing is true; the finalizer path just sets the flag.
    /// ToolWindows is copied with ToList, so closing windows works through a fixed list.
    /// </summary>
    protected virtual void Dispose(bool disposing) {
      if (!disposed) {
        if (disposing) {
          MenuOpening -= HandleMenuOpening;
          ContextMenuOpening -= HandleContextMenuOpening;
          atlasDockSiteManager.UnlinkDockSite(this);

          foreach (var toolWindow in ToolWindows.ToList()) {
            atlasDockSiteManager.CloseToolWindow(toolWindow);
          }
        }
        disposed = true;
      }
    }

    private static void ExecuteChangePageColourCommand(ChangeColourParameters data) {
      // The combo box's selected item must be a SolidColorBrush. Its colour is converted with
      // ToAtlasColor before being assigned.
      var colour = (SolidColorBrush)data.ComboBox.SelectedItem;
      data.ViewModel.TabColour = colour.Color.ToAtlasColor();
    }

    private static void ExecuteRenamePageCommand(RenameParameters data) {
      // Empty text keeps the old title and marks the box with the error brush. Valid text sets the
      // title and resets the border only if it currently shows the error brush.
      if (string.IsNullOrEmpty(data.TextBox.Text)) {
        data.TextBox.BorderBrush = ContextMenuItemTextBoxFactory.ErrorBrush;
      } else {
        data.ViewModel.Title = data.TextBox.Text;
        if (data.TextBox.BorderBrush.Equals(ContextMenuItemTextBoxFactory.ErrorBrush)) {
          data.TextBox.BorderBrush = ContextMenuItemTextBoxFactory.DefaultBrush;
        }
      }
    }

    private static void ExecuteShowContextMenuCommand(ToolWindowContainer toolWindowContainer) {
      // A synthetic mouse event is sent through user32, passing the cursor position measured
      // relative to the container as its coordinates.
      var mousePosition = Mouse.GetPosition(toolWindowContainer);
      mouse_event(24, (uint)mousePosition.X, (uint)mousePosition.Y, 0, 0);
    }

    // The multi-windows hack - https://community.actiprosoftware.com/kb/help/11.0/Docking/MultiDockSiteImplementation.htm
    private static void ExecuteUnDockPageGroupCommand(IScopedActiveViewModel viewModel) {
      // This finds the main site's document window whose SerializationId equals the view model's
      // scope identity. First throws if no window matches.
      var rootWindow = atlasDockSiteManager.GetMainDockSite().DocumentWindows.First(window => window.SerializationId == viewModel.ScopeIdentity.Identity);

      // Have to do it old school
      dynamic container = rootWindow.ParentContainer;
      // The container's Windows are read dynamically. If they are not an IEnumerable of
      // DockingWindow, the command does nothing.
      var windows = container.Windows as IEnumerable<DockingWindow>;
      if (windows == null) {
        return;
      }

      DocumentWindow firstPageWindow = null;
      // The list is copied because floating and attaching change the container. The first document
      // window floats, and every later one attaches to it, moving the whole group into one
      // floating container.
      foreach (var window in windows.OfType<DocumentWindow>().ToList()) {
        if (firstPageWindow == null) {
          firstPageWindow = window;
          firstPageWindow.Float();
        } else {
          window.Attach(firstPageWindow);
        }
      }
      // The original window is reselected and focused, so the page the command was run from stays
      // active.
      rootWindow.ParentContainer.SelectedWindow = rootWindow;
      rootWindow.Focus();
    }

    private static IEnumerable<DockingWindow> GetDisplays(IEnumerable<DockingWindow> windows) {
      // Unlike the other filters this result is lazy, so it is re-evaluated on each enumeration.
      return windows.Where(x => x.Description == DisplayType);
    }

    private static List<DockingWindow> GetPages(IEnumerable<DockingWindow> windows) {
      return windows.Where(x => x.Description == PageType).ToList();
    }

    private static List<IScopedActiveViewModel> GetScopedActiveViewModels(IEnumerable<DockingWindow> windows) {
      return windows.Select(window => window.DataContext).OfType<IScopedActiveViewModel>().ToList();
    }

    private static List<DockingWindow> GetToolWindows(IEnumerable<DockingWindow> windows) {
      return windows.Where(x => x.Description == ToolWindowType).ToList();
    }

    private static void HandleContextMenuOpening(object sender, ContextMenuEventArgs eventArgs) {
      // If we have sent the message from anywhere except the dock site, ignore it
      var dockSite = sender as DockSite;
      // The menu opens only for page dock sites, and only when the click lands on the site's own
      // area rather than its child content.
      if (!(dockSite is IPageDockSite)) {
        return;
      }

      // If we have right-clicked on some item in the context and not around the outside in the dock site, ignore it
      if (dockSite.Child?.IsMouseOver ?? false) {
        return;
      }

      // Check if the context pane has an item that is a page
      if (!(dockSite.DataContext is IPageViewModel window)) {
        return;
      }

      // A new menu is built for each opening and cleared when it closes, so each opening starts
      // from an empty menu.
      dockSite.ContextMenu = new ContextMenu();
      SetupPageContextMenu(dockSite.ContextMenu, window);
      dockSite.ContextMenu.IsOpen = true;
      dockSite.ContextMenu.Closed += (s, e) => { dockSite.ContextMenu = null; };

      eventArgs.Handled = true;
    }

    private static void HandleDisplayContextMenuOpening(DockingMenuEventArgs eventArgs, IDisplayViewModel window) {
      eventArgs.Menu.SetValue(AutomationProperties.AutomationIdProperty, "DisplayContextMenu");

      // Primary
      var index = 0;
      var items = window.GetPrimaryContextMenuItemsForWindow();
      foreach (var item in items) {
        if (item.IsSeparator) {
          eventArgs.Menu.Items.Insert(index++, new Separator());
        } else {
          eventArgs.Menu.Items.Insert(index++, CreateMenuItem(item));
        }
      }

      InjectRenameMenuItemCommand(index++, eventArgs.Menu, window);

      // Secondary
      var items2 = window.GetSecondaryContextMenuItemsForWindow();
      foreach (var item in items2) {
        if (item.IsSeparator) {
          eventArgs.Menu.Items.Insert(index++, new Separator());
        } else {
          eventArgs.Menu.Items.Insert(index++, CreateMenuItem(item));
        }
      }

      // This is for the UIAutomation by Name function
      foreach (var child in eventArgs.Menu.Items.OfType<MenuItem>()) {
        // Every item, built-in ones included, gets an AutomationId from its header. A header
        // "Close" becomes "Close_MenuItem".
        child.SetValue(AutomationProperties.AutomationIdProperty, $"{child.Header}_MenuItem");
      }

      eventArgs.Handled = true;
    }

    private static void HandleMenuOpening(object sender, DockingMenuEventArgs eventArgs) {
      // Only these two menu kinds are customised; all others keep their built-in content.
      if (eventArgs.Kind != (DockingMenuKind)4 && eventArgs.Kind != (DockingMenuKind)7) {
        return;
      }

      var menuList = eventArgs.Menu.Items.OfType<MenuItem>().ToList();

      // Remove the item bound to the dock site's close all documents command
      var closeAllDocumentsCommand = ((DockSite)sender).CloseAllDocumentsCommand;
      // The first item whose Command is the same reference as the site's close-all-documents
      // command is removed.
      foreach (MenuItem item in menuList) {
        if (closeAllDocumentsCommand == item.Command) {
          eventArgs.Menu.Items.Remove(item);
          break;
        }
      }

      // Delegate to the IViewModel to get the context menu items
      // This only displays custom items

      // If the window is a page or a display that allows it, show the custom menu
      if (eventArgs.Window.DataContext is IPageViewModel window &&
          window.CanModifyWindowContextMenu) {
        // Pages are tested first. A page that refuses modification falls through to the display
        // test. A window that matches neither keeps the built-in menu, minus the removed item.
        HandlePageContextMenuOpening(eventArgs, window);
      } else if (eventArgs.Window.DataContext is IDisplayViewModel displayWindow &&
                 displayWindow.CanModifyWindowContextMenu) {
        HandleDisplayContextMenuOpening(eventArgs, displayWindow);
      }
    }

    private static void HandlePageContextMenuOpening(DockingMenuEventArgs eventArgs, IPageViewModel window) {
      SetupPageContextMenu(eventArgs.Menu, window);
      eventArgs.Handled = true;
    }

    private static void HandleSerializationIdChanged(DependencyObject sender, DependencyPropertyChangedEventArgs eventArgs) {
      // Only AtlasDockSite senders raise the instance event, always with a new empty EventArgs.
      if (sender is AtlasDockSite atlasDockSite) {
        atlasDockSite.SerializationIdChanged?.Invoke(atlasDockSite, new EventArgs());
      }
    }

    private static void InitialiseDockSiteManager() {
      // The cast fails unless the running application is App and its manager is an
      // AtlasDockSiteManager.
      atlasDockSiteManager = (AtlasDockSiteManager)((App)Application.Current).AtlasDockSiteManager;
    }

    private static void InitialiseToolWindow(DockingWindow toolWindow) {
      var viewModel = (IToolWindowViewModel)toolWindow.DataContext;

      // Docking settings
      toolWindow.ContainerDockedSize = new Size(viewModel.Width, 900);
      toolWindow.ContainerMaxSize = new Size(4000, 10000);
      toolWindow.ContainerMinSize = new Size(100, 100);
      toolWindow.CanFloat = true;

      // Key binding for closing windows
      toolWindow.Focus();
      // Pressing Escape while the tool window has keyboard focus closes it.
      toolWindow.KeyUp += (sender, args) => {
        if (sender is ToolWindow localWindow && args.Key == Key.Escape) {
          localWindow.Close();
        }
      };
    }

    private static void InjectChangeTabColourMenuItemCommand(int index, ContextMenu menu, IPageViewModel viewModel) {
      // The combo box item runs PageColourCommand and is inserted at the given index.
      var item = ContextMenuItemComboBoxFactory.Create(viewModel, PageColourCommand, menu, Properties.Resources.ContextMenuPageColour);
      menu.Items.Insert(index, item);
    }

    private static void InjectRenameMenuItemCommand(int index, ContextMenu menu, IScopedActiveViewModel viewModel) {
      // Pages and displays share this text-box item, which runs RenamePageCommand.
      var item = ContextMenuItemTextBoxFactory.Create(viewModel, RenamePageCommand, menu, Properties.Resources.ContextMenuTitle);
      menu.Items.Insert(index, item);
    }

    private static void InjectUnDockPageGroupMenuItemCommand(int index, ContextMenu menu, IScopedActiveViewModel viewModel) {
      // The view model is the command parameter, so ExecuteUnDockPageGroupCommand can find its
      // root window by scope identity.
      var item = new MenuItem {
        Header = Properties.Resources.ContextMenuUnDock,
        IsEnabled = true,
        IsCheckable = false,
        CommandParameter = viewModel,
        Command = UnDockPageGroupCommand
      };
      menu.Items.Insert(index, item);
    }

    private static void NotifyDisplayDockSitesRemoved(IEnumerable<DockingWindow> displayWindows) {
      var displayViewModels = GetScopedActiveViewModels(displayWindows);
      foreach (var viewModel in displayViewModels) {
        // Data retrieval is stopped before the manager is told the display's scope is gone.
        viewModel.ShouldRetrieveData = false;
        atlasDockSiteManager.NotifyDisplayDockSiteRemoved(viewModel.ScopeIdentity);
      }
    }

    private static void SetPageCanCloseFlag() {
      // Retrieve the windows that are not floating and check whether more than one page exists among them
      var currentPageWindows = atlasDockSiteManager.GetNonFloatingWindows();
      // With two docked pages every window may close. With one docked page and any number of
      // floating ones, CanClose becomes false. Windows without a DockHost are left unchanged.
      var otherPageWindowsExist = currentPageWindows.Count(x => x.Description == PageType) > 1;

      // Set the flag for whether they can be closed accordingly
      foreach (var window in currentPageWindows) {
        if (window.DockHost != null) {
          window.CanClose = otherPageWindowsExist;
        }
      }
    }

    private static void SetupPageContextMenu(ContextMenu menu, IPageViewModel window) {
      menu.SetValue(AutomationProperties.AutomationIdProperty, "PageContextMenu");

      // Only add in the custom item if the window is not floating; the 'float' menu item disappears when it is floating so we want to do a check
      var floatItem = menu.Items.OfType<MenuItem>().SingleOrDefault(x => x.Header.ToString() == FloatMenuItemHeader);
      if (floatItem != null) {
        var indexOfFloatItem = menu.Items.IndexOf(floatItem);
        InjectUnDockPageGroupMenuItemCommand(indexOfFloatItem + 1, menu, window);
      }

      // Primary
      var index = 0;
      var items = window.GetPrimaryContextMenuItemsForWindow();
      foreach (var item in items) {
        if (item.IsSeparator) {
          menu.Items.Insert(index++, new Separator());
        } else {
          menu.Items.Insert(index++, CreateMenuItem(item));
        }
      }

      // Rename and colour sit between the primary and secondary groups. The index advances so the
      // secondary items follow them.
      InjectRenameMenuItemCommand(index++, menu, window);

      InjectChangeTabColourMenuItemCommand(index++, menu, window);

      // Secondary
      var items2 = window.GetSecondaryContextMenuItemsForWindow();
      foreach (var item in items2) {
        if (item.IsSeparator) {
          menu.Items.Insert(index++, new Separator());
        } else {
          menu.Items.Insert(index++, CreateMenuItem(item));
        }
      }


      // This is for the UIAutomation by Name function
      foreach (var child in menu.Items.OfType<MenuItem>()) {
        child.SetValue(AutomationProperties.AutomationIdProperty, $"{child.Header}_MenuItem");
      }
    }

    private static void UnlinkPageDockSites(IEnumerable<DockingWindow> pageWindows) {
      // Each closed page's scope identity is unlinked from the manager.
      var pageWindowViewModels = GetScopedActiveViewModels(pageWindows);
      foreach (var viewModel in pageWindowViewModels) {
        atlasDockSiteManager.UnlinkPageDockSite(viewModel.ScopeIdentity);
      }
    }

    [DllImport("user32.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
    private static extern void mouse_event(uint dwFlags, uint dx, uint dy, uint cButtons, uint dwExtraInfo);

    ~AtlasDockSite() {
      // The finalizer path does no managed cleanup; it only marks the instance disposed.
      Dispose(false);
    }

    /// <summary>
    /// Raised after SerializationId changes.
    /// </summary>
    public event EventHandler SerializationIdChanged;
  }
}
