/*
 * Code-behind for the lap-markers editor control. The constructor only loads the XAML-defined
 * layout.
 */
using System.Windows;
using System.Windows.Controls;
using ZenteRix.Api.Core.Autofac;
using ZenteRix.Api.Presentation.Views;
using System.Diagnostics.CodeAnalysis;

namespace ZenteRix.Plugins.MarkersEditor.Views
{
    public partial class LapMarkersEditorView : UserControl
    {
        public LapMarkersEditorView()
        {
            InitializeComponent();
        }
    }
}
