/*
 * Code-behind for the partition mapping control; the constructor only loads its XAML-defined
 * content.
 */
using System.Windows.Controls;

namespace ZenteRix.Plugins.StreamApiRecorder.Configuration.StreamApi.PartitionMappingEditor
{
    /// <summary>
    /// Interaction logic for PartitionMappingView.xaml
    /// </summary>
    public partial class PartitionMappingView : UserControl
    {
        public PartitionMappingView()
        {
            InitializeComponent();
        }
    }
}
