/*
 * Code-behind for the circuit WPF user control. The constructor only calls InitializeComponent, so
 * all visual content and bindings come from the XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using ZenteRix.Plugins.Circuit.Common;
using ZenteRix.Plugins.CircuitDisplay.ViewModels;

namespace ZenteRix.Plugins.CircuitDisplay.Controls
{
    public partial class CircuitControl : UserControl
    {
        public CircuitControl()
        {
            InitializeComponent();
        }
    }
}
