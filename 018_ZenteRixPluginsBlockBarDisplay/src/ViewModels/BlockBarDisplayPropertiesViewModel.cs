/*
 * Presents a block bar display's own settings as property-grid entries grouped into localized
 * categories: background colour, data refresh rate, orientation, colouring flags and zero-value
 * options. Each property reads straight from the wrapped display view model. Each setter hands the
 * base class's SetPropertyValue three things: the current value, the new value and a lambda that
 * writes to that view model. A fixed category ranking is held statically and wrapped in a sort
 * comparer when each instance is constructed.
 */
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.CommonDisplayProperties.DisplayPropertyOptions;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Api.Presentation.Workbooks;
using ZenteRix.Plugins.BlockBarDisplay.Interfaces;
using ZenteRix.Plugins.BlockBarDisplay.Properties;
using static ZenteRix.Plugins.BlockBarDisplay.Enumerations;
using ZenteRix.Platform.Presentation.Wpf.Interfaces.AtlasPropertyGrid;
using ZenteRix.Platform.Presentation.Wpf.UserControls.PropertyGrid;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Windows.Media;


namespace ZenteRix.Plugins.BlockBarDisplay.ViewModels
{
    internal sealed class BlockBarDisplayPropertiesViewModel : DisplayPropertiesViewModelBase<IBlockBarDisplayViewModel>,
	    IBlockBarDisplayPropertiesViewModel
    {
        /// <summary>
        /// The keys are resource string values rather than resource names, looked up once when the
        /// static field is initialized. General is ranked 0 and Data 1; only these two categories
        /// are given a rank here.
        /// </summary>
        private static readonly Dictionary<string, int> OrderedCategories = new Dictionary<string, int>
        {
              { Resources.DisplayPropertyCategoryGeneral, 0 }
            , { Resources.DisplayPropertyCategoryData, 1 }
        };

        public BlockBarDisplayPropertiesViewModel(
            IDisplayPropertyService displayPropertyService,
            IWorkbookService workbookService,
            ISignalBus signalBus)
            : base(displayPropertyService, workbookService, signalBus)
        {
            // SortComparer is get-only, so this is the one place it is assigned. Every instance
            // gets its own comparer over the shared static ranking.
            SortComparer = new OrderedCategorySortComparer(OrderedCategories);
        }


        #region GENERAL CATEGORY 0

        [LocalizedCategory("DisplayPropertyCategoryGeneral", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyBackgroundColorName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyBackgroundColorDescription", typeof(Resources))]
        [global::System.ComponentModel.Editor(typeof(AtlasColorPropertyEditor), typeof(ActiproSoftware.Windows.Controls.Grids.PropertyEditors.PropertyEditor))]
        [Display(Order = 2)]
        public Color BackgroundColor
        {
            // The display view model stores a different colour type. The getter converts it to a
            // WPF Color for AtlasColorPropertyEditor, and the setter converts the result back with
            // ToAtlasColor before storing it.
            get => ViewModel.BackgroundColor.ToMediaColor();
            // The first argument reads the current value through the getter above, so it is
            // already converted to a WPF Color.
            set => SetPropertyValue(BackgroundColor, value, v => ViewModel.BackgroundColor = v.ToAtlasColor());
        }

        #endregion


        #region DATA CATEGORY 1

        [LocalizedCategory("DisplayPropertyCategoryData", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyDateAutoRefreshRateHzName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyDataAutoRefreshRateHzDescription", typeof(Resources))]
        [Display(Order = 0)]
        public AutoDataRefreshRatesHz AutoDataRefreshRateHz
        {
            // The AutoDataRefreshRatesHz value passes through unchanged in both directions, with
            // no conversion.
            get => ViewModel.AutoDataRefreshRateHz;
            set => SetPropertyValue(AutoDataRefreshRateHz, value, v => ViewModel.AutoDataRefreshRateHz = v);
        }
        #endregion


	    #region ORIENTATION CATEGORY 2
	    /// <summary>
	    /// This category has no entry in OrderedCategories, and this property has no Display Order.
	    /// </summary>
	    [LocalizedCategory("DisplayPropertyCategoryOrientation",typeof(Resources))]
	    [LocalizedDisplayName("DisplayPropertyDisplayOrientationName",typeof(Resources))]
	    [LocalizedDescription("DisplayPropertyDisplayOrientationDescription", typeof(Resources))]
	    public DisplayOrientations DisplayOrientation
	    {
		 get => ViewModel.DisplayOrientation;
		 set => SetPropertyValue(DisplayOrientation, value, v => ViewModel.DisplayOrientation = v);
	    }
	    #endregion


        #region COLOURING CATEGORY 3

        [LocalizedCategory("DisplayPropertyCategoryColouring", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyParameterUseGradientColourName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyParameterUseGradientColourDescription", typeof(Resources))]
        public bool DisplayParameterUseGradientColour
        {
            get => ViewModel.DisplayParameterUseGradientColour;
            // Follows the same pattern as the other settings: the current value, the requested
            // value and a lambda that writes the flag to the display view model.
            set => SetPropertyValue(DisplayParameterUseGradientColour, value, v => ViewModel.DisplayParameterUseGradientColour = v);
        }

        [LocalizedCategory("DisplayPropertyCategoryColouring", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyParameterUseConditionalColouringName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyParameterUseConditionalColouringDescription", typeof(Resources))]
        public bool DisplayParameterUseConditionalColouring
        {
            get => ViewModel.DisplayParameterUseConditionalColouring;
            set => SetPropertyValue(DisplayParameterUseConditionalColouring, value, v => ViewModel.DisplayParameterUseConditionalColouring = v);
        }

        #endregion

        #region PARAMETERS CATEGORY 4

        [LocalizedCategory("DisplayPropertyCategoryParameters", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyParameterZeroValueName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyParameterZeroValueDescription", typeof(Resources))]
        public double DisplayParameterZeroValue
        {
            get => ViewModel.DisplayParameterZeroValue;
            // The zero value is forwarded as given; no range check is made here.
            set => SetPropertyValue(DisplayParameterZeroValue, value, v => ViewModel.DisplayParameterZeroValue = v);
        }

        [LocalizedCategory("DisplayPropertyCategoryParameters", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyParameterUseZeroValueName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyParameterUseZeroValueDescription", typeof(Resources))]
        public bool DisplayParameterUseZeroValue
        {
            get => ViewModel.DisplayParameterUseZeroValue;
            // This flag and DisplayParameterZeroValue are separate properties, each written to the
            // display view model through its own SetPropertyValue call.
            set => SetPropertyValue(DisplayParameterUseZeroValue, value, v => ViewModel.DisplayParameterUseZeroValue = v);
        }

        #endregion

		/// <summary>
        /// Specifies how this viewmodel's view's property grid will be sorted
        /// </summary>
        [Browsable(false)]
        public ISortComparer SortComparer { get; }
    }
}
