/*
 * Window for the constants editor that hides instead of closing, so the same instance can be shown
 * again, and reports load and close through settable callbacks.
 */
using System;
using System.ComponentModel;
using System.Windows;
using ActiproSoftware.Windows.Themes;
using ZenteRix.Plugins.FunctionEditor.Interfaces;
using ZenteRix.Plugins.FunctionEditor.SyntaxEditor;

namespace ZenteRix.Plugins.FunctionEditor.Views
{
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    internal partial class ConstantEditorWindow : IConstantEditorWindow
    {
        public ConstantEditorWindow()
        {
            Loaded += OnLoaded;
            Closing += OnClosing;

            InitializeComponent();

            // Refreshes syntax highlighting styles whenever the application theme changes.
            ThemeManager.CurrentThemeChanged += (sender, args) =>
            {
                SyntaxEditorHelper.UpdateHighlightingStyleRegistryForThemeChange();
            };
        }

        public Action ClosedAction { get; set; }

        public Action LoadedAction { get; set; }

        private void OnClosing(object sender, CancelEventArgs e)
        {
            // Cancelling the close keeps the window alive; ClosedAction runs after the window is
            // hidden.
            e.Cancel = true;
            Hide();

            ClosedAction?.Invoke();
        }

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            Activate();

            LoadedAction?.Invoke();
        }
    }
}
