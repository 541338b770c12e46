/*
 * A data source type whose add command opens the database connection manager dialog, passing null,
 * instead of creating a data source itself.
 */
using ZenteRix.Api.Presentation.Dialogs;

namespace ZenteRix.Plugins.SessionBrowser.ViewModels.DataSource
{
	internal class DatabaseDataSourceTypeViewModel : DataSourceTypeViewModelBase
	{
		public DatabaseDataSourceTypeViewModel(string dataSourceDescription, IDialogProvider dialogProvider) : base(dataSourceDescription, dialogProvider)
		{
		}

		protected override void ExecuteAddDataSourceCommand()
		{
			DialogProvider.ShowDatabaseConnectionManagerDialog(null);
		}
	}
}
