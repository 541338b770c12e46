/*
 * Code-behind for the decode DLL paths control; it only loads the XAML-defined content.
 */
using System.Windows.Controls;

namespace ZenteRix.Plugins.Recorders.Configuration
{
    public partial class DecodeDllPathsView : UserControl
    {
        public DecodeDllPathsView()
        {
            InitializeComponent();
        }
    }
}
