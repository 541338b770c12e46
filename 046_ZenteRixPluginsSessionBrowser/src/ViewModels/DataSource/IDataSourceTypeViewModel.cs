/*
 * Contract for a data source type entry offering a command to add a source and a settable
 * description.
 */
using System.Windows.Input;

namespace ZenteRix.Plugins.SessionBrowser.ViewModels.DataSource
{
    internal interface IDataSourceTypeViewModel
    {
        ICommand AddDataSourceCommand { get; }

        string DataSourceDescription { get; set; }
    }
}
