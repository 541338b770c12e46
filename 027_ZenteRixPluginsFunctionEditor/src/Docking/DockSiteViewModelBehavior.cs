/*
 * Lets a FunctionDockSite be driven by view models through attached properties. Setting IsManaged
 * to true subscribes the site's Loaded, WindowRegistered and WindowUnregistered events, and
 * setting it to false unsubscribes them. Item-generated windows that register before the site has
 * loaded wait in a private per-site list and are opened by the Loaded handler; once the site has
 * loaded, they open at once. Opening reads the window's view model: a document window gets its
 * instance identifier as Tag, and a tool window joins a tool window of the same dock group, or
 * else auto-hides or docks on its default side. Setting DockSiteManager hands the site to the
 * manager.
 */
namespace ZenteRix.Plugins.FunctionEditor.Docking
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Diagnostics.CodeAnalysis;
    using ActiproSoftware.Windows.Controls;
    using ActiproSoftware.Windows.Controls.Docking;
    using ZenteRix.Plugins.FunctionEditor.Interfaces;

    /// <summary>
    /// The property callbacks and event handlers cast to FunctionDockSite and do nothing for any
    /// other object, so attaching these properties to other elements has no effect.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public static class DockSiteViewModelBehavior
    {
        #region Dependency Properties

        /// <summary>
        /// Identifies the <b>IsManaged</b> Attached Property. Controls whether this <see cref="DockSite"/> is managed by a
        /// view-model.
        /// </summary>
        public static readonly DependencyProperty IsManagedProperty = DependencyProperty.RegisterAttached(
            "IsManaged", typeof(bool), typeof(DockSiteViewModelBehavior),
            new FrameworkPropertyMetadata(false, OnIsManagedPropertyValueChanged));

        /// <summary>
        /// Identifies the <b>DockSiteManager</b> Attached Property.
        /// </summary>
        public static readonly DependencyProperty DockSiteManagerProperty = DependencyProperty.RegisterAttached(
            "DockSiteManager", typeof(IFunctionDockSiteManager), typeof(DockSiteViewModelBehavior),
            new FrameworkPropertyMetadata(null, OnFunctionDockSiteManagerPropertyValueChanged));

        /// <summary>
        /// A private per-site queue of windows waiting to open. It is created lazily by
        /// OnDockSiteWindowRegistered, emptied by OnDockSiteWindowUnregistered, and read and
        /// cleared by OnDockSiteLoaded.
        /// </summary>
        private static readonly DependencyProperty WindowsPendingOpenProperty = DependencyProperty.RegisterAttached(
            "WindowsPendingOpen", typeof(IList<DockingWindow>), typeof(DockSiteViewModelBehavior),
            new FrameworkPropertyMetadata(null));

        #endregion


        #region Event Handlers

        /// <summary>
        /// Called when the dock site loads.
        /// </summary>
        private static void OnDockSiteLoaded(object sender, RoutedEventArgs e)
        {
            FunctionDockSite dockSite = sender as FunctionDockSite;
            if (dockSite == null)
            {
                return;
            }

            IList<DockingWindow> windowsPendingOpen = dockSite.GetValue(WindowsPendingOpenProperty) as IList<DockingWindow>;
            // The queue is detached before the windows open. If Loaded fires again, nothing is
            // replayed, and the null value also tells later handlers that there is no queue.
            dockSite.ClearValue(WindowsPendingOpenProperty);
            if (windowsPendingOpen == null || windowsPendingOpen.Count == 0)
            {
                return;
            }

            // Windows open in the order they registered. This order matters because a later tool
            // window docks against the first earlier one in its dock group.
            foreach (DockingWindow dockingWindow in windowsPendingOpen)
            {
                OpenDockingWindow(dockSite, dockingWindow);
            }
        }
        
        /// <summary>
        /// Called when the dock registers a window.
        /// </summary>
        private static void OnDockSiteWindowRegistered(object sender, DockingWindowEventArgs e)
        {
            FunctionDockSite dockSite = sender as FunctionDockSite;
            if (dockSite == null)
            {
                return;
            }

            DockingWindow dockingWindow = e.Window;
            // Only windows that were generated as containers for bound items are handled. Windows
            // declared directly on the site are left to the dock site.
            if (dockingWindow == null || !dockingWindow.IsContainerForItem)
            {
                return;
            }

            // Apply name based on view model identity
            if (string.IsNullOrEmpty(dockingWindow.Name))
            {
                IFunctionEditorToolWindowViewModel toolWindowViewModel = dockingWindow.DataContext as IFunctionEditorToolWindowViewModel;
                if (toolWindowViewModel !=null && !string.IsNullOrEmpty(toolWindowViewModel.Identity))
                {
                    dockingWindow.Name = toolWindowViewModel.Identity;
                }
            }

            // A window that is already open needs no queueing or placement.
            if (dockingWindow.IsOpen)
            {
                return;
            }

            // Before Loaded, the window is only recorded, and OnDockSiteLoaded opens it later.
            // After Loaded, it is placed immediately.
            if (!dockSite.IsLoaded)
            {
                // Queue the window for opening once the dock is loaded
                IList<DockingWindow> windowsPendingOpen = dockSite.GetValue(WindowsPendingOpenProperty) as IList<DockingWindow>;
                if (windowsPendingOpen == null)
                {
                    windowsPendingOpen = new List<DockingWindow>();
                    dockSite.SetValue(WindowsPendingOpenProperty, windowsPendingOpen);
                }
                windowsPendingOpen.Add(dockingWindow);
            }
            else
            {
                OpenDockingWindow(dockSite, dockingWindow);
            }
        }
        
        /// <summary>
        /// Called when the dock unregisters a window.
        /// </summary>
        private static void OnDockSiteWindowUnregistered(object sender, DockingWindowEventArgs e)
        {
            FunctionDockSite dockSite = sender as FunctionDockSite;
            if (dockSite == null)
            {
                return;
            }

            DockingWindow dockingWindow = e.Window;
            if (dockingWindow == null || !dockingWindow.IsContainerForItem)
            {
                return;
            }

            // Remove from queue if it wasn't opened
            IList<DockingWindow> windowsPendingOpen = dockSite.GetValue(WindowsPendingOpenProperty) as IList<DockingWindow>;
            // With no list, either the site has already loaded or nothing was queued, so there is
            // nothing to undo.
            if (windowsPendingOpen == null)
            {
                return;
            }
            int index = windowsPendingOpen.IndexOf(dockingWindow);
            // Dropping the window here stops the Loaded handler from opening a window that is no
            // longer registered.
            if (index != -1)
            {
                windowsPendingOpen.RemoveAt(index);
            }
        }
        
        /// <summary>
        /// Called when the value of <see cref="DockSiteManagerProperty"/> is changed.
        /// </summary>
        private static void OnFunctionDockSiteManagerPropertyValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FunctionDockSite dockSite = d as FunctionDockSite;
            if (dockSite == null)
            {
                return;
            }

            IFunctionDockSiteManager dockSiteManager = e.NewValue as IFunctionDockSiteManager;
            // A null new value is ignored, so clearing the property leaves the previous manager
            // still holding its DockSite reference.
            if (dockSiteManager != null)
            {
                dockSiteManager.DockSite = dockSite;
            }
        }

        /// <summary>
        /// Called when the value of <see cref="IsManagedProperty"/> is changed.
        /// </summary>
        private static void OnIsManagedPropertyValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FunctionDockSite dockSite = d as FunctionDockSite;
            if (dockSite == null)
            {
                return;
            }

            // The callback runs only when the value actually changes, so setting true twice does
            // not subscribe the handlers twice.
            if ((bool)e.NewValue)
            {
                // Connect to the events
                dockSite.Loaded += OnDockSiteLoaded;
                dockSite.WindowRegistered += OnDockSiteWindowRegistered;
                dockSite.WindowUnregistered += OnDockSiteWindowUnregistered;
            }
            else {
                // Disconnect from the events
                dockSite.Loaded -= OnDockSiteLoaded;
                dockSite.WindowRegistered -= OnDockSiteWindowRegistered;
                dockSite.WindowUnregistered -= OnDockSiteWindowUnregistered;
            }
        }
        

        #endregion

        #region Methods

        /// <summary>
        /// Despite the name, this returns whether any manager is set, not the manager itself.
        /// </summary>
        internal static bool GetDockSiteManager(FunctionDockSite obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }
            return obj.GetValue(DockSiteManagerProperty) != null;
        }
        internal static bool GetIsManaged(FunctionDockSite obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }
            return (bool)obj.GetValue(IsManagedProperty);
        }
        internal static void SetDockSiteManager(FunctionDockSite obj, IFunctionDockSiteManager value)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }
            obj.SetValue(DockSiteManagerProperty, value);
        }
        internal static void SetIsManaged(FunctionDockSite obj, bool value)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }
            obj.SetValue(IsManagedProperty, value);
        }
        
        /// <summary>
        /// Attempts to retrieve a tool window in the dock site with the same dock group
        /// </summary>
        private static ToolWindow GetToolWindow(FunctionDockSite dockSite, string dockGroup)
        {
            // A null site or a missing group yields null, so tool windows without a dock group
            // never join another window.
            if (dockSite == null || string.IsNullOrEmpty(dockGroup))
            {
                return null;
            }

            // The first match in ToolWindows order wins, even if several windows share the group.
            foreach (ToolWindow toolWindow in dockSite.ToolWindows)
            {
                IFunctionEditorToolWindowViewModel toolWindowViewModel = toolWindow.DataContext as IFunctionEditorToolWindowViewModel;
                if (toolWindowViewModel != null && toolWindowViewModel.DockGroup == dockGroup)
                {
                    return toolWindow;
                }
            }

            return null;
        }
        
        /// <summary>
        /// Opens the docking window.
        /// </summary>
        private static void OpenDockingWindow(FunctionDockSite dockSite, DockingWindow dockingWindow)
        {
            // Checked again because a queued window may have been opened between registration and
            // Loaded.
            if (dockingWindow.IsOpen)
            {
                return;
            }

            // Handle document window
            DocumentWindow documentWindow = dockingWindow as DocumentWindow;
            if (documentWindow != null)
            {
                IFunctionDocumentViewModel functionDocumentViewModel = documentWindow.DataContext as IFunctionDocumentViewModel;
                // A document window without an IFunctionDocumentViewModel is left closed.
                if (functionDocumentViewModel != null)
                {
                    // The Guid is stored as a string Tag, which ties the window to its document
                    // instance.
                    documentWindow.Tag = functionDocumentViewModel.InstanceIdentifier.ToString();
                    documentWindow.Open();
                }

                return;
            }

            // Handle tool window
            ToolWindow toolWindow = dockingWindow as ToolWindow;
            if (toolWindow != null)
            {
                IFunctionEditorToolWindowViewModel toolWindowViewModel = dockingWindow.DataContext as IFunctionEditorToolWindowViewModel;
                if (toolWindowViewModel != null)
                {
                    toolWindow.Tag = toolWindowViewModel.Identity;
                    ToolWindow existingToolWindow = GetToolWindow(dockSite, toolWindowViewModel.DockGroup);
                    // The search can return this same window when it is already listed first in
                    // its group. That case is excluded, so the window falls through to auto-hide
                    // or default docking instead.
                    if (existingToolWindow != null && existingToolWindow != toolWindow)
                    {
                        // When Attach is set, the window joins the existing window's container.
                        // Otherwise it docks below it as a separate pane.
                        if (toolWindowViewModel.Attach)
                        {
                            toolWindow.Attach(existingToolWindow);
                        }
                        else
                        {
                            toolWindow.Dock(existingToolWindow, Side.Bottom);
                        }
                    }
                    else if (toolWindowViewModel.IsInitiallyAutoHidden)
                    {
                        toolWindow.AutoHide(toolWindowViewModel.DefaultDock);
                    }
                    else
                    {
                        toolWindow.Dock(dockSite, toolWindowViewModel.DefaultDock);
                    }
                }
                else
                {
                    // A tool window without a tool view model just opens with the dock site's
                    // default placement. A docking window that is neither a document nor a tool
                    // window is not opened here.
                    dockingWindow.Open();
                }
            }
        }

        #endregion
    }
}
