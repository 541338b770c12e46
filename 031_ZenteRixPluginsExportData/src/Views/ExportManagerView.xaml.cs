using System.Windows;

namespace ZenteRix.Plugins.ExportData.Views
{
    /// <summary>
    /// The export manager window: the saved export setups, the session to export and the commands of
    /// <see cref="ViewModels.ExportManagerViewModel"/>.
    /// </summary>
    public partial class ExportManagerView : Window
    {
        public ExportManagerView()
        {
            InitializeComponent();
        }
    }
}
