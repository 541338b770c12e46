using System.Windows.Controls;

namespace ZenteRix.Plugins.CircuitDisplay.Views
{
    /// <summary>
    /// Interaction logic for CircuitLayoutView.xaml
    /// </summary>
    internal partial class CircuitLayoutView : Canvas
    {
        /// <summary>
        /// This derives from Canvas, so children are placed by absolute coordinates.
        /// </summary>
        public CircuitLayoutView()
        {
            InitializeComponent();
        }
    }
}
