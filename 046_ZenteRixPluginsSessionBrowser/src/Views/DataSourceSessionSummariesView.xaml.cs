using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Plugins.SessionBrowser.Interfaces;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace ZenteRix.Plugins.SessionBrowser.Views
{
    /// <summary>
    /// Interaction logic for DataSourceSessionSummariesView.xaml
    /// </summary>
    internal partial class DataSourceSessionSummariesView : UserControl, IDataSourceSessionSummariesView
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="DataSourceSessionSummariesView" /> class.
        /// </summary>
        public DataSourceSessionSummariesView()
        {
            // Built once by the container as a single instance and reused for every data source.
            InitializeComponent();
        }
    }
}
