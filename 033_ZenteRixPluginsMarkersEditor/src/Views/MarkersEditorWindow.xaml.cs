/*
 * Code-behind for the markers editor window. It loads the XAML layout and exposes the two IWindow
 * callback hooks as settable properties.
 */
using System;
using System.Windows;
using ZenteRix.Api.Core.Autofac;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.Menu;
using ZenteRix.Api.Presentation.Views;
using ZenteRix.Api.Presentation.Windows;
using System.Diagnostics.CodeAnalysis;

namespace ZenteRix.Plugins.MarkersEditor.Views
{
    [ExcludeFromCodeCoverage]
    internal partial class MarkersEditorWindow : IWindow
    {
        public MarkersEditorWindow()
        {
            InitializeComponent();
        }

        #region IWindow Implementation

        /// <summary>
        /// The window service can assign these hooks. Nothing in this class invokes them.
        /// </summary>
        public Action ClosedAction { get; set; }

        public Action LoadedAction { get; set; }

        #endregion IWindow Implementation
    }
}
