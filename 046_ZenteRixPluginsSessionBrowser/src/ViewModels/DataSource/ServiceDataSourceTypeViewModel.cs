/*
 * Data source type entry for service connections. Its add command opens the service connection
 * manager dialog through the dialog provider kept by the base class.
 */
using ZenteRix.Api.Presentation.Dialogs;
using ZenteRix.Api.Presentation.Windows;

namespace ZenteRix.Plugins.SessionBrowser.ViewModels.DataSource
{
    internal class ServiceDataSourceTypeViewModel : DataSourceTypeViewModelBase
    {
        public ServiceDataSourceTypeViewModel(string dataSourceDescription, IDialogProvider dialogProvider)
            : base(dataSourceDescription, dialogProvider)
        { }

        protected override void ExecuteAddDataSourceCommand()
        {
            // There is no owner, so there's no dialog owner to pass
            this.DialogProvider.ShowServiceConnectionManagerDialog(null);
        }
    }
}
