/*
 * Hosts the function editor in a window that is hidden rather than closed, and reports closing and
 * loading to its owner through ClosedAction and LoadedAction. On load and on every theme change it
 * refreshes the syntax highlighting styles. On load it also installs a threaded parse dispatcher
 * before calling LoadedAction.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using ActiproSoftware.Text.Parsing;
using ActiproSoftware.Text.Parsing.Implementation;
using ActiproSoftware.Windows.Themes;
using ZenteRix.Api.Presentation.Windows;
using ZenteRix.Plugins.FunctionEditor.Interfaces;
using ZenteRix.Plugins.FunctionEditor.SyntaxEditor;

namespace ZenteRix.Plugins.FunctionEditor.Views
{
    [ExcludeFromCodeCoverage]
    internal partial class FunctionEditorWindow : Window, IFunctionEditorWindow, IWindow
    {
        public FunctionEditorWindow()
        {
            this.Loaded += this.OnLoaded;
            this.Closing += this.OnClosing;

            this.InitializeComponent();

            // Subscribes to a static theme event, so highlighting styles follow the theme even
            // while the window is hidden.
            ThemeManager.CurrentThemeChanged += (sender, args) => SyntaxEditorHelper.UpdateHighlightingStyleRegistryForThemeChange();
        }

        public Action ClosedAction { get; set; }

        public Action LoadedAction { get; set; }

        private void OnClosing(object sender, CancelEventArgs e)
        {
            // Cancelling the close and hiding keeps this instance reusable. ClosedAction then runs
            // with the window already hidden.
            e.Cancel = true;
            Hide();
            if (this.ClosedAction != null)
            {
                this.ClosedAction();
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            SyntaxEditorHelper.UpdateHighlightingStyleRegistryForThemeChange();
            // Installs a threaded parse dispatcher for all editors; LoadedAction is called
            // afterwards.
            AmbientParseRequestDispatcherProvider.Dispatcher = new ThreadedParseRequestDispatcher();
            if (this.LoadedAction != null)
            {
                this.LoadedAction();
            }
        }
    }
}
