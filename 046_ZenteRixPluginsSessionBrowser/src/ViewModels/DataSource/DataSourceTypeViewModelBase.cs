/*
 * Base for view models that describe one kind of data source and offer a command to add one. The
 * command built in the constructor calls the abstract ExecuteAddDataSourceCommand, which each
 * subclass fills in using the shared DialogProvider.
 */
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.Dialogs;
using System.Windows.Input;

namespace ZenteRix.Plugins.SessionBrowser.ViewModels.DataSource
{
    internal abstract class DataSourceTypeViewModelBase : IDataSourceTypeViewModel
    {
        protected readonly IDialogProvider DialogProvider;

        protected DataSourceTypeViewModelBase(string dataSourceDescription, IDialogProvider dialogProvider)
        {
            this.DialogProvider = dialogProvider;
            this.DataSourceDescription = dataSourceDescription;
            this.AddDataSourceCommand = new DelegateCommand(this.ExecuteAddDataSourceCommand);
        }

        public ICommand AddDataSourceCommand { get; private set; }

        public string DataSourceDescription { get; set; }

        protected abstract void ExecuteAddDataSourceCommand();
    }
}
