/*
 * Code-behind for the user-markers editor control. The constructor only loads the layout and
 * bindings declared in XAML.
 */
using System.Windows;
using System.Windows.Controls;
using ZenteRix.Api.Core.Autofac;
using ZenteRix.Api.Presentation.Views;
using System.Diagnostics.CodeAnalysis;

namespace ZenteRix.Plugins.MarkersEditor.Views
{
    [ExcludeFromCodeCoverage]
    public partial class UserMarkersEditorView : UserControl
    {
        public UserMarkersEditorView()
        {
            InitializeComponent();
        }
    }
}
