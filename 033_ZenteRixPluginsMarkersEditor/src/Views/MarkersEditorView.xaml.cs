/*
 * Code-behind for the markers editor control. It has no logic of its own, and its constructor just
 * loads the XAML-declared content and bindings.
 */
using System.Windows;
using System.Windows.Controls;
using ZenteRix.Api.Core.Autofac;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.Views;
using ZenteRix.Plugins.MarkersEditor.ViewModels;
using System.Diagnostics.CodeAnalysis;

namespace ZenteRix.Plugins.MarkersEditor.Views
{
    [ExcludeFromCodeCoverage]
    public partial class MarkersEditorView : UserControl
    {
        public MarkersEditorView()
        {
            InitializeComponent();
        }
    }
}
