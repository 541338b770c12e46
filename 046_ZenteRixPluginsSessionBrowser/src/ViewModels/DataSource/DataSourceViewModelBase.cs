/*
 * Base for data source tree nodes. It keeps the node's check state in step with the wrapped
 * IDataSource and raises a State change whenever the source reports StateChanged.
 */
using ZenteRix.Api;
using ZenteRix.Api.Data.DataSource;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Plugins.SessionBrowser.Interfaces;

namespace ZenteRix.Plugins.SessionBrowser.ViewModels.DataSource
{
    internal abstract class DataSourceViewModelBase : TreeViewItemViewModel, IDataSourceViewModel
    {
        private string imageResource;

        protected DataSourceViewModelBase(ITreeViewItemViewModel parent, IDataSource dataSource, IDataSourceService dataSourceService)
            : base(parent)
        {
            this.DataSource = dataSource;

            this.DataSource.StateChanged += (sender, args) => this.NotifyPropertyChanged(nameof(this.State));

            // Uses the base setter, so the initial value is not written back to the data source.
            // It still runs SetIsChecked and asks any parent to recheck its state.
            base.IsChecked = dataSource.IsChecked;

            this.HasView = true;
        }

        public IDataSource DataSource { get; }

        public bool HasView { get; set; }

        public DataSourceConnectionState State => this.DataSource.State;

        public override string ImageResource
        {
            get => this.imageResource;
            set
            {
                if (this.imageResource == value)
                {
                    return;
                }

                this.imageResource = value;
                this.NotifyPropertyChanged(nameof(this.ImageResource));
            }
        }

        public override bool? IsChecked
        {
            get => base.IsChecked;
            set
            {
                if (base.IsChecked == value)
                {
                    return;
                }

                // The data source holds a plain bool, so a tri-state null is stored there as false
                // while the node keeps null. The source is updated before the node notifies.
                this.DataSource.IsChecked = value == true;
                base.IsChecked = value;
            }
        }

        public override string Name => this.DataSource.Name;
    }
}
