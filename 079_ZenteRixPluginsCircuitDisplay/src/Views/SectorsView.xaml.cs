using System.Windows.Controls;

namespace ZenteRix.Plugins.CircuitDisplay.Views
{
    /// <summary>
    /// Interaction logic for SectorsView.xaml
    /// </summary>
    internal partial class SectorsView : UserControl
    {
        /// <summary>
        /// Code-behind only; the sector content comes from the XAML.
        /// </summary>
        public SectorsView()
        {
            this.InitializeComponent();
        }
    }
}
