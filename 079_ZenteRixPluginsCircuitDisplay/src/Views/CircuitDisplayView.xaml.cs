/*
 * Code-behind for the circuit display control, which loads its XAML and meets the host's IDisplay
 * contract through a settable Title.
 */
using System.Windows.Controls;
using ZenteRix.Api.Presentation.Displays;

namespace ZenteRix.Plugins.CircuitDisplay.Views
{
    /// <summary>
    /// Interaction logic for CircuitDisplayView.xaml
    /// </summary>
    internal partial class CircuitDisplayView : UserControl, IDisplay
    {
        public CircuitDisplayView()
        {
            this.InitializeComponent();
        }

        public string Title { get; set; }
    }
}
