/*
 * Code-behind for a WPF user control whose constructor only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace ZenteRix.Plugins.Recorders.Configuration
{
    /// <summary>
    /// Interaction logic for DecodeDllPathView.xaml
    /// </summary>
    public partial class DecodeDllPathView : UserControl
    {
        public DecodeDllPathView()
        {
            this.InitializeComponent();
        }
    }
}
