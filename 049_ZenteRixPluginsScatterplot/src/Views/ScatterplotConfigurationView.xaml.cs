/*
 * Code-behind for the configuration control; its constructor only loads the XAML through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace ZenteRix.Plugins.Scatterplot.Views
{
    /// <summary>
    /// Interaction logic for ScatterplotConfigurationView.xaml
    /// </summary>
    public partial class ScatterplotConfigurationView : UserControl
    {
        public ScatterplotConfigurationView()
        {
            InitializeComponent();
        }
    }
}
