/*
 * Code-behind for the exact-settings user control, whose constructor only loads its XAML content
 * through InitializeComponent.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace ZenteRix.Plugins.GoTo.Views
{
    /// <summary>
    /// Interaction logic for GotoExactSettingsView.xaml
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal partial class GoToExactSettingsView : UserControl
    {
        public GoToExactSettingsView()
        {
            InitializeComponent();
        }
    }
}
