/*
 * Canvas code-behind for the segments layout; its constructor only loads the XAML markup.
 */
using System.Windows.Controls;

namespace ZenteRix.Plugins.CircuitDisplay.Views
{
    /// <summary>
    /// Interaction logic for SegmentsLayoutView.xaml
    /// </summary>
    internal partial class SegmentsLayoutView : Canvas
    {
        public SegmentsLayoutView()
        {
            this.InitializeComponent();
        }
    }
}
