using System.Windows.Controls;

namespace ZenteRix.Plugins.CircuitDisplay.Views
{
    /// <summary>
    /// Interaction logic for ZoomBaseGrid.xaml
    /// </summary>
    internal partial class ZoomBaseGrid : Grid
    {
        /// <summary>
        /// This derives from Grid; its layout is defined in the XAML.
        /// </summary>
        public ZoomBaseGrid()
        {
            this.InitializeComponent();
        }
    }
}
