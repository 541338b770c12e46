/*
 * Code-behind for the configuration editor view; it only loads its XAML markup.
 */
using System.Windows.Controls;

namespace ZenteRix.Plugins.PCUDash.Views
{
    internal partial class PcuDashConfigurationView : UserControl
    {
        public PcuDashConfigurationView()
        {
            InitializeComponent();
        }
    }
}
