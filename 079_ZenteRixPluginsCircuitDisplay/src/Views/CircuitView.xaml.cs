using System.Windows.Controls;

namespace ZenteRix.Plugins.CircuitDisplay.Views
{
    /// <summary>
    /// Interaction logic for CircuitView.xaml
    /// </summary>
    internal partial class CircuitView : UserControl
    {
        /// <summary>
        /// Code-behind only; the content and bindings come from the XAML.
        /// </summary>
        public CircuitView()
        {
            this.InitializeComponent();
        }
    }
}
