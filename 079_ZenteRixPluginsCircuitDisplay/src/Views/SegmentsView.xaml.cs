using System.Windows.Controls;

namespace ZenteRix.Plugins.CircuitDisplay.Views
{
    /// <summary>
    /// Interaction logic for SegmentsView.xaml
    /// </summary>
    public partial class SegmentsView : UserControl
    {
        /// <summary>
        /// Public code-behind; the segment content comes from the XAML.
        /// </summary>
        public SegmentsView()
        {
            this.InitializeComponent();
        }
    }
}
