/*
 * Backs the property grid for an error display, exposing its colours, font, grid and header
 * options and its per-lap reset type. Getters read straight from the display's view model. The
 * hand-written setters ignore unchanged values and displays that are not selected, write the new
 * value, then raise change notification. Row and grid colours are stored on the view model as
 * strings and converted to and from WPF colours on each access. SyncDefaultValues captures the
 * current reset-per-lap setting so that Reset can later restore it after the base class's own
 * reset.
 */
using System.Windows.Media;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.Workbooks;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Plugins.ErrorDisplay.Interfaces;

using ZenteRix.Platform.Presentation.Wpf.Interfaces.AtlasPropertyGrid;
using ZenteRix.Platform.Presentation.Wpf.UserControls.PropertyGrid;
using SELNEVO.Core;
using ActiproSoftware.Windows.Controls.Grids.PropertyEditors;
using ZenteRix.Api.Presentation;

using ZenteRix.Plugins.ErrorDisplay.Properties;
using System.ComponentModel;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using ZenteRix.Api.Data.Errors;
using ZenteRix.Plugins.Controls;

namespace ZenteRix.Plugins.ErrorDisplay.ViewModels
{
    internal sealed class ErrorDisplayPropertiesViewModel : DisplayPropertiesViewModelBase<IErrorDisplayViewModel>, IErrorDisplayPropertiesViewModel, IConfigurationSortComparer
    {
        public ErrorDisplayPropertiesViewModel(IDisplayPropertyService displayPropertyService, IWorkbookService workbookService, ISignalBus signalBus)
            : base(displayPropertyService, workbookService, signalBus)
        {
            // OrderedCategories is static, so its initialiser has run before this constructor even
            // though it is declared further down; the comparer is given the ranks General 0, Data
            // 1 and Appearance 2.
            SortComparer = new OrderedCategorySortComparer(OrderedCategories);
        }

        /// <summary>
        /// This dictionary keeps track of category sorting when displaying in UI. The int is the sorting number that it translates to. 
        /// Higher numbers appear lower in order. So right now General category is the highest. 
        /// </summary>
        private static readonly Dictionary<string, int> OrderedCategories = new Dictionary<string, int> {
            { Resources.DisplayPropertyCategoryGeneral, 0},
            { Resources.DisplayPropertyCategoryData, 1},
            { Resources.DisplayPropertyCategoryAppearance, 2},
        };

        #region Properties

        /// <summary>
        /// Hidden from the grid so the comparer itself does not show up as an editable property.
        /// </summary>
        [Browsable(false)]
        public ISortComparer SortComparer { get; }

        #region Appearance

        [LocalizedCategoryAttribute("DisplayPropertyCategoryGeneral", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyBackgroundColorName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyBackgroundColorDescription", typeof(Resources))]
        [Editor(typeof(AtlasColorPropertyEditor), typeof(PropertyEditor))]
        [Display(Order = 2)]
        public Color BackgroundColor
        {
            // BackgroundColor goes through DisplayViewModel and the atlas colour type, unlike the
            // row and grid colours, which are strings on ViewModel.
            get { return DisplayViewModel.BackgroundColor.ToMediaColor(); }
            set { SetPropertyValue(BackgroundColor, value, v => DisplayViewModel.BackgroundColor = v.ToAtlasColor(), nameof(BackgroundColor)); }
        }

        [LocalizedCategoryAttribute("DisplayPropertyCategoryData", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyResetPerLapName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyResetPerLapDescription", typeof(Resources))]
        public ECUResetType ResetPerLap
        {
            get { return this.ViewModel.ResetPerLap; }
            set
            {
                // Returns early on an unchanged value or an unselected display, so nothing is
                // written and no notification or scope refresh happens.
                if (ResetPerLap == value) { return; }
                if (!ViewModel.IsSelected) { return; }
                ViewModel.ResetPerLap = value;
                NotifyPropertyChanged(nameof(ResetPerLap));
                // Asks the error collection to refresh its scope once the new reset setting has
                // been stored and announced.
                ViewModel.Errors.RefreshScope();
            }
        }

        [LocalizedCategoryAttribute("DisplayPropertyCategoryAppearance", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyOddRowColourName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyOddRowColourDescription", typeof(Resources))]
        [Editor(typeof(AtlasColorPropertyEditor), typeof(PropertyEditor))]
        [Display(Order = 0)]
        public Color OddRowColour
        {
            // If the conversion gives something other than a Color, the as-cast yields null and
            // GetValueOrDefault returns the default Color, with every channel zero.
            get { return (ColorConverter.ConvertFromString(ViewModel.DefaultRowBackColourPrimary) as Color?).GetValueOrDefault(); }
            // Stores the colour back as a string, which the getter parses again on each read.
            set { SetPropertyValue(OddRowColour, value, v => ViewModel.DefaultRowBackColourPrimary = v.ConvertToString(), nameof(OddRowColour)); }
        }

        [LocalizedCategoryAttribute("DisplayPropertyCategoryAppearance", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyEvenRowColourName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyEvenRowColourDescription", typeof(Resources))]
        [Editor(typeof(AtlasColorPropertyEditor), typeof(PropertyEditor))]
        [Display(Order = 1)]
        public Color EvenRowColour
        {
            get { return (ColorConverter.ConvertFromString(ViewModel.DefaultRowBackColourSecondary) as Color?).GetValueOrDefault(); }
            set { SetPropertyValue(EvenRowColour, value, v => ViewModel.DefaultRowBackColourSecondary = v.ConvertToString(), nameof(EvenRowColour)); }
        }

        [LocalizedCategoryAttribute("DisplayPropertyCategoryAppearance", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyShowColumnHeaderName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyShowColumnHeaderDescription", typeof(Resources))]
        [RefreshPropertiesAttribute(RefreshProperties.All)]
        [Display(Order = 2)]
        public bool ShowColumnHeader
        {
            get { return ViewModel.ShowColumnHeader; }
            set
            {
                if (ShowColumnHeader == value) { return; }
                if (!ViewModel.IsSelected) { return; }
                ViewModel.ShowColumnHeader = value;
                NotifyPropertyChanged(nameof(ShowColumnHeader));
            }
        }

        [LocalizedCategoryAttribute("DisplayPropertyCategoryAppearance", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyFontFamilyName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyFontFamilyDescription", typeof(Resources))]
        [Display(Order = 3)]
        public FontFamily ErrorTextFontFamily
        {
            get { return (FontFamily)FontFamilyConverter.ConvertFromString(ViewModel.ErrorTextFontFamily); }
            set
            {
                if (ErrorTextFontFamily == value) { return; }
                if (!ViewModel.IsSelected) { return; }
                // The font family is kept as its string form and converted back in the getter.
                ViewModel.ErrorTextFontFamily = FontFamilyConverter.ConvertToString(value);
                NotifyPropertyChanged(nameof(ErrorTextFontFamily));
            }
        }

        [LocalizedCategoryAttribute("DisplayPropertyCategoryAppearance", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyFontSizeName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyFontSizeDescription", typeof(Resources))]
        [Display(Order = 4)]
        public int ErrorTextFontSize
        {
            get { return ViewModel.ErrorTextFontSize; }
            set
            {
                if (ErrorTextFontSize == value) { return; }
                if (!ViewModel.IsSelected) { return; }
                // Zero is accepted; a negative value such as -3 is dropped, leaving the size
                // unchanged with no notification.
                if (value < 0) { return; } // widgets value input doesn't prohibit negative values
                ViewModel.ErrorTextFontSize = value;
                NotifyPropertyChanged(nameof(ErrorTextFontSize));
            }
        }

        /// <summary>
        /// RefreshProperties.All makes the grid re-query every property after this one changes, so
        /// GridColour's read-only state is read again.
        /// </summary>
        [LocalizedCategoryAttribute("DisplayPropertyCategoryAppearance", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyShowGridName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyShowGridDescription", typeof(Resources))]
        [RefreshPropertiesAttribute(RefreshProperties.All)]
        [Display(Order = 5)]
        public bool ShowGrid
        {
            get { return ViewModel.ShowGrid; }
            set
            {
                if (ShowGrid == value) { return; }
                if (!ViewModel.IsSelected) { return; }
                ViewModel.ShowGrid = value;
                NotifyPropertyChanged(nameof(ShowGrid));
                // GridColour's read-only state depends on ShowGrid, so a change notification is
                // raised for it as well.
                NotifyPropertyChanged(nameof(GridColour));
            }
        }

        [LocalizedCategoryAttribute("DisplayPropertyCategoryAppearance", typeof(Resources))]
        [LocalizedDisplayName("DisplayPropertyGridColourName", typeof(Resources))]
        [LocalizedDescription("DisplayPropertyGridColourDescription", typeof(Resources))]
        [Editor(typeof(AtlasColorPropertyEditor), typeof(PropertyEditor))]
        [Display(Order = 6)]
        public Color GridColour
        {
            get { return (ColorConverter.ConvertFromString(ViewModel.GridColour) as Color?).GetValueOrDefault(); }
            set { SetPropertyValue(GridColour, value, v => ViewModel.GridColour = v.ConvertToString(), nameof(GridColour)); }
        }
        #endregion
        #endregion

        public override bool GetPropertyReadOnly(string propertyName)
        {
            // The grid colour is locked while the grid is hidden: with ShowGrid false, GridColour
            // is read-only, and all other properties defer to the base rules.
            if (propertyName == nameof(GridColour))
            {
                return !ViewModel.ShowGrid;
            }
            return base.GetPropertyReadOnly(propertyName);
        }

        #region Reset

        protected override void Reset()
        {
            // The base reset runs first, then the reset-per-lap value is restored from the
            // captured default.
            base.Reset();
            ResetResetPerLap();
        }

        #endregion
        #region SyncDefaultValues

        protected override void SyncDefaultValues()
        {
            base.SyncDefaultValues();
            // Captures the current value as the default that Reset restores; before the first sync
            // the field holds the enum's default value.
            defaultResetPerLap = ViewModel.ResetPerLap;
        }

        #endregion


        #region Private Methods

        #region Reset

        private void ResetResetPerLap()
        {
            // Goes through the public setter, so the restore is skipped when the value already
            // matches or the display is not selected, and otherwise refreshes the error scope.
            ResetPerLap = defaultResetPerLap;
        }

        /// <summary>
        /// Reset-per-lap value captured by SyncDefaultValues.
        /// </summary>
        private ECUResetType defaultResetPerLap;

        #endregion
        #endregion
    }
}
