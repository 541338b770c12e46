/*
 * Data source type entry for indexed folders. Its add command opens the indexing folder dialog
 * through the dialog provider kept by the base class.
 */
using ZenteRix.Api.Presentation.Dialogs;
using ZenteRix.Api.Presentation.Windows;

namespace ZenteRix.Plugins.SessionBrowser.ViewModels.DataSource
{
    internal class FolderDataSourceTypeViewModel : DataSourceTypeViewModelBase
    {
        public FolderDataSourceTypeViewModel(string dataSourceDescription, IDialogProvider dialogProvider)
            : base(dataSourceDescription, dialogProvider)
        { }

        protected override void ExecuteAddDataSourceCommand()
        {
            // There is no owner, so there's no dialog owner to pass
            this.DialogProvider.ShowIndexingFolderDialog(null);
        }
    }
}
