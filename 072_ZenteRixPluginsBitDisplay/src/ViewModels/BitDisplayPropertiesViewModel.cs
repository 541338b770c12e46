/*
 * Presents a bit display's settings as editable rows in a property grid. Each property reads from
 * and writes to the wrapped `ViewModel` supplied by `DisplayPropertiesViewModelBase`. Every setter
 * calls `SetPropertyValue` with three arguments: the getter's current value, the incoming value,
 * and a lambda that stores the result on that view model. Attributes give each property a
 * localized category, name and description, and some also give a `Display` order. The constructor
 * builds a category comparer so the General, Data and Appearance groups appear in a fixed order.
 */
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.CommonDisplayProperties.DisplayPropertyOptions;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Api.Presentation.Workbooks;
using ZenteRix.Plugins.BitDisplay.Properties;
using ZenteRix.Plugins.Controls.Enumerations;
using ZenteRix.Plugins.Controls;
using ZenteRix.Platform.Presentation.Wpf.UserControls.PropertyGrid;
using ZenteRix.Platform.Presentation.Wpf.Interfaces.AtlasPropertyGrid;
using SELNEVO.Core;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Windows;
using System.Windows.Media;

namespace ZenteRix.Plugins.BitDisplay.ViewModels
{
    internal sealed class BitDisplayPropertiesViewModel : DisplayPropertiesViewModelBase<BitDisplayViewModel>, IConfigurationSortComparer
    {
        /// <summary>
        /// The three services go straight to the base class; this class's only extra state is the
        /// sort comparer.
        /// </summary>
        public BitDisplayPropertiesViewModel(IDisplayPropertyService displayPropertyService, IWorkbookService workbookService, ISignalBus signalBus) : base(displayPropertyService, workbookService, signalBus)
        {
            // `SortComparer` has no setter, so the constructor is the only place it can be
            // assigned. It is hidden from the grid by `Browsable(false)`. The static
            // `OrderedCategories` map ranks General as 0, Data as 1 and Appearance as 2, and it is
            // initialized before any instance is constructed.
            this.SortComparer = new OrderedCategorySortComparer(OrderedCategories);
        }

        #region Properties

        /**********************************************************************/
        #region General

        static readonly Dictionary<String, Int32> OrderedCategories = new Dictionary<String, Int32>
        {
            { Resources.DisplayPropertyCategoryGeneral, 0 },
            { Resources.DisplayPropertyCategoryData, 1 },
            { Resources.DisplayPropertyCategoryAppearance, 2 },
        };

        /// <summary>
        /// Sits in General with `Display` order 2 and uses `AtlasColorPropertyEditor`, so the grid
        /// edits it with a color editor rather than the default one.
        /// </summary>
        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryGeneral), typeof(Resources)),
        LocalizedDisplayName(nameof(Resources.DisplayPropertyDisplayBackgroundColorName), typeof(Resources)),
        LocalizedDescription(nameof(Resources.DisplayPropertyDisplayBackgroundColorDescription), typeof(Resources)),
        Editor(typeof(AtlasColorPropertyEditor), typeof(ActiproSoftware.Windows.Controls.Grids.PropertyEditors.PropertyEditor)),
        Display(Order = 2)]
        public Color BackgroundColor
        {
            // The view model stores the color in its own type, so the getter converts it to a WPF
            // Media `Color` on every read.
            get { return this.ViewModel.BackgroundColor.ToMediaColor(); }
            set
            {
                // Two conversions happen here. The current value passed in is the converted Media
                // color, and the lambda converts the edited value back with `ToAtlasColor` before
                // storing it.
                SetPropertyValue(this.BackgroundColor, value, v => this.ViewModel.BackgroundColor = v.ToAtlasColor());
            }
        }

        #endregion

        /**********************************************************************/
        #region Data

        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryData), typeof(Resources)),
        LocalizedDisplayName(nameof(Resources.DisplayPropertyDateAutoRefreshRateHzName), typeof(Resources)),
        LocalizedDescription(nameof(Resources.DisplayPropertyDataAutoRefreshRateHzDescription), typeof(Resources)),
        Display(Order = 0)]
        public AutoDataRefreshRatesHz AutoDataRefreshRateHz
        {
            // Passes the enum value through unchanged, with no conversion in either direction.
            get { return this.ViewModel.AutoDataRefreshRateHz; }
            set
            {
                SetPropertyValue(this.AutoDataRefreshRateHz, value, v => this.ViewModel.AutoDataRefreshRateHz = v);
            }
        }

        /// <summary>
        /// Data properties are ordered 0 to 3 within their category: refresh rate, then reverse bit
        /// order, then tell-tale boxes, then minimum on time.
        /// </summary>
        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryData), typeof(Resources)),
        LocalizedDisplayName(nameof(Resources.DisplayPropertyReverseBitOrderName), typeof(Resources)),
        LocalizedDescription(nameof(Resources.DisplayPropertyReverseBitOrderDescription), typeof(Resources)),
        Display(Order = 1)]
        public Boolean ReverseBitOrder
        {
            get { return ViewModel.ReverseBitOrder; }
            set
            {
                // Unlike the members above, these accessors reach `ViewModel` without the `this.`
                // prefix; the behavior is the same.
                SetPropertyValue(ReverseBitOrder, value, v => ViewModel.ReverseBitOrder = v);
            }
        }

        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryData), typeof(Resources)),
        LocalizedDisplayName(nameof(Resources.DisplayPropertyShowTellTaleBoxesName), typeof(Resources)),
        LocalizedDescription(nameof(Resources.DisplayPropertyShowTellTaleBoxesDescription), typeof(Resources)),
        Display(Order = 2)]
        public Boolean ShowTellTaleBoxes
        {
            get { return ViewModel.ShowTellTaleBoxes; }
            set
            {
                SetPropertyValue(ShowTellTaleBoxes, value, v => ViewModel.ShowTellTaleBoxes = v);
            }
        }

        /// <summary>
        /// Shown fourth in the Data category (`Display` order 3).
        /// </summary>
        [LocalizedCategory( nameof( Resources.DisplayPropertyCategoryData ), typeof( Resources ) ),
        LocalizedDisplayName( nameof( Resources.DisplayPropertyMinOnTimeSecondsName ), typeof( Resources ) ),
        LocalizedDescription( nameof( Resources.DisplayPropertyMinOnTimeSecondsDescription ), typeof( Resources ) ),
        Display(Order = 3)]
        public Int32 MinOnTimeSeconds
        {
            get { return ViewModel.MinOnTimeSeconds; }
            set
            {
                // No range check is made here. Zero, negative or very large values reach
                // `SetPropertyValue` as entered.
                SetPropertyValue(MinOnTimeSeconds, value, v => ViewModel.MinOnTimeSeconds = v);
            }
        }

        #endregion

        /// <summary>
        /// None of the Appearance properties set a `Display` order, so their order within the
        /// category is left to the grid.
        /// </summary>
        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryAppearance), typeof(Resources)),
        LocalizedDisplayName(nameof(Resources.DisplayPropertyHideHeadersName), typeof(Resources)),
        LocalizedDescription(nameof(Resources.DisplayPropertyHideHeadersDescription), typeof(Resources))]
        public Boolean HideHeaders
        {
            get { return ViewModel.HideHeaders; }
            set
            {
                // Follows the same pattern as the Data setters: current value, new value, then a
                // lambda that writes the value to the view model.
                SetPropertyValue(HideHeaders, value, v => ViewModel.HideHeaders = v);
            }
        }

        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryAppearance), typeof(Resources)),
        LocalizedDisplayName(nameof(Resources.DisplayPropertyHideGridName), typeof(Resources)),
        LocalizedDescription(nameof(Resources.DisplayPropertyHideGridDescription), typeof(Resources))]
        public Boolean HideGrid
        {
            get { return ViewModel.HideGrid; }
            set
            {
                SetPropertyValue(HideGrid, value, v => ViewModel.HideGrid = v);
            }
        }

        /// <summary>
        /// Exposes a `DisplayOrientations` enum, so the grid can offer its named values to pick
        /// from.
        /// </summary>
        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryAppearance), typeof(Resources)),
        LocalizedDisplayName(nameof(Resources.DisplayPropertyOrientationName), typeof(Resources)),
        LocalizedDescription(nameof(Resources.DisplayPropertyOrientationDescription), typeof(Resources))]
        public DisplayOrientations Orientation
        {
            get { return ViewModel.Orientation; }
            set
            {
                // Hands the chosen enum value to the view model as is.
                SetPropertyValue(Orientation, value, v => ViewModel.Orientation = v);
            }
        }

        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryAppearance), typeof(Resources)),
        LocalizedDisplayName(nameof(Resources.DisplayPropertyHideInactiveBitsName), typeof(Resources)),
        LocalizedDescription(nameof(Resources.DisplayPropertyHideInactiveBitsDescription), typeof(Resources))]
        public Boolean HideInactiveBits
        {
            // Reads the flag straight from the view model; nothing is cached in this class, so the
            // grid always shows the view model's current state.
            get { return ViewModel.HideInactiveBits; }
            set
            {
                SetPropertyValue(HideInactiveBits, value, v => ViewModel.HideInactiveBits = v);
            }
        }

        /**********************************************************************/
        #region Configuration

        [Browsable(false)]
        public global::ZenteRix.Platform.Presentation.Wpf.Interfaces.AtlasPropertyGrid.ISortComparer SortComparer { get; }

        #endregion

        #endregion
    }
}
