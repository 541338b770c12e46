/*
 * Code-behind for the user-markers list control. Its constructor only loads the XAML-declared
 * layout, with no added behaviour.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Plugins.MarkersEditor.ViewModels;

namespace ZenteRix.Plugins.MarkersEditor.Views
{
    [ExcludeFromCodeCoverage]
    public partial class UserMarkersView : UserControl
    {
        public UserMarkersView()
        {
            InitializeComponent();
        }
    }
}
