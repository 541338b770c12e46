/*
 * The session browser window implements ISessionBrowserWindow by forwarding each IWindow and IView
 * member to the matching Window member. Closing is always cancelled and the window is hidden
 * instead, so the same instance and its view model stay alive to be shown again. Before hiding, it
 * saves the data-source configuration and activates the owner. It then runs ClosedAction. Whenever
 * the window becomes hidden, every child of every session set leaves colour-editing mode.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using ZenteRix.Api.Presentation.Views;
using ZenteRix.Api.Presentation.Windows;
using ZenteRix.Plugins.SessionBrowser.Interfaces;
using Microsoft.Xaml.Behaviors;

namespace ZenteRix.Plugins.SessionBrowser.Views
{
    /// <summary>
    /// Interaction logic for SessionBrowserWindow.xaml
    /// </summary>
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    partial class SessionBrowserWindow : Window, ISessionBrowserWindow
    {
        #region Constructors
        public SessionBrowserWindow()
        {
            InitializeComponent();
            // Both handlers cast DataContext to SessionBrowserViewModel, so it must be set to one
            // before the window is hidden or closed.
            Closing += HandleSessionBrowserWindowClosing;
            IsVisibleChanged += HandleSessionBrowserVisibilityChanged;
        }

        void HandleSessionBrowserVisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A missing or non-bool new value counts as hidden, just like false.
            if(!(e.NewValue as bool?).GetValueOrDefault())
            {
                // The children of all sets are flattened into one sequence so each one is reset.
                foreach (var child in ((ViewModels.SessionBrowserViewModel)DataContext).SessionSetsViewModel.Sets.SelectMany(set => set.Children))
                {
                    child.IsEditingColor = false;
                }
            }
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// The Closing handler cancels the close, so this callback is the signal that the user
        /// closed the window.
        /// </summary>
        public Action ClosedAction { get; set; }
        
        public Action LoadedAction { get; set; }

        /// <summary>
        /// IWindow.Closed subscribers are attached directly to the Window's own Closed event.
        /// </summary>
        event EventHandler IWindow.Closed
        {
            add { Closed += value; }
            remove { Closed -= value; }
        }

        Dispatcher IWindow.Dispatcher {
            get { return Dispatcher; }
        }

        double IWindow.Height {
            get { return Height; }
            set { Height = value; }
        }

        double IWindow.Left {
            get { return Left; }
            set { Left = value; }
        }

        Window IWindow.Owner {
            get { return Owner; }
            set { Owner = value; }
        }

        /// <summary>
        /// Through the interface the title can only be read.
        /// </summary>
        string IWindow.Title {
            get { return Title; }
        }

        double IWindow.Top {
            get { return Top; }
            set { Top = value; }
        }

        double IWindow.Width {
            get { return Width; }
            set { Width = value; }
        }

        WindowState IWindow.WindowState {
            get { return WindowState; }
            set { WindowState = value; }
        }

        object IView.DataContext {
            get { return DataContext; }
            set { DataContext = value; }
        }

        #endregion

        #region Window Methods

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

        #endregion

        #region Private Event Handlers
        /// <summary>
        /// The configuration is saved before hiding, on every close attempt.
        /// </summary>
        private void HandleSessionBrowserWindowClosing(object sender, CancelEventArgs e)
        {
            ((ViewModels.SessionBrowserViewModel)DataContext).DataSourceSessionSummariesViewModel.SaveConfigurationOnClose();

            e.Cancel = true; //tell WPF (don't close)

            // The owner is activated before the hide so that focus moves to it.
            Owner?.Activate();

            Hide(); //then hide session browser, but keep everything alive

            ClosedAction?.Invoke();
        }

        #endregion //Event Handlers
    }
}
