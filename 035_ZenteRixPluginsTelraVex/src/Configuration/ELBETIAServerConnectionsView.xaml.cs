/*
 * Code-behind for the connections view; it only loads the XAML-defined content and holds no other
 * logic.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace ZenteRix.Plugins.TelraVex.Configuration
{
    /// <summary>
    /// Interaction logic for ELBETIAServerConnectionsView.xaml
    /// </summary>
    [ExcludeFromCodeCoverage]
    public partial class ELBETIAServerConnectionsView : UserControl
    {
        public ELBETIAServerConnectionsView()
        {
            InitializeComponent();
        }
    }
}
