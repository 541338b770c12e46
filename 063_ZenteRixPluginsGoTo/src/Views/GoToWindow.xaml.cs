/*
 * Go To window that hides rather than closes when its view model requests a close, so the same
 * instance stays available to be shown again.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using ZenteRix.Api.Presentation.Windows;
using ZenteRix.Api.Presentation.Views;
using ZenteRix.Plugins.GoTo.Interfaces;

namespace ZenteRix.Plugins.GoTo.Views
{
    [ExcludeFromCodeCoverage]
    public partial class GoToWindow : Window, IWindow
    {
        public GoToWindow()
        {
            InitializeComponent();
            Loaded += (s, e) =>
            {
                // The close handler is attached only if the DataContext at load time is an
                // IGoToWindowViewModel.
                if (DataContext is IGoToWindowViewModel datacontext)
                    datacontext.OnCloseRequested += OnCloseRequested;
            };
        }

        public Action ClosedAction { get; set; }

        public Action LoadedAction { get; set; }

        public Window Owner { get; set; }

        /// <summary>
        /// Activates the owner before hiding so that focus goes back to it, then runs ClosedAction
        /// if one was set.
        /// </summary>
        private void OnCloseRequested(object sender, EventArgs e)
        {
            Owner?.Activate();
            Hide();
            ClosedAction?.Invoke();
        }
    }
}
