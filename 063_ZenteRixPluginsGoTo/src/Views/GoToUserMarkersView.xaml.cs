/*
 * Code-behind for the user-markers user control, whose constructor only loads its XAML content
 * through InitializeComponent.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace ZenteRix.Plugins.GoTo.Views
{
    /// <summary>
    /// Interaction logic for GoToUserMarkersView.xaml
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal partial class GoToUserMarkersView : UserControl
    {
        public GoToUserMarkersView()
        {
            InitializeComponent();
        }
    }
}
