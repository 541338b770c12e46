/*
 * Code-behind for the Canvas-based segments layout editor view; its constructor only loads the
 * content defined in XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZenteRix.Plugins.CircuitDisplay.Views.Editor
{
    /// <summary>
    /// Interaction logic for SegmentsLayoutEditView.xaml
    /// </summary>
    internal partial class SegmentsLayoutEditView : Canvas
    {
        public SegmentsLayoutEditView()
        {
            InitializeComponent();
        }
    }
}
