/*
 * Code-behind for the parameter data layout control; its constructor only loads the matching XAML.
 */
using System.Windows.Controls;

namespace ZenteRix.Plugins.CircuitDisplay.Views
{
    /// <summary>
    /// Interaction logic for ParameterDataLayoutView.xaml
    /// </summary>
    public partial class ParameterDataLayoutView : UserControl
    {
        public ParameterDataLayoutView()
        {
            this.InitializeComponent();

        }
    }
}
