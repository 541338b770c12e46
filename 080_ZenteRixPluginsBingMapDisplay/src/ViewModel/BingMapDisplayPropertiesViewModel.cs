using System.Collections.Generic;
using System.ComponentModel;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.CommonDisplayProperties.DisplayPropertyOptions;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.Workbooks;
using ZenteRix.Platform.Presentation.Wpf.Interfaces.AtlasPropertyGrid;
using ZenteRix.Platform.Presentation.Wpf.UserControls.PropertyGrid;
using ZenteRix.Plugins.BingMapDisplay.Helpers;
using ZenteRix.Plugins.BingMapDisplay.Interfaces;
using ZenteRix.Plugins.BingMapDisplay.Properties;
using ZenteRix.Plugins.BingMapDisplay.ViewModel;

namespace ZenteRix.Plugins.BingMapDisplay.ViewModel
{
    /// <summary>
    /// Backs the property grid for the selected map display by reading each setting from the
    /// display's view model and writing it back there. Every setter returns early when the value is
    /// unchanged or the display is not selected; otherwise it writes to the view model and then
    /// raises the change notification for the grid. The category sort order is built once in the
    /// constructor from a fixed table.
    /// </summary>
    internal sealed class BingMapDisplayPropertiesViewModel : DisplayPropertiesViewModelBase, IBingMapDisplayPropertiesViewModel
    {
        /// <summary>
        /// Rank of each category for the sort comparer: General first (0), then Data (1). The Map
        /// category used below has no entry in this table.
        /// </summary>
        private static readonly Dictionary<string, int> OrderedCategories =
            new Dictionary<string, int>
            {
                { Resources.DisplayPropertyCategoryGeneral, 0 },
                { Resources.DisplayPropertyCategoryData, 1 }
            };

        /// <summary>
        /// Kept out of the property grid so the comparer is not shown as an editable setting.
        /// </summary>
        [Browsable(false)]
        public ISortComparer SortComparer { get; }

        public BingMapDisplayPropertiesViewModel(
            IDisplayPropertyService displayPropertyService,
            IWorkbookService workbookService,
            ISignalBus signalBus) : base(displayPropertyService, workbookService, signalBus)
        {
            this.SortComparer = new OrderedCategorySortComparer(OrderedCategories);
        }

        [LocalizedCategory("DisplayPropertyCategoryMap", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyMapAlwaysCenterCurrentValueName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyMapAlwaysCenterCurrentValueDescription", typeof(Resources))]
        public bool MapLockLocationToCenter
        {
            get => this.ViewModel.MapLockLocationToCenter;
            set
            {
                // The getter reads the view model, so the comparison is against its live value. An
                // edit made while the display is not selected is dropped and raises no
                // notification.
                if (this.MapLockLocationToCenter == value || !this.ViewModel.IsSelected)
                {
                    return;
                }

                this.ViewModel.MapLockLocationToCenter = value;
                this.NotifyPropertyChanged(nameof(this.MapLockLocationToCenter));
            }
        }

        /// <summary>
        /// Casts the base display view model on every access; the cast throws InvalidCastException
        /// if that model does not implement IBingMapDisplayViewModel.
        /// </summary>
        private IBingMapDisplayViewModel ViewModel => (IBingMapDisplayViewModel)this.DisplayViewModel;

        /// <summary>
        /// Auto-Data Refresh rate in hertz (times per second)
        /// </summary>
        [LocalizedCategory("DisplayPropertyCategoryData", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyDateAutoRefreshRateHzName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyDataAutoRefreshRateHzDescription", typeof(Resources))]
        public AutoDataRefreshRatesHz AutoDataRefreshRateHz
        {
            get => this.ViewModel.AutoDataRefreshRateHz;
            set
            {
                // Same guard as MapLockLocationToCenter: an unchanged value or an unselected
                // display means no write and no event.
                if (this.AutoDataRefreshRateHz == value || !this.ViewModel.IsSelected)
                {
                    return;
                }

                this.ViewModel.AutoDataRefreshRateHz = value;
                this.NotifyPropertyChanged(nameof(this.AutoDataRefreshRateHz));
            }
        }

        [LocalizedCategory("DisplayPropertyCategoryData", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyDataGpsFormatName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyDataGpsFormatDescription", typeof(Resources))]
        public GpsValueConverterHelper.GpsDataFormat SessionDataGpsFormat
        {
            get => this.ViewModel.SessionDataGpsFormat;
            set
            {
                // Uses the same guard, so the format is stored only for the selected display and
                // only when it actually changes.
                if (this.SessionDataGpsFormat == value || !this.ViewModel.IsSelected)
                {
                    return;
                }

                this.ViewModel.SessionDataGpsFormat = value;
                this.NotifyPropertyChanged(nameof(this.SessionDataGpsFormat));
            }
        }
    }
}
