/*
 * Code-behind for a WPF user control whose constructor only loads the layout and bindings defined
 * in its XAML.
 */
using System.Windows;
using System.Windows.Controls;

using ZenteRix.Plugins.CircuitDisplay.ViewModels;

namespace ZenteRix.Plugins.CircuitDisplay.Controls
{
    public partial class AutoGenerateCircuitControl : UserControl
    {
        public AutoGenerateCircuitControl()
        {
            InitializeComponent();
        }
    }
}
