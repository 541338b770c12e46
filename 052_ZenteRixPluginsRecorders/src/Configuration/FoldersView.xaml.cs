using System.Windows.Controls;

namespace ZenteRix.Plugins.Recorders.Configuration
{
    /// <summary>
    /// Interaction logic for FoldersView.xaml
    /// </summary>
    public partial class FoldersView : UserControl
    {
        public FoldersView()
        {
            this.InitializeComponent();
        }
    }
}
