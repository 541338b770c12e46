using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using ActiproSoftware.Windows.Controls.Grids.PropertyEditors;
using ZenteRix.Api.Core.Autofac;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.CommonDisplayProperties.DisplayPropertyOptions;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.Workbooks;
using ZenteRix.Plugins.BarDisplay.Interfaces;
using ZenteRix.Plugins.BarDisplay.Properties;
using ZenteRix.Platform.Presentation.Wpf.Interfaces.AtlasPropertyGrid;
using ZenteRix.Platform.Presentation.Wpf.UserControls.PropertyGrid;

using Color = System.Windows.Media.Color;

namespace ZenteRix.Plugins.BarDisplay.ViewModels
{
    internal sealed class BarDisplayPropertiesViewModel : DisplayPropertiesViewModelBase<BarDisplayViewModel>, IBarDisplayPropertiesViewModel
    {
        /// <summary>
        /// Fixes the category order in the panel as General, Data, Display, rather than
        /// alphabetical.
        /// </summary>
        private static readonly Dictionary<string, int> OrderedCategories = new Dictionary<string, int>
        {
            {Resources.DisplayPropertyCategoryGeneral, 0},
            {Resources.DisplayPropertyCategoryData, 1},
            {Resources.DisplayPropertyCategoryDisplay, 2}
        };

        /// <inheritdoc />
        [Browsable(false)]
        public ISortComparer SortComparer { get; }

        public BarDisplayPropertiesViewModel(
            IDisplayPropertyService displayPropertyService,
            IWorkbookService workbookService,
            ISignalBus signalBus)
            : base(displayPropertyService, workbookService, signalBus)
        {
            SortComparer = new OrderedCategorySortComparer(OrderedCategories);
        }

        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryGeneral), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyDisplayBackgroundColourName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyDisplayBackgroundColourDescription), typeof(Resources))]
        [Editor(typeof(AtlasColorPropertyEditor), typeof(PropertyEditor))]
        [Display(Order = 2)]
        public Color DisplayBackgroundColor
        {
            get { return ViewModel.DisplayBackgroundColor; }
            // Every setter goes through SetPropertyValue with the current value and writes to the
            // display's view model, so the panel holds no state of its own.
            set { SetPropertyValue(DisplayBackgroundColor, value, v => ViewModel.DisplayBackgroundColor = v); }
        }

        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryData), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyDateAutoRefreshRateHzName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyDataAutoRefreshRateHzDescription), typeof(Resources))]
        public AutoDataRefreshRatesHz AutoDataRefreshRateHz 
        { 
            get { return ViewModel.AutoDataRefreshRateHz; }
            set { SetPropertyValue(AutoDataRefreshRateHz, value, v => ViewModel.AutoDataRefreshRateHz = v); }
        }

        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryDisplay), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyShowIntervalMarkersName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyShowIntervalMarkersDescription), typeof(Resources))]
        public bool ShowIntervalMarkers
        {
            get { return ViewModel.ShowIntervalMarkers; }
            set { SetPropertyValue(ShowIntervalMarkers, value, v => ViewModel.ShowIntervalMarkers = v); }
        }

        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryDisplay), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyShowStatisticIndicatorsName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyShowStatisticIndicatorsDescription), typeof(Resources))]
        public bool ShowStatisticIndicators
        {
            get { return ViewModel.ShowStatisticIndicators; }
            set { SetPropertyValue(ShowStatisticIndicators, value, v => ViewModel.ShowStatisticIndicators = v); }
        }

        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryDisplay), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyShowParameterName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyShowParameterDescription), typeof(Resources))]
        public bool ShowParameter
        {
            get { return ViewModel.ShowParameter; }
            set { SetPropertyValue(ShowParameter, value, v => ViewModel.ShowParameter = v); }
        }

        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryDisplay), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyUseLimitColorName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyUseLimitColorDescription), typeof(Resources))]
        public bool UseLimitColor
        {
            // This is shown as the inverse of UseParameterColor: turning limit colour on turns
            // parameter colour off.
            get { return !ViewModel.UseParameterColor; }
            set { SetPropertyValue(UseLimitColor, value, v => ViewModel.UseParameterColor = !v); }
        }
    }
}
