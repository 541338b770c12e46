/*
 * A WPF window for the unit-definition editor that closes by hiding itself: its Closing handler
 * cancels the close, hides the window and runs ClosedAction, so the same instance can be shown
 * again later. On load it activates itself and runs LoadedAction. The IWindow and IView members
 * are explicit interface implementations that pass straight through to the matching Window
 * properties and methods, so callers can drive the window through those interfaces alone.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using ZenteRix.Api.Presentation.Views;
using ZenteRix.Api.Presentation.Windows;
using ZenteRix.Plugins.Recorders.Interfaces;

namespace ZenteRix.Plugins.Recorders.EthernetTelemetry
{
    [ExcludeFromCodeCoverage]
    internal partial class UnitDefinitionConfigurationWindow : IUnitDefinitionConfigurationWindow
    {
        public UnitDefinitionConfigurationWindow()
        {
            Loaded += OnLoaded;
            Closing += OnClosing;
            InitializeComponent();
        }

        public Action? ClosedAction { get; set; }

        public Action? LoadedAction { get; set; }

        private void OnClosing(object sender, CancelEventArgs e)
        {
            // IWindow.Close calls Close and also lands here, so the window is hidden rather than
            // closed and the Closed event behind IWindow.Closed is not raised on that path.
            e.Cancel = true;
            Hide();
            ClosedAction?.Invoke();
        }

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            Activate();
            // Runs after the window has been activated.
            LoadedAction?.Invoke();
        }

        #region IWindow members

        event EventHandler IWindow.Closed
        {
            add => Closed += value;
            remove => Closed -= value;
        }

        System.Windows.Threading.Dispatcher IWindow.Dispatcher => Dispatcher;

        double IWindow.Height
        {
            get => Height;
            set => Height = value;
        }

        double IWindow.Left
        {
            get => Left;
            set => Left = value;
        }

        Window? IWindow.Owner
        {
            get => Owner;
            set => Owner = value;
        }

        string IWindow.Title => Title;

        double IWindow.Top
        {
            get => Top;
            set => Top = value;
        }

        double IWindow.Width
        {
            get => Width;
            set => Width = value;
        }

        WindowState IWindow.WindowState
        {
            get => WindowState;
            set => WindowState = value;
        }

        bool IWindow.Activate() => Activate();

        void IWindow.Close() => Close();

        void IWindow.Show() => Show();

        bool? IWindow.ShowDialog() => ShowDialog();

        #endregion

        #region IView members

        object? IView.DataContext
        {
            get => DataContext;
            set => DataContext = value;
        }

        #endregion
    }
}
