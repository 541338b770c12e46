/*
 * Code-behind for the lap-markers user control, whose constructor only loads its XAML content
 * through InitializeComponent.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace ZenteRix.Plugins.GoTo.Views
{
    /// <summary>
    /// Interaction logic for GoToLapMarkersView.xaml
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal partial class GoToLapMarkersView : UserControl
    {
        public GoToLapMarkersView()
        {
            InitializeComponent();
        }
    }
}
