/*
 * Code-behind for the circuit configuration view; its constructor only loads the XAML markup.
 */
using System.Windows.Controls;

namespace ZenteRix.Plugins.CircuitDisplay.Views
{
    /// <summary>
    /// Interaction logic for CircuitConfigurationView.xaml
    /// </summary>
    internal partial class CircuitConfigurationView : UserControl
    {
        public CircuitConfigurationView()
        {
            this.InitializeComponent();
        }
    }
}
